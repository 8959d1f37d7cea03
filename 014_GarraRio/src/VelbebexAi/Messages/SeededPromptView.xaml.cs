using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.VelbebexAi.Messages;

/// <summary>
/// Interaction logic for SeededPromptView.xaml
/// </summary>
internal sealed partial class SeededPromptView : UserControl
{
    public SeededPromptView()
    {
        // Loads the XAML; named elements are null before this call returns.
        InitializeComponent();
    }
}
