/*
 * Shows PopupContent in a popup anchored below CallbackButton when that button is pressed. The
 * popup closes on deactivation, on Escape or Enter, or when the view unloads. The PopupWindow
 * field is the shared state: OpenPopup refuses while it is set, and ClosePopup detaches the
 * handlers, pops the window down and clears it. PopupOpen mirrors this state for bindings.
 */
using System.Windows;
using System.Windows.Input;
using Velbebex.MVVM.IoC;
using Velbebex.Services.PopupService;
using GarraRio.Wpf.Helpers.PopupService;
using GarraRio.Wpf.Controls.Buttons;
using Velbebex.MVVM.Extensions;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Converters;

namespace GarraRio.Wpf.Actions.ActionCallbacks
{
    /// <summary>
    /// Interaction logic for ActionCallbackItemView.xaml
    /// </summary>
    internal sealed partial class ActionCallbackItemView
    {
        //---------------------------------------------------------------------
        #region Members

        private PopupWindow? PopupWindow;
        /// <summary>
        /// Resolved once per type from the IoC container by name, so every instance uses the same
        /// popup service.
        /// </summary>
        private static readonly IPopupService PopupService = VelbebexIoC.Default.Resolve<IPopupService>(nameof(PopupService));
        /// <summary>
        /// Registered under the name taken from the PopupOpen expression, and false until a popup
        /// is shown.
        /// </summary>
        public static readonly DependencyProperty PopupOpenProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ActionCallbackItemView>(x => x.PopupOpen), typeof(bool), typeof(ActionCallbackItemView), new PropertyMetadata(false));

        #endregion

        /// <summary>
        /// Gets or sets whether the popup is shown as open
        /// </summary>
        public bool PopupOpen
        {
            get => (bool)GetValue(PopupOpenProperty);
            set => SetValue(PopupOpenProperty, value);
        }

        public ActionCallbackItemView()
        {
            InitializeComponent();
            // Closing on unload keeps a popup and its handlers from outliving the view.
            Unloaded += OnUnloaded;
        }

        private void OnUnloaded(object? sender, RoutedEventArgs e) => ClosePopup(sender, e);

        private bool OpenPopup()
        {
            // Only one popup at a time; returning false leaves the mouse event unhandled.
            if (PopupWindow != null)
            {
                return false;
            }

            PopupWindow = PopupService.ShowPopupWindow(PopupContent, new PopupPropertySettings
            {
                HasTitleBar = false,
                CanPopOut = false,
                ShowInitiallyAsPoppedOut = true,
                Positions = new List<IPopupPosition>
                {
                    new PopupPosition(new PopupParent(CallbackButton), 0)
                    {
                        ParentRelation = PopupRelation.Below,
                        ChildRelation = PopupRelation.Below
                    },
                }
            }) as PopupWindow;
            // The service result is cast with as, so any other window type gives null and nothing
            // is opened.
            if (PopupWindow == null)
            {
                return false;
            }

            // Sharing the DataContext lets bindings inside PopupContent see this view's model.
            PopupWindow.DataContext = DataContext;
            PopupWindow.Deactivated += ClosePopup;
            PopupWindow.KeyDown += SettingsUserControl_KeyDown;
            PopupOpen = true;
            return true;
        }

        private void SettingsUserControl_KeyDown(object? sender, KeyEventArgs e)
        {
            Key key = e.Key;
            if (key == Key.Escape)
            {
                ClosePopup(sender, e);
                return;
            }

            // Enter closes the popup the same way as Escape; other keys are ignored.
            if (key == Key.Enter)
            {
                ClosePopup(sender, e);
            }
        }

        private void ClosePopup(object? sender, EventArgs e)
        {
            if (PopupWindow == null)
            {
                return;
            }

            PopupWindow.Deactivated -= ClosePopup;
            PopupWindow.KeyDown -= SettingsUserControl_KeyDown;
            // A window that is already closed is not popped down again, but the field is still
            // cleared so the next press can open a new popup.
            if (!PopupWindow.IsClosed)
            {
                PopupService.PopDown(PopupWindow);
            }

            PopupWindow = null;
            PopupOpen = false;
        }

        //---------------------------------------------------------------------
        #region Event handling

        private void OnCallbackButtonPressed(object sender, MouseButtonEventArgs e) => e.Handled = OpenPopup();

        #endregion
    }
}
