using System.Windows.Controls;

namespace GarraRio.Wpf.VelbebexAi.Messages;

/// <summary>
/// Interaction logic for ChannelSettingsMessageView.xaml
/// </summary>
internal sealed partial class ChannelSettingsMessageView : UserControl
{
    public ChannelSettingsMessageView()
    {
        // Must run first; named XAML elements do not exist until it returns.
        this.InitializeComponent();
    }
}
