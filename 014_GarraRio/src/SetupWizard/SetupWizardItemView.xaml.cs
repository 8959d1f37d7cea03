using System.Windows.Controls;


namespace GarraRio.Wpf.SetupWizard;

/// <summary> Interaction logic for SetupWizardItemView.xaml </summary>
internal sealed partial class SetupWizardItemView : UserControl
{
    /// <summary>
    /// InitializeComponent loads the control's XAML content.
    /// </summary>
    public SetupWizardItemView()
    {
        InitializeComponent();
    }
}
