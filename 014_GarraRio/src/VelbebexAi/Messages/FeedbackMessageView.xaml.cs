using System.Windows.Controls;

namespace GarraRio.Wpf.VelbebexAi.Messages;

/// <summary>
/// Interaction logic for FeedbackMessageView.xaml
/// </summary>
internal sealed partial class FeedbackMessageView : UserControl
{
    public FeedbackMessageView()
    {
        // Builds the visual tree from the XAML before any element is used.
        this.InitializeComponent();
    }
}
