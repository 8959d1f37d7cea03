/*
 * WPF user control with no logic beyond loading its XAML markup.
 */
namespace GarraRio.Wpf.DigitalChannels.Groups {
    sealed partial class DigitalGroupShowChannelsView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        public DigitalGroupShowChannelsView() {
            // Named XAML elements become usable only after this call.
            this.InitializeComponent();
        }
    }
}
