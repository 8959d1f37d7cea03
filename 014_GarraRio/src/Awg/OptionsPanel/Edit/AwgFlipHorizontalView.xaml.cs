using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.OptionsPanel.Edit;

/// <summary>
/// Interaction logic for AwgFlipHorizontalView.xaml
/// </summary>
internal sealed partial class AwgFlipHorizontalView : UserControl
{
    public AwgFlipHorizontalView()
    {
        // Builds the element tree from XAML; named elements stay null without it.
        InitializeComponent();
    }
}
