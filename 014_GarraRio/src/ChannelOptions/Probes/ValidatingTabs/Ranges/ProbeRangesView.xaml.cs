/*
 * Code-behind for the probe ranges user control; it only loads its XAML layout.
 */
namespace GarraRio.Wpf.ChannelOptions.Probes.ValidatingTabs.Ranges
{
    using System.Windows.Controls;

    internal sealed partial class ProbeRangesView : UserControl
    {
        public ProbeRangesView()
        {
            this.InitializeComponent();
        }
    }
}
