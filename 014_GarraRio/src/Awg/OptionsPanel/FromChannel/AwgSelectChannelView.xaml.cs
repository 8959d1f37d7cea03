using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.OptionsPanel.FromChannel;

/// <summary>
/// Interaction logic for AwgSelectChannelView.xaml
/// </summary>
internal sealed partial class AwgSelectChannelView : UserControl
{
    public AwgSelectChannelView()
    {
        // Loads the paired XAML; skipping it leaves the control empty.
        InitializeComponent();
    }
}
