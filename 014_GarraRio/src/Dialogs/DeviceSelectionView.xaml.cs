/*
 * Code-behind for a device-picking dialog that keeps the list selection and the OK, Cancel and
 * secondary buttons in step with a DeviceSelectionViewModel. The constructor wires
 * collection-change and selection handlers on DeviceList. OnDataContextChanged subscribes to the
 * view model's DialogOpen, Opening and disposal signals once such a view model is bound. OK clicks
 * and Enter both go through DoOk, which runs the selected item's OpenDevice command. Subscriptions
 * are held in two CompositeDisposable fields and released together when the view model signals
 * disposal.
 */
using System;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Velbebex.ViewModels.Dialogs;
using Velbebex.MVVM.Base;
using Velbebex.GarraRio.Reactive.Enums;

namespace GarraRio.Wpf.Dialogs;

/// <summary>
/// Interaction logic for DeviceSelectionView.xaml
/// </summary>
internal sealed partial class DeviceSelectionView
{
    private DeviceSelectionViewModel? _viewModel;
    /// <summary>
    /// Collects view-model subscriptions; it is added to on every DataContext change and disposed
    /// only in Dispose.
    /// </summary>
    private readonly CompositeDisposable _vmDisposables = [];
    /// <summary>
    /// Replaced on each selection of an item with a Variant, so only the current item's Enabled
    /// property is watched.
    /// </summary>
    private CompositeDisposable? _selectedChangedDisposable;
    /// <summary>
    /// Makes DialogOpen get set to true only for the first view model bound to this view.
    /// </summary>
    private bool _firstOpen = true;

    public DeviceSelectionView()
    {
        this.InitializeComponent();

        // Add items changed handler
        ((INotifyCollectionChanged)DeviceList.Items).CollectionChanged += delegate(object _, NotifyCollectionChangedEventArgs args)
        {
            switch (args.Action)
            {
                // Auto-selection is skipped when something is already selected or the list is
                // still empty.
                case NotifyCollectionChangedAction.Add when DeviceList.SelectedIndex != -1 || DeviceList.Items.Count < 1:
                    return;
                // Only the item at index 0 is considered, and only when its state is Open or
                // Closed; a first item in any other state leaves nothing selected.
                case NotifyCollectionChangedAction.Add:
                {
                    // Select the first device when nothing is selected yet
                    if (DeviceList.Items.GetItemAt(0) is not DeviceItemViewModel first ||
                        first.DeviceState != DeviceInstanceState.Open && first.DeviceState != DeviceInstanceState.Closed)
                        return;

                    DeviceList.SelectedItem = first;
                    DeviceList.Focus();
                    return;
                }
                // Replace, Move and Reset are ignored; only Remove falls through to the checks
                // below.
                case not NotifyCollectionChangedAction.Remove:
                    return;
            }

            if (DeviceList.Items.Count == 0)
            {
                DeviceList.Items.MoveCurrentTo(null);
                OkBtn.IsEnabled = false;
            }

            // If the selection index still lies inside the list, the OK state is left to the
            // selection handler; otherwise OK is disabled.
            if (DeviceList.SelectedIndex >= 0 && DeviceList.SelectedIndex < DeviceList.Items.Count)
                return;

            OkBtn.IsEnabled = false;
        };

        // When the selected device changes update the UI
        DeviceList.SelectionChanged += delegate (object _, SelectionChangedEventArgs args)
        {
            foreach (var item in args.AddedItems.OfType<DeviceItemViewModel>())
            {
                if (item.Variant is not null)
                {
                    //Update the Ok button state to reflect the device selected
                    _selectedChangedDisposable?.Dispose();
                    // The previous subscription is disposed first, so removing the old item's
                    // handler keeps it from toggling OK for a device no longer selected.
                    _selectedChangedDisposable =
                    [
                        // Update the Ok button enabled state when the device enabled state changes
                        item.AttachMethodUp(() => item.Enabled, _ => UpdateOk(item)),
                    ];

                    UpdateOk(item);
                }
                else
                {
                    // The list pattern matches only when exactly one item was removed and it has a
                    // Variant; that item is reselected, otherwise the new selection stands.
                    if (args.RemovedItems is not [DeviceItemViewModel { Variant: not null } removedDevice])
                        return;
                    DeviceList.SelectedItem = removedDevice; // Reselect the device, don't allow unselect
                }
                // Only the first added item is handled.
                return;
            }
        };

        DataContextChanged += OnDataContextChanged;
    }

    /// <summary>
    /// Update the UI to match state of the device view model (dispatcher).
    /// </summary>
    /// <param name="item"></param>
    private void UpdateOk(DeviceItemViewModel item)
        => OkBtn.IsEnabled = item.Enabled;

    /// <summary>
    /// DialogOpen turning false runs CloseCommand; true does nothing.
    /// </summary>
    private void OnOpeningChanged(bool obj)
    {
        switch (obj)
        {
            case false:
                _viewModel?.CloseCommand.Execute(null);
                break;
        }
    }

    /// <summary>
    /// For example, with Opening false and a selected non-demo device whose Enabled is false,
    /// Cancel and Secondary are enabled but OK stays disabled.
    /// </summary>
    private void OnOpening(bool obj)
    {
        var enabled = !obj;
        CancelBtn.IsEnabled = enabled;
        SecondaryBtn.IsEnabled = enabled;

        // If the selected device is not opened and not demo, keep disabled
        if (DeviceList.SelectedItem is DeviceItemViewModel { IsDemo: false, Enabled: false })
            enabled = false;

        OkBtn.IsEnabled = enabled;
    }

    private void OnDataContextChanged(object _, DependencyPropertyChangedEventArgs args)
    {
        if (args.NewValue is not DeviceSelectionViewModel viewModel) return;
        _viewModel = viewModel;
        // first open flag
        if (_firstOpen)
        {
            _firstOpen = false;
            _viewModel.DialogOpen = true;
        }
        // Subscriptions pile up across DataContext changes, because _vmDisposables is not cleared
        // here.
        _vmDisposables.Add(_viewModel.AttachMethodUp(() => _viewModel.DialogOpen, OnOpeningChanged));

        // Dispose the subscriptions when the view model is disposed
        _vmDisposables.Add(_viewModel.WhenDisposing.Subscribe(_ => Dispose(true)));

        // Enable or disable the buttons while a device is opening
        _vmDisposables.Add(_viewModel.AttachMethodUp(() => _viewModel.Opening, OnOpening));
    }

    #region IDisposable Support

    private void Dispose(bool _)
    {
        _vmDisposables.Dispose();
        _selectedChangedDisposable?.Dispose();
    }

    #endregion

    private void OkBtnOnClick(object _, RoutedEventArgs __)
    {
        DoOk();
    }

    private void OnKeyEnter(object _, KeyEventArgs e)
    {
        switch (e.Key)
        {
            // Enter acts only while OK is enabled, so it follows the same rule as the button.
            case Key.Enter when OkBtn.IsEnabled: DoOk();
                break;
        }
    }

    private void DoOk()
    {
        // With no DeviceItemViewModel selected, nothing happens.
        if (DeviceList.SelectedItem is not DeviceItemViewModel variant) return;
        variant.OpenDevice.Execute(null);
    }

    private void OnItemClicked(object _, MouseButtonEventArgs e)
    {
        if (e.OriginalSource is not UIElement publisher) return;
        // Maps the clicked element to its ListBoxItem, and ignores clicks on items without a
        // Variant, as the selection handler does.
        if (ItemsControl.ContainerFromElement(DeviceList, publisher) is not ListBoxItem container ||
            container.Content is not DeviceItemViewModel { Variant: not null }) return;

        if (!container.IsSelected)
        {
            DeviceList.SelectedItem = container.Content;
        }
        container.Focus();
    }
}
