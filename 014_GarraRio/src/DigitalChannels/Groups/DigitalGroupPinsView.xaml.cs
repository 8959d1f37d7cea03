/*
 * WPF user control holding no logic; the constructor builds its XAML-declared content.
 */
namespace GarraRio.Wpf.DigitalChannels.Groups {
    sealed partial class DigitalGroupPinsView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        public DigitalGroupPinsView() {
            this.InitializeComponent();
        }
    }
}
