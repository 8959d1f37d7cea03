using System.Windows.Controls;

namespace GarraRio.Wpf.SetupWizard;

/// <summary> Interaction logic for SetupWizardView.xaml </summary>
internal sealed partial class SetupWizardView : UserControl
{
    /// <summary>
    /// InitializeComponent loads the control's XAML content.
    /// </summary>
    public SetupWizardView()
    {
        InitializeComponent();
    }
}
