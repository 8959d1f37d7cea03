using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.OptionsPanel.Edit;

/// <summary>
/// Interaction logic for AwgScaleView.xaml
/// </summary>
internal sealed partial class AwgScaleView : UserControl
{
    public AwgScaleView()
    {
        // Loads the paired XAML; skipping it leaves the control empty.
        InitializeComponent();
    }
}
