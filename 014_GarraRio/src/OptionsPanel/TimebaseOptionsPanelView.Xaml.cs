/*
 * Keeps the timebase options panel's selected tab valid when the view model hides tab groups. When
 * the DataContext becomes a TimebaseOptionsPanelViewModel, the view subscribes through
 * AttachMethodUp to its ShowPersistenceTabs and ShowSpectrumTabs flags. A false flag moves a
 * selection off the hidden tab to the timebase collection tab. Unloading detaches the event
 * handlers and disposes the subscriptions.
 */
using System.Reactive.Disposables;
using System.Windows;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.OptionsPanel;
using GarraRio.Wpf.Controls;

namespace GarraRio.Wpf.OptionsPanel;

/// <summary>   The timebase options panel view. </summary>
/// <seealso cref="T:GarraRio.Wpf.Controls.OptionPanelControl"/>
/// <seealso cref="T:System.Windows.Markup.IComponentConnector"/>
internal sealed partial class TimebaseOptionsPanelView : OptionPanelControl
{
    private readonly CompositeDisposable subscriptions = [];

    /// <summary>   Initializes a new instance of the <see cref="TimebaseOptionsPanelView"/> class. </summary>
    public TimebaseOptionsPanelView() : base(true)
    {
        InitializeComponent();
        Unloaded += OnUnLoaded;
        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (DataContext is TimebaseOptionsPanelViewModel viewModel)
        {
            // Clear disposes the subscriptions to any earlier view model, so only the current one
            // drives tab selection.
            subscriptions.Clear();
            subscriptions.Add(viewModel.AttachMethodUp(() => viewModel.ShowPersistenceTabs, OnShowPersistenceTabs));
            subscriptions.Add(viewModel.AttachMethodUp(() => viewModel.ShowSpectrumTabs, OnShowSpectrumTabs));
        }
    }

    private void OnShowSpectrumTabs(bool show)
    {
        if (!show)
        {
            // Selection moves only if the hidden tab is the current one, so any other tab the user
            // picked stays selected.
            if (SpectrumAxisTab.IsSelected)
            {
                TimebaseCollectionTab.IsSelected = true;
            }
        }
    }

    private void OnShowPersistenceTabs(bool show)
    {
        if (!show)
        {
            if (PersistenceTab.IsSelected)
            {
                TimebaseCollectionTab.IsSelected = true;
            }
        }
    }

    private void OnUnLoaded(object sender, RoutedEventArgs e)
    {
        Unloaded -= OnUnLoaded;
        DataContextChanged -= OnDataContextChanged;
        subscriptions?.Dispose();
    }
}
