/*
 * Code-behind for a user control that only loads its XAML layout through InitializeComponent.
 */
namespace GarraRio.Wpf.ChannelOptions.Probes.ValidatingTabs.Details
{
    using System.Windows.Controls;

    internal sealed partial class ProbeDetailsUnitsView : UserControl
    {
        public ProbeDetailsUnitsView()
        {
            this.InitializeComponent();
        }
    }
}
