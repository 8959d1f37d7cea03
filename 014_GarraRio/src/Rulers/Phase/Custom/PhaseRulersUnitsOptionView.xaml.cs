/*
 * Code-behind for a WPF user control defined entirely by its XAML.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Rulers.Phase.Custom;

internal sealed partial class PhaseRulersUnitsOptionView : UserControl
{
    public PhaseRulersUnitsOptionView()
    {
        InitializeComponent();
    }
}
