/*
 * WPF user control whose only code loads the layout its XAML declares.
 */
namespace GarraRio.Wpf.DigitalChannels.Groups {
    sealed partial class DigitalGroupPinView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        public DigitalGroupPinView() {
            this.InitializeComponent();
        }
    }
}
