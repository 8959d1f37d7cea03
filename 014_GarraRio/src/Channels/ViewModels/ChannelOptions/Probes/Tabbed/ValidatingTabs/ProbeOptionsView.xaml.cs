/*
 * Code-behind whose constructor only builds the probe options view's layout through
 * InitializeComponent.
 */
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace GarraRio.Wpf.ChannelOptions.Probes.ValidatingTabs;

/// <summary>
/// Interaction logic for ProbeOptionsView.xaml
/// </summary>
internal sealed partial class ProbeOptionsView : UserControl
{
    public ProbeOptionsView()
    {
        InitializeComponent();
    }
}
