namespace GarraRio.Wpf.Rulers.Phase;

using System.Windows.Controls;

/// <summary>
/// Interaction logic for PhaseRulersCustomOptionsView.xaml.
/// </summary>
internal sealed partial class PhaseRulersCustomOptionsView : UserControl
{
    public PhaseRulersCustomOptionsView()
    {
        // Loads the XAML markup; named parts are unset until this call returns.
        this.InitializeComponent();
    }
}
