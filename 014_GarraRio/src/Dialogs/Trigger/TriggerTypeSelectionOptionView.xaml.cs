using System.Windows.Controls;

namespace GarraRio.Wpf.Dialogs.Trigger;

/// <summary>
/// Interaction logic for TriggerTypeSelectionOptionView.xaml
/// </summary>
internal sealed partial class TriggerTypeSelectionOptionView : UserControl
{
    public TriggerTypeSelectionOptionView()
    {
        // Builds the content defined in the matching XAML file.
        InitializeComponent();
    }
}
