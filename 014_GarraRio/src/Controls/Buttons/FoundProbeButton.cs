/*
 * Shows a probe auto-setup popup below the button when it is clicked, handing the popup the
 * channel probe view model held in a dependency property. A shared popup service opens and closes
 * the window, and the instance keeps the open window in a field so repeated clicks do not stack
 * popups. When the window loses activation, its handler detaches itself, closes the window if it
 * is still open and clears the field, so the next click can open a fresh popup.
 */
using Velbebex.ViewModels.Messengers;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Expression = System.Linq.Expressions.Expression;
using System.Windows;
using System.Windows.Controls;
using Converters;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.IoC;
using Velbebex.Resources;
using Velbebex.Services.Definitions;
using Velbebex.Services.PopupService;
using Velbebex.ViewModels.ChannelOptions.Probes;

namespace GarraRio.Wpf.Controls.Buttons
{
    using GarraRio.Wpf.Helpers.PopupService;

    internal sealed class FoundProbeButton :
        ColourImageLabelledButton
    {
        #region Services
        /// <summary>
        /// Resolved once when the type initialises and shared by every instance; if resolution
        /// throws, the type cannot be used at all.
        /// </summary>
        private static readonly IPopupService PopupService = VelbebexIoC.Default.Resolve<IPopupService>(Names.PopupService);
        #endregion

        private PopupWindow popUpWindow;

        #region ChannelProbeOptionDataContext
        public static readonly DependencyProperty ChannelProbeOptionDataContextProperty =
            Expression.Parameter(typeof(FoundProbeButton), "i").GetMethodFromGetExpression((FoundProbeButton i) => i.ChannelProbeOptionDataContext).Register(typeof(ChannelProbeOptionViewModel));

        public ChannelProbeOptionViewModel ChannelProbeOptionDataContext
        {
            get => (ChannelProbeOptionViewModel)GetValue(ChannelProbeOptionDataContextProperty);
            set => SetValue(ChannelProbeOptionDataContextProperty, value);
        }
        #endregion

        public FoundProbeButton() : base()
        {
            ImageLocation = Dock.Top;
            ImageWidth = 69;
            ImageHeight = 70;
            ImageMargin = new Thickness(2);
            LabelLocation = Dock.Bottom;
            LabelVerticalAlignment = VerticalAlignment.Stretch;
            LabelHorizontalAlignment = HorizontalAlignment.Center;
            LabelFontSize = Fonts.Small;
            LabelMargin = new Thickness(2);
            IsEnabled = true;
            // IsEnabled was set to true on the line above, so this always gives a border thickness
            // of 3 at construction.
            BorderThickness = IsEnabled ? new Thickness(3) : new Thickness(2);
        }

        protected override void OnClick()
        {
            base.OnClick();
            PopUp();

        }

        private void PopUp()
        {
            // Opens nothing while a popup is already tracked, or when no view model is set and the
            // popup would have nothing to show.
            if (popUpWindow != null || ChannelProbeOptionDataContext == null) return;

            var popupSettings = new PopupPropertySettings
            {
                HasTitleBar = false,
                CanPopOut = false,
                Positions = new List<IPopupPosition>
                {
                    new PopupPosition(new PopupParent(this), 0)
                    {
                        // Anchors the popup's top centre to the button's bottom centre, so the
                        // popup hangs directly below the button.
                        ParentRelation = PopupRelation.BottomCenter,
                        ChildRelation = PopupRelation.TopCenter
                    }
                }
            };

            // The cast yields null for any other return type; the field then stays null and no
            // handler is attached, so a later click tries again.
            popUpWindow = PopupService.ShowPopupWindow(new ProbeAutoSetupPopup { ChannelProbeOptionDataContext = ChannelProbeOptionDataContext }, popupSettings) as PopupWindow;
            if (popUpWindow == null) return;
            popUpWindow.Deactivated += PopupWindow_Deactivated;
        }

        public void HidePopup()
        {
            if (popUpWindow == null) return;
            PopupService.PopDown(popUpWindow);
        }

        private void PopupWindow_Deactivated(object sender, EventArgs e)
        {
            if (popUpWindow == null) return;
            // Detaches first, so the handler cannot run a second time for this window.
            popUpWindow.Deactivated -= PopupWindow_Deactivated;
            if (!popUpWindow.IsClosed)
                PopupService.PopDown(popUpWindow);

            popUpWindow = null;
        }
    }
}
