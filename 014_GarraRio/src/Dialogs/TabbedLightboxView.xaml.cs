using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GarraRio.Wpf.Dialogs
{
    /// <summary>
    /// Generic view for use as a lightbox content presenter, showing a set of tabs
    /// with Back / Next buttons.
    /// </summary>
    internal sealed partial class TabbedLightboxView : UserControl
    {
        public TabbedLightboxView()
        {
            InitializeComponent();
        }

        private void ContentControl_KeyDown(object sender, KeyEventArgs e)
        {
            // Marking Enter handled stops it routing further up, so pressing Enter inside the tab
            // content does not reach parent handlers.
            if(e.Key == Key.Enter)
            {
                e.Handled = true;
            }
        }
    }
}
