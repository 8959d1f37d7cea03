using System.Runtime.CompilerServices;

namespace GarraRio.Wpf.ChannelOptions.Probes;

/// <summary>
/// Interaction logic for ProbeGroupRowView.xaml
/// </summary>
internal sealed partial class ProbeGroupRowView : System.Windows.Controls.UserControl
{
    public ProbeGroupRowView()
    {
        // Builds the view from its XAML before any named element is touched.
        InitializeComponent();
    }
}
