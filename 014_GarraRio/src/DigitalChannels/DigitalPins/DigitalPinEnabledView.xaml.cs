/*
 * WPF user control whose constructor only loads the layout declared in its XAML markup.
 */
namespace GarraRio.Wpf.DigitalChannels.DigitalPins {
    sealed partial class DigitalPinEnabledView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        public DigitalPinEnabledView() {
            this.InitializeComponent();
        }
    }
}
