/*
 * Code-behind for the probe details view, which only initializes its XAML-defined components.
 */
namespace GarraRio.Wpf.ChannelOptions.Probes.ValidatingTabs.Details
{
    using System.Windows.Controls;

    internal sealed partial class ProbeDetailsView : UserControl
    {
        public ProbeDetailsView()
        {
            InitializeComponent();
        }
    }
}
