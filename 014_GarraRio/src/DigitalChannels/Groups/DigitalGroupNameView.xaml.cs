/*
 * WPF user control whose code-behind only loads the content defined in XAML.
 */
namespace GarraRio.Wpf.DigitalChannels.Groups {
    sealed partial class DigitalGroupNameView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        public DigitalGroupNameView() {
            this.InitializeComponent();
        }
    }
}
