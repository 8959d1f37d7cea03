using System.Windows.Controls;

namespace GarraRio.Wpf.Dialogs;

/// <summary>
/// Interaction logic for DeviceLostView.xaml
/// </summary>
internal sealed partial class DeviceLostView : UserControl
{
    public DeviceLostView()
    {
        // Loads the XAML layout; this view has no behaviour of its own.
        InitializeComponent();
    }
}
