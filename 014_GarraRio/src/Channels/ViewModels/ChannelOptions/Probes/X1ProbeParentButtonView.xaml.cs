/*
 * Code-behind whose constructor only builds the parent button view's layout through
 * InitializeComponent.
 */
using System.Runtime.CompilerServices;

namespace GarraRio.Wpf.ChannelOptions.Probes;

/// <summary>
/// Interaction logic for X1ProbeParentButtonView.xaml
/// </summary>
internal sealed partial class X1ProbeParentButtonView : System.Windows.Controls.UserControl
{
    public X1ProbeParentButtonView()
    {
        InitializeComponent();
    }
}
