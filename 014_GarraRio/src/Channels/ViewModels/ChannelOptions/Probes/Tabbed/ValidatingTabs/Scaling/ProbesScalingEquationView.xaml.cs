/*
 * Code-behind whose constructor only builds the scaling equation view's layout through
 * InitializeComponent.
 */
using System.Runtime.CompilerServices;

namespace GarraRio.Wpf.ChannelOptions.Probes.ValidatingTabs.Scaling;

/// <summary>
/// Interaction logic for ProbesScalingEquationView.xaml
/// </summary>
internal sealed partial class ProbesScalingEquationView : System.Windows.Controls.UserControl
{
    public ProbesScalingEquationView()
    {
        InitializeComponent();
    }
}
