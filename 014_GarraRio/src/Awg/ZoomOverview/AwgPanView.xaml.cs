using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.ZoomOverview;

/// <summary>
/// Interaction logic for AwgPanView.xaml
/// </summary>
internal sealed partial class AwgPanView : UserControl
{
    public AwgPanView()
    {
        // Loads the XAML layout; named elements exist only after this call.
        InitializeComponent();
    }
}
