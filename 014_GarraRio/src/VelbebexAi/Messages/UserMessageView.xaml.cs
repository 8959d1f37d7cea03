using System.Windows.Controls;

namespace GarraRio.Wpf.VelbebexAi.Messages;

/// <summary>
/// Interaction logic for UserMessageView.xaml
/// </summary>
internal sealed partial class UserMessageView : UserControl
{
    /// <summary>
    /// Loads the XAML markup; without this call the control renders empty.
    /// </summary>
    public UserMessageView() => InitializeComponent();
}
