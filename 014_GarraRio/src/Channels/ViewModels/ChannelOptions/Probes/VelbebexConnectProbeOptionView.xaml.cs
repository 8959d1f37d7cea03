/*
 * Code-behind whose constructor only builds this probe option view's layout through
 * InitializeComponent.
 */
using System.Runtime.CompilerServices;

namespace GarraRio.Wpf.ChannelOptions.Probes;

/// <summary>
/// Interaction logic for VelbebexConnectProbeOptionView.xaml
/// </summary>
internal sealed partial class VelbebexConnectProbeOptionView : System.Windows.Controls.UserControl
{
    public VelbebexConnectProbeOptionView()
    {
        InitializeComponent();
    }
}
