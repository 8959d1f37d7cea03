/*
 * WPF user control with no state of its own; the constructor loads its XAML layout.
 */
namespace GarraRio.Wpf.DigitalChannels.Groups {
    sealed partial class DigitalGroupNumericFormatView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        public DigitalGroupNumericFormatView() {
            this.InitializeComponent();
        }
    }
}
