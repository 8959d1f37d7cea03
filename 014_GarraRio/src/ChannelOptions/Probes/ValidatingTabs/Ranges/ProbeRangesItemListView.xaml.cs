/*
 * Code-behind that does nothing beyond loading its XAML content at construction.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.ChannelOptions.Probes.ValidatingTabs.Ranges;

internal sealed partial class ProbeRangesItemListView :UserControl
{
    public ProbeRangesItemListView() { this.InitializeComponent(); }
}
