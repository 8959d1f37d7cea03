using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.OptionsPanel.Edit;

/// <summary>
/// Interaction logic for AwgNumberOfSamplesView.xaml
/// </summary>
internal sealed partial class AwgNumberOfSamplesView : UserControl
{
    public AwgNumberOfSamplesView()
    {
        // Loads the paired XAML; skipping it leaves the control empty.
        InitializeComponent();
    }
}
