using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.OptionsPanel.Edit;

/// <summary>
/// Interaction logic for AwgFlipVerticalView.xaml
/// </summary>
internal sealed partial class AwgFlipVerticalView : UserControl
{
    public AwgFlipVerticalView()
    {
        // Loads the paired XAML; skipping it leaves the control empty.
        InitializeComponent();
    }
}
