/*
 * Shows PopupContent in a popup anchored below openButton. The popup closes on deactivation,
 * Escape, Enter, a close request, or when this grid unloads. m_popup holds at most one open popup.
 * PopUpTypeChoice refuses to open another while one exists. PopDownPopup detaches both handlers,
 * asks the shared popup service to close the window if it is still open, and clears the field so
 * the next press can open again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Converters;
using Velbebex.MVVM.IoC;
using Velbebex.Services.PopupService;
using GarraRio.Wpf.Helpers.PopupService;

namespace GarraRio.Wpf.DemoSignals
{
    internal sealed partial class DemoSignalsWaveTypeView : Grid
    {
        /// <summary>
        /// Resolved once for the type under the "Ungrouped" key and shared by every instance.
        /// </summary>
        private static readonly IPopupService m_popupService = VelbebexIoC.Default.Resolve<IPopupService>("Ungrouped");

        private PopupWindow? m_popup;

        public DemoSignalsWaveTypeView()
        {
            InitializeComponent();
            Unloaded += OnUnloaded;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            PopDownPopup(sender, e);
        }

        private bool PopUpTypeChoice()
        {
            if (m_popup is not null)
                return false;

            m_popup = m_popupService.ShowPopupWindow(PopupContent, new PopupPropertySettings
            {
                HasTitleBar = false,
                CanPopOut = false,
                ShowInitiallyAsPoppedOut = true,
                Positions = new List<IPopupPosition>
                            {
                                new PopupPosition(parent : new PopupParent(openButton), 0)
                                {
                                    ParentRelation = PopupRelation.Bottom
                                    ,ChildRelation = PopupRelation.LeftTop
                                },
                              },
            }) as PopupWindow;

            // The service result is cast with as, so a result of any other type leaves m_popup
            // null and reports false.
            if (m_popup is null)
                return false;

            // The DataContext is copied so bindings inside the popup see the same data as this
            // grid.
            m_popup.DataContext = DataContext;
            m_popup.Deactivated += PopDownPopup;
            m_popup.KeyDown += OnKeyDown;

            return true;
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    PopDownPopup(sender, e);
                    break;
                case Key.Enter:
                    PopDownPopup(sender, e);
                    break;
            }
        }

        private void PopDownPopup(object sender, EventArgs e)
        {
            if (m_popup is null)
                return;

            m_popup.Deactivated -= PopDownPopup;
            m_popup.KeyDown -= OnKeyDown;

            // The window may already have been closed elsewhere; PopDown is called only while it
            // is still open.
            if (!m_popup.IsClosed)
                m_popupService.PopDown(m_popup);

            m_popup = null;
        }

        private void PopupButton_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The press is marked handled only when a new popup actually opened.
            e.Handled = PopUpTypeChoice();
        }

        private void OnClosePopupRequest()
        {
            // Nulls are passed because PopDownPopup never reads sender or e.
            PopDownPopup(null!, null!);
        }
    }
}
