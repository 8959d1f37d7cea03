namespace GarraRio.Wpf.Rulers.Phase;

using System.Windows.Controls;

/// <summary>
/// Interaction logic for PhaseRulersEnabledOptionView.xaml.
/// </summary>
internal sealed partial class PhaseRulersEnabledOptionView : UserControl
{
    public PhaseRulersEnabledOptionView()
    {
        // Builds the XAML-defined content; keep this first in the constructor body.
        this.InitializeComponent();
    }
}
