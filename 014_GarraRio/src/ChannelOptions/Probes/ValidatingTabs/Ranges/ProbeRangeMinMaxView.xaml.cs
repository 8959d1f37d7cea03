/*
 * Code-behind whose only work is loading the control's layout from its XAML.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.ChannelOptions.Probes.ValidatingTabs.Ranges;

internal sealed partial class ProbeRangeMinMaxView :UserControl
{
    public ProbeRangeMinMaxView() { this.InitializeComponent(); }
}
