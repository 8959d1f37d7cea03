using System.Windows.Controls;

namespace GarraRio.Wpf.Viewports.ViewChannel;

/// <summary>
/// Interaction logic for DigitalToggleView.xaml
/// </summary>
internal sealed partial class DigitalToggleView : UserControl
{
        public DigitalToggleView()
        {
                // Builds the child elements from the paired XAML; named elements exist only
                // afterwards.
                this.InitializeComponent();
        }
}
