using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.OptionsPanel.Edit;

/// <summary>
/// Interaction logic for AwgNormaliseView.xaml
/// </summary>
internal sealed partial class AwgNormaliseView : UserControl
{
    public AwgNormaliseView()
    {
        // Builds the element tree from XAML; named elements stay null without it.
        InitializeComponent();
    }
}
