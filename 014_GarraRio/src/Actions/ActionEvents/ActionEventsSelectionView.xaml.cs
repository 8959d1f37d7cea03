/*
 * Shows PopupContent in a popup window attached beside PopupButton when the button is pressed, and
 * closes it on deactivation, Escape, Enter or the view unloading. The popupWindow field is the
 * shared state: ShowPopup opens a window only while it is null, and OnClosePopupRequest detaches
 * its handlers, pops it down and resets the field.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Converters;
using Velbebex.MVVM.IoC;
using Velbebex.Services.PopupService;
using GarraRio.Wpf.Helpers.PopupService;

namespace GarraRio.Wpf.Actions.ActionEvents
{
    /// <summary>
    ///     Interaction logic for ActionEventsSelectionView.xaml
    /// </summary>
    internal sealed partial class ActionEventsSelectionView
    {
        /// <summary>
        /// Resolved once, at type initialization, under the key "PopupService"; every instance of
        /// the view shares it.
        /// </summary>
        private static readonly IPopupService popupService = VelbebexIoC.Default.Resolve<IPopupService>("PopupService");
        private PopupWindow popupWindow;


        public ActionEventsSelectionView()
        {
            this.InitializeComponent();
            this.Unloaded += this.OnUnloaded;
        }


        private void OnUnloaded(Object sender, RoutedEventArgs e)
        {
            this.OnClosePopupRequest(sender, e);
            // The constructor is the only place this handler is attached, so it runs for the first
            // unload only.
            this.Unloaded -= this.OnUnloaded;
        }


        /// <summary>
        /// Returns true only when a new popup was opened; false when one is already open or the
        /// service returned no PopupWindow.
        /// </summary>
        private Boolean ShowPopup()
        {
            if (this.popupWindow is null)
            {
                this.popupWindow = popupService.ShowPopupWindow(this.PopupContent, new PopupPropertySettings
                {
                    HasTitleBar = false,
                    CanPopOut = false,
                    ShowInitiallyAsPoppedOut = true,
                    Positions = new List<IPopupPosition>
                    {
                        new PopupPosition(new PopupParent(this.PopupButton), false)
                        {
                            ParentRelation = PopupRelation.AttachToSide,
                            ChildRelation = PopupRelation.AttachToSide,
                        },
                    },
                }) as PopupWindow;

                // The as-cast gives null for any other window type; the field then stays null, so
                // a later press retries.
                if (this.popupWindow is null)
                {
                    return false;
                }

                // Popup bindings resolve against the same data context as this view.
                this.popupWindow.DataContext = this.DataContext;

                this.popupWindow.Deactivated += this.OnClosePopupRequest;
                this.popupWindow.KeyDown += this.HandleKey;

                return true;
            }

            return false;
        }


        private void HandleKey(Object _, KeyEventArgs e)
        {
            var key = e.Key;

            if (key == Key.Escape || key == Key.Enter)
            {
                this.OnClosePopupRequest(_, e);
            }
        }


        private void OnClosePopupRequest(Object? _, EventArgs? __)
        {
            if (this.popupWindow is null)
            {
                return;
            }

            // Detached first so the discarded window no longer calls back into this view.
            this.popupWindow.Deactivated -= this.OnClosePopupRequest;
            this.popupWindow.KeyDown -= this.HandleKey;

            // The popup window might already be closed. However, the
            // popup window may already have been closed when this
            // event handler is called. If the window is already closed
            // with PopDown a needless exception would be thrown.
            if (!this.popupWindow.IsClosed)
            {
                popupService.PopDown(this.popupWindow);
            }

            // Lets the next press open a fresh popup and makes repeat close requests return early.
            this.popupWindow = null;
        }


        private void PopupButton_PreviewMouseLeftButtonDown(Object sender, MouseButtonEventArgs e)
        {
            // Handled only when a popup was just opened; otherwise the press continues to the
            // button.
            e.Handled = this.ShowPopup();
        }
        
        
        private void OnClosePopupRequest()
        {
            this.OnClosePopupRequest(null, null);
        }
    }
}
