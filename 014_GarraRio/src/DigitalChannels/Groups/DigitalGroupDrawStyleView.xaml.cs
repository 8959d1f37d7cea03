/*
 * WPF user control with no state or logic; its layout comes from its XAML markup.
 */
namespace GarraRio.Wpf.DigitalChannels.Groups {
    sealed partial class DigitalGroupDrawStyleView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        public DigitalGroupDrawStyleView() {
            this.InitializeComponent();
        }
    }
}
