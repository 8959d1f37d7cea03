/*
 * WPF user control whose constructor only builds the elements declared in its XAML markup.
 */
namespace GarraRio.Wpf.DigitalChannels.Groups {
    sealed partial class DigitalGroupTogglePinView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        public DigitalGroupTogglePinView() {
            this.InitializeComponent();
        }
    }
}
