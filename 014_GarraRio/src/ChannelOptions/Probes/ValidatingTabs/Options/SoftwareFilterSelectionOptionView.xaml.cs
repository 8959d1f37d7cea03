/*
 * Code-behind for the software filter selection option control, doing nothing beyond initializing
 * its XAML components.
 */
namespace GarraRio.Wpf.ChannelOptions.Probes.ValidatingTabs.Options
{
    using System.Windows.Controls;

    internal sealed partial class SoftwareFilterSelectionOptionView : UserControl
    {
        public SoftwareFilterSelectionOptionView()
        {
            InitializeComponent();
        }
    }
}
