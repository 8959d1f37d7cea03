/*
 * Code-behind for a WPF user control defined entirely by its XAML.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Rulers.Phase;

internal sealed partial class PhaseRulersWrapOptionView : UserControl
{
    public PhaseRulersWrapOptionView()
    {
        InitializeComponent();
    }
}
