/*
 * Code-behind that turns a click into a ClosePopupRequest notification, so whatever hosts this
 * view can close its popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Actions.ActionCallbacks
{
    /// <summary>
    /// Interaction logic for ActionAddCallbackItemView.xaml
    /// </summary>
    internal sealed partial class ActionAddCallbackItemView
    {
        public event Action? ClosePopupRequest;

        public ActionAddCallbackItemView() => InitializeComponent();

        //---------------------------------------------------------------------

        private void OnClick(object sender, RoutedEventArgs e)
        {
            // Marked handled first so the click does not bubble to parent elements.
            e.Handled = true;
            ClosePopupRequest?.Invoke();
        }
    }
}
