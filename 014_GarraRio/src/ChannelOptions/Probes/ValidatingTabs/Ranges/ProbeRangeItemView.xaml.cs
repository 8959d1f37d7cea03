/*
 * Code-behind that only loads this control's XAML content when it is constructed.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.ChannelOptions.Probes.ValidatingTabs.Ranges;

internal sealed partial class ProbeRangeItemView :UserControl
{
    public ProbeRangeItemView() { this.InitializeComponent(); }
}
