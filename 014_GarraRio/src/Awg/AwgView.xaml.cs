using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Awg;

/// <summary>
/// Interaction logic for AwgView.xaml
/// </summary>
internal sealed partial class AwgView : UserControl
{
    public AwgView()
    {
        // Loads the XAML layout; named elements exist only after this call.
        InitializeComponent();
    }
}
