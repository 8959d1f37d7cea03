/*
 * WPF user control with no logic beyond loading its XAML markup.
 */
namespace GarraRio.Wpf.DigitalChannels.Groups {
    sealed partial class DigitalGroupEnableView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        public DigitalGroupEnableView() {
            // Builds the XAML-declared elements as the control is constructed.
            this.InitializeComponent();
        }
    }
}
