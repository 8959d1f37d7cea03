using System.Windows.Controls;

namespace GarraRio.Wpf.VelbebexAi.Messages;

/// <summary>
/// Interaction logic for SettingsMessageView.xaml
/// </summary>
internal sealed partial class SettingsMessageView : UserControl
{
    public SettingsMessageView()
    {
        // Builds the visual tree from the companion XAML markup first.
        this.InitializeComponent();
    }
}
