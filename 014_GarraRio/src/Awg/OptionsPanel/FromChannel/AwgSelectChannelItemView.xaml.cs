using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.OptionsPanel.FromChannel;

/// <summary>
/// Interaction logic for AwgSelectChannelItemView.xaml
/// </summary>
internal sealed partial class AwgSelectChannelItemView : UserControl
{
    public AwgSelectChannelItemView()
    {
        // Builds the element tree from XAML; named elements stay null without it.
        InitializeComponent();
    }
}
