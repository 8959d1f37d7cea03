/*
 * Turns a button click into a ClosePopupRequest event so that whatever holds this control can
 * close its popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.DemoSignals
{
    internal sealed partial class DemoSignalsWaveTypeChoiceView : UserControl
    {
        public DemoSignalsWaveTypeChoiceView()
        {
            InitializeComponent();
        }

        public event Action? ClosePopupRequest;

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            // The delegate is copied to a local so an unsubscribe between the null check and the
            // call cannot null it.
            var popupRequest = ClosePopupRequest;
            if (popupRequest is null)
                return;

            popupRequest();
        }
    }
}
