/*
 * Code-behind for a WPF user control that routes left mouse-button presses to the popup of its
 * LowerCalculator element.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace GarraRio.Wpf.Rulers.Phase.Custom;

internal sealed partial class PhaseRulersLowerOptionView : UserControl
{
    public PhaseRulersLowerOptionView()
    {
        InitializeComponent();
    }

    private void OnPreviewMouseLeftButtonDown(
        object sender,
        MouseButtonEventArgs e)
    {
        // Marks the press as handled only when OpenPopup returns true, so other handlers don't act
        // on it as well.
        e.Handled = LowerCalculator.OpenPopup();
    }
}
