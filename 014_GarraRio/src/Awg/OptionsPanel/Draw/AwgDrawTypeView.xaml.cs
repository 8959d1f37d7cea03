using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.OptionsPanel.Draw;

/// <summary>
/// Interaction logic for AwgDrawTypeView.xaml
/// </summary>
internal sealed partial class AwgDrawTypeView : UserControl
{
    public AwgDrawTypeView()
    {
        // Loads the paired XAML; skipping it leaves the control empty.
        InitializeComponent();
    }
}
