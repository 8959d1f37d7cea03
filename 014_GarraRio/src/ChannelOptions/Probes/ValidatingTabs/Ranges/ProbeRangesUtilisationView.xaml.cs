/*
 * Code-behind whose single job is loading this control's XAML-defined content.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.ChannelOptions.Probes.ValidatingTabs.Ranges;

internal sealed partial class ProbeRangesUtilisationView :UserControl
{
    public ProbeRangesUtilisationView() { this.InitializeComponent(); }
}
