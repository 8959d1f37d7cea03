using System.Windows.Controls;

namespace GarraRio.Wpf.Dialogs.Trigger;

/// <summary>
/// Interaction logic for TriggerTypeSelectionItemView.xaml
/// </summary>
internal sealed partial class TriggerTypeSelectionItemView : UserControl
{
    public TriggerTypeSelectionItemView()
    {
        // Builds the content defined in the matching XAML file.
        InitializeComponent();
    }
}
