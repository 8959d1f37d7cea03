/*
 * Code-behind whose constructor only builds the child button view's layout through
 * InitializeComponent.
 */
using System.Runtime.CompilerServices;

namespace GarraRio.Wpf.ChannelOptions.Probes;

/// <summary>
/// Interaction logic for ProbeChildButtonView.xaml
/// </summary>
internal sealed partial class ProbeChildButtonView : System.Windows.Controls.UserControl
{
    public ProbeChildButtonView()
    {
        InitializeComponent();
    }
}
