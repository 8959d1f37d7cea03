/*
 * Code-behind for a control that shows PopupContent in a popup placed at the right edge of
 * openButton, and closes it on Escape, Return, popup deactivation or when the control unloads.
 * _popupWindow tracks the one open popup, and OpenPopup refuses to open another while it is set.
 * Every close path runs through OnClosePopupRequest, which detaches the handlers, pops the window
 * down if it is still open, and clears the field so a later click can open it again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Converters;
using GarraRio.Wpf.Helpers.PopupService;
using Velbebex.Services.PopupService;

namespace GarraRio.Wpf.Actions.ActionCallbacks
{
    /// <summary>
    /// Interaction logic for ActionCallbacksView.xaml
    /// </summary>
    internal sealed partial class ActionCallbacksView : UserControl
    {
        /// <summary>
        /// Static, so it is resolved once and shared by every instance of the control.
        /// </summary>
        private static readonly IPopupService s_popupService =
            Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<IPopupService>(StringTable.GetString(48787));
        /// <summary>
        /// Set only while a popup is open, and cleared by OnClosePopupRequest.
        /// </summary>
        private PopupWindow? _popupWindow;

        public ActionCallbacksView()
        {
            InitializeComponent();
            Unloaded += OnUnloaded;
        }

        private void OnUnloaded(object? sender, RoutedEventArgs e)
        {
            OnClosePopupRequest(sender, e);
        }

        private bool OpenPopup()
        {
            if (_popupWindow != null)
            {
                return false;
            }

            _popupWindow = s_popupService.ShowPopupWindow(PopupContent, new PopupPropertySettings()
            {
                HasTitleBar = false,
                CanPopOut = false,
                ShowInitiallyAsPoppedOut = true,
                Positions = new List<IPopupPosition>
                {
                    new PopupPosition(new PopupParent(openButton), 0) 
                    { 
                        ParentRelation = PopupRelation.Right, 
                        ChildRelation = PopupRelation.Right 
                    }
                }
            }) as PopupWindow;

            // The `as` cast gives null if the service returns a different window type, and then
            // nothing is tracked.
            if (_popupWindow == null)
            {
                return false;
            }

            // The popup content binds to the same data context as this control.
            _popupWindow.DataContext = DataContext;
            _popupWindow.KeyDown += OnKeyDown;
            _popupWindow.Deactivated += OnClosePopupRequest;
            return true;
        }

        private void OnKeyDown(object? sender, KeyEventArgs e)
        {
            Key key = e.Key;

            if (key == Key.Escape || key == Key.Return)
            {
                OnClosePopupRequest(sender, e);
            }
        }

        private void OnClosePopupRequest(object? sender, EventArgs? e)
        {
            if (_popupWindow == null)
            {
                return;
            }

            // Handlers come off before PopDown, so events raised while closing never reach them.
            _popupWindow.Deactivated -= OnClosePopupRequest;
            _popupWindow.KeyDown -= OnKeyDown;

            // If the popup was already closed some other way, only the tracking state is reset.
            if (!_popupWindow.IsClosed)
            {
                s_popupService.PopDown(_popupWindow);
            }

            _popupWindow = null;
        }

        private void bwu(object sender, MouseButtonEventArgs e)
        {
            // Handled is true only when a new popup opened, so a click while one is already open
            // is left unhandled.
            e.Handled = OpenPopup();
        }

        private void OnClosePopupRequest()
        {
            OnClosePopupRequest(null, null);
        }
    }
}
