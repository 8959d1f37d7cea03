/*
 * List item that hosts a measurement settings popup and wires it to its view model. The
 * constructor configures the popup, and data context changes cache the view model and its auto-pop
 * flag. When the delete group control loads, it becomes the parent for both popup positions and
 * may open the popup once. Clicks on the settings control also pass to the popup and to the view
 * model's indicate command.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GarraRio.Wpf.Helpers.PopupService;
using Velbebex.ViewModels.Measurements;
using Velbebex.Services.PopupService;

namespace GarraRio.Wpf.Measurements;

internal sealed partial class MeasurementLozengeView : ListViewItem
{
    public MeasurementLozengeView()
    {
        InitializeComponent();

        MeasurementSettingsPopup.TitleIsResourceId = false;
        MeasurementSettingsPopup.CanPopOut = false;
        MeasurementSettingsPopup.PopupTitle = string.Empty;
        MeasurementSettingsPopup.CanMaximize = false;
        // The handler reads ShouldAutoPop into _shouldAutoPop, which DeleteGroupControl_OnLoaded
        // uses.
        DataContextChanged += OnDataContextChanged;
        MeasurementSettingsPopup.OffsetFromParent = 14;
        MeasurementSettingsPopup.UseParentWidth = true;
    }

    private MeasurementLozengeViewModel? _viewModel;

    private bool _shouldAutoPop;

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        _viewModel = (MeasurementLozengeViewModel?)e.NewValue;

        // A null or cleared data context keeps the old _shouldAutoPop value.
        if(_viewModel is null)
        {
            return;
        }

        _shouldAutoPop = _viewModel.ShouldAutoPop;
    }

    private void SettingsControl_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        MeasurementSettingsPopup.HandleParentClick(e);
        _viewModel?.IndicateCommand.Execute(null);
        // Marking the tunnelling preview event handled keeps the list item's own mouse-down
        // handling from running.
        e.Handled = true;
    }

    private void DeleteGroupControlInnerGrid_OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        // MinWidth only grows: widths 120 then 150 set MinWidth to 150, and a later shrink to 100
        // leaves it at 150.
        if (sender is FrameworkElement popupControl && e.PreviousSize.Width < e.NewSize.Width)
        {
            popupControl.MinWidth = e.NewSize.Width;
        }
    }

    private void DeleteGroupControl_OnLoaded(object sender, RoutedEventArgs e)
    {
            // Both candidate positions use the loaded control as parent: the first sits to its
            // right, 14 apart; the second aligns bottoms with offset -1.
            MeasurementSettingsPopup.Positions =
                new List<IPopupPosition>
                {
                    new PopupPosition(new PopupParent(sender as FrameworkElement), 0 )
                    { 
                        ParentRelation = PopupRelation.Right,
                        ChildRelation = PopupRelation.Left,
                        Offset = 14
                    },
                    new PopupPosition(new PopupParent(sender as FrameworkElement), 0 )
                    {
                        ParentRelation = PopupRelation.Bottom,
                        ChildRelation = PopupRelation.Bottom,
                        Offset = -1
                    }
                };

        MeasurementSettingsPopup.UpdatePositions();

        // Clearing the flag after the first auto-pop means a later Loaded, for example after
        // re-templating, does not reopen the popup.
        if(!_shouldAutoPop)
        {
            return;
        }

        MeasurementSettingsPopup.HandleParentClick(null);
        _shouldAutoPop = false;
    }
}
