/*
 * Shows a details popup for the lookup panel when its button is pressed, and tears the popup down
 * when its window loses activation. The press handler marks the mouse event handled only when a
 * new popup actually opened. The single _popupWindow field allows at most one popup at a time, and
 * the deactivation handler clears it so a later press can open another.
 */
using Converters;
using Velbebex.MVVM.IoC;
using GarraRio.Wpf.Helpers.PopupService;
using Velbebex.Services.PopupService;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;

namespace GarraRio.Wpf.SerialDecoding.Table.Controls.Lookup;

internal sealed partial class SerialDecodingLookupView : TableControlBase
{
    /// <summary>
    /// Static, so every instance of this view shares one resolved popup service.
    /// </summary>
    private static readonly IPopupService PopupService = VelbebexIoC.Default.Resolve<IPopupService>(StringTable.GetString(7921));

    private PopupWindow _popupWindow;

    public SerialDecodingLookupView()
    {
        InitializeComponent();
    }

    private void OnButtonPreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        e.Handled = DisplayPopupDetails();
    }

    private bool DisplayPopupDetails()
    {
        // A popup is already open, so the press is left unhandled.
        if (_popupWindow != null)
        {
            return false;
        }

        _popupWindow = PopupService.ShowPopupWindow(SampleModeBorder, new PopupPropertySettings
        {
            HasTitleBar = false,
            CanPopOut = false,
            Positions = new List<IPopupPosition>
            {
                new PopupPosition(new PopupParent(this), 0)
                {
                    ParentRelation = (PopupRelation)ValueTable.GetInt(19),
                    ChildRelation = (PopupRelation)ValueTable.GetInt(18),
                },
            },
        }) as PopupWindow;

        if (_popupWindow == null)
        {
            return false;
        }

        // The popup gets this control's DataContext so its bindings read the same view model.
        _popupWindow.DataContext = DataContext;
        _popupWindow.Deactivated += OnPopupWindowDeactivated;
        return true;
    }

    private void OnPopupWindowDeactivated(object sender, EventArgs e)
    {
        if (_popupWindow == null)
        {
            return;
        }

        // Detach first, close the window only if it is still open, then dispose it and null the
        // field so the next press builds a fresh popup.
        _popupWindow.Deactivated -= OnPopupWindowDeactivated;
        if (!_popupWindow.IsClosed)
        {
            PopupService.PopDown(_popupWindow);
        }

        _popupWindow.Dispose();
        _popupWindow = null;
    }
}
