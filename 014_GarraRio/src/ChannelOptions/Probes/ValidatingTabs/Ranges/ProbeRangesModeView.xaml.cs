/*
 * Code-behind that only runs the generated XAML loading when the control is created.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.ChannelOptions.Probes.ValidatingTabs.Ranges;

internal sealed partial class ProbeRangesModeView :UserControl
{
    public ProbeRangesModeView() { this.InitializeComponent(); }
}
