/*
 * Code-behind for the phase rulers WPF control, defined entirely by its XAML.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Rulers.Phase;

internal sealed partial class PhaseRulersView : UserControl
{
    public PhaseRulersView()
    {
        InitializeComponent();
    }
}
