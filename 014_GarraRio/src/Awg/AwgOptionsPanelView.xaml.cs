using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Awg;

/// <summary>
/// Interaction logic for AwgOptionsPanelView.xaml
/// </summary>
internal sealed partial class AwgOptionsPanelView : UserControl
{
    public AwgOptionsPanelView()
    {
        // Loads the XAML layout; named elements exist only after this call.
        InitializeComponent();
    }
}
