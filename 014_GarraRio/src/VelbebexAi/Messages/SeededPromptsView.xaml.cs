using System.Windows.Controls;

namespace GarraRio.Wpf.VelbebexAi.Messages;

/// <summary>
/// Interaction logic for SeededPromptsView.xaml
/// </summary>
internal sealed partial class SeededPromptsView : UserControl
{
    public SeededPromptsView()
    {
        // Must run before any named element from the XAML is touched.
        this.InitializeComponent();
    }
}
