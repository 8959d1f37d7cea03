/*
 * Code-behind whose constructor only builds the probe scaling view's layout through
 * InitializeComponent.
 */
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace GarraRio.Wpf.ChannelOptions.Probes.ValidatingTabs;

/// <summary>
/// Interaction logic for ProbeScalingView.xaml
/// </summary>
internal sealed partial class ProbeScalingView : UserControl
{
    public ProbeScalingView()
    {
        InitializeComponent();
    }
}
