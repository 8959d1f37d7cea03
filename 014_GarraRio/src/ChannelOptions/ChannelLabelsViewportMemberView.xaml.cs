/*
 * Asks the view model to resize the channel-label viewport whenever its list view changes size.
 * When a matching view model is assigned, it works out a minimum and a maximum control height and
 * subscribes to the list view's SizeChanged. On each resize it clamps the height the current
 * channels need to that range and sends the ratio to the viewport's actual height through
 * RatioChangeRequest. Event unhooks are collected in one CompositeDisposable and run on unload.
 */
using System;
using System.Windows;
using Converters;
using Velbebex.ViewModels.ChannelOptions;
using GarraRio.Wpf.Helpers.Definitions;
using System.Reactive.Disposables;

namespace GarraRio.Wpf.ChannelOptions;

/// <summary>
/// Interaction logic for ChannelLabelsViewportMemberView.xaml
/// </summary>
internal sealed partial class ChannelLabelsViewportMemberView
{
    private const int NumberOfItemsInSight = 1;
    private static readonly int NormalMargin = new Margins().NormalMargin;
    private static readonly int ControlHeight = new Dimensions().ControlHeight;

    private ChannelLabelsViewportMemberViewModel _viewModel;
    /// <summary>
    /// Upper bound of the height clamp, computed once per view model assignment.
    /// </summary>
    private int _totalControlHeight;
    /// <summary>
    /// Lower bound of the height clamp, sized for a single row.
    /// </summary>
    private int _minTotalControlHeight;
    private readonly CompositeDisposable _viewModelBindings = new ();

    public ChannelLabelsViewportMemberView()
    {
        InitializeComponent();

        DataContextChanged += OnViewModelAssigned;
        _viewModelBindings.Add(Disposable.Create(() => DataContextChanged -= OnViewModelAssigned));
    }

    private void OnViewModelAssigned(object? sender, DependencyPropertyChangedEventArgs e)
    {
        // Exact type comparison, so a subclass of the view model is ignored.
        if (e.NewValue?.GetType() == typeof(ChannelLabelsViewportMemberViewModel))
        {
            var vm = e.NewValue as ChannelLabelsViewportMemberViewModel;
            if (_viewModel != null)
            {
                if (vm != null)
                {
                    ChannelControl.listView.SizeChanged -= OnListViewSizeChanged;
                }
            }

            if (vm == null)
            {
                return;
            }

            _minTotalControlHeight = CalculateHeight(NumberOfItemsInSight);
            _totalControlHeight = CalculateHeight(ValueTable.GetInt(6));
            ChannelControl.listView.SizeChanged += OnListViewSizeChanged;
            _viewModel = vm;
            _viewModelBindings.Add(Disposable.Create(() => ChannelControl.listView.SizeChanged -= OnListViewSizeChanged));
        }
    }

    private void OnListViewSizeChanged(object? sender, SizeChangedEventArgs e)
    {
        ChannelLabelsViewportMemberView_ListViewSizeChanged();
    }

    /// <summary>
    /// Fixed base height plus one ControlHeight and one NormalMargin per channel.
    /// </summary>
    private static int CalculateHeight(int channels)
    {
        return ValueTable.GetInt(11) + (channels * (ControlHeight + NormalMargin));
    }

    private void ChannelLabelsViewportMemberView_ListViewSizeChanged()
    {
        // With NumberOfItemsInSight at 1, an empty collection sends no ratio request.
        if (_viewModel.ChannelsCollection.Count < NumberOfItemsInSight)
        {
            return;
        }
        double ratio;
        var newChannelsHeight = CalculateHeight(_viewModel.ChannelsCollection.Count);
        // For example, if three channels need 100, the bounds are 40 and 160, and the viewport is
        // 200 high, the ratio is 100 / 200 = 0.5.
        ratio = Math.Max(Math.Min(_totalControlHeight, newChannelsHeight), _minTotalControlHeight) / channelLabelsViewPort.ActualHeight;
        _viewModel.RatioChangeRequest.Execute(ratio);
    }

    private void ChannelLabelsViewport_Unloaded(object? sender, RoutedEventArgs? e)
    {
        if (_viewModel != null)
        {
            // Clear disposes every collected unhook, detaching both DataContextChanged and
            // SizeChanged, so later view model assignments are no longer handled.
            _viewModelBindings.Clear();
        }
    }
}
