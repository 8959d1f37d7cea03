using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.OptionsPanel.Edit;

/// <summary>
/// Interaction logic for AwgOffsetView.xaml
/// </summary>
internal sealed partial class AwgOffsetView : UserControl
{
    public AwgOffsetView()
    {
        // Builds the element tree from XAML; named elements stay null without it.
        InitializeComponent();
    }
}
