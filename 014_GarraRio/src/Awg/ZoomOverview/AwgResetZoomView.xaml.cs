using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.ZoomOverview;

/// <summary>
/// Interaction logic for AwgResetZoomView.xaml
/// </summary>
internal sealed partial class AwgResetZoomView : UserControl
{
    public AwgResetZoomView()
    {
        // Loads the XAML layout; named elements exist only after this call.
        InitializeComponent();
    }
}
