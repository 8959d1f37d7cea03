using System.Windows.Controls;

namespace GarraRio.Wpf.VelbebexAi.Messages;

/// <summary>
/// Interaction logic for ErrorMessageView.xaml
/// </summary>
internal sealed partial class ErrorMessageView : UserControl
{
    public ErrorMessageView()
    {
        // Loads the companion XAML; no named element exists before this call.
        this.InitializeComponent();
    }
}
