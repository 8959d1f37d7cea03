using System.Windows.Controls;


namespace GarraRio.Wpf.Settings;

/// <summary> Interaction logic for PanelBehaviourView.xaml </summary>
internal sealed partial class PanelBehaviourView : UserControl
{
    /// <summary>
    /// InitializeComponent loads the control's XAML content.
    /// </summary>
    public PanelBehaviourView()
    {
        InitializeComponent();
    }
}
