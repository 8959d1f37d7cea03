/*
 * Code-behind for a WPF user control that routes left mouse-button presses to the popup of its
 * Calculator element.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace GarraRio.Wpf.Rulers.Phase;

internal sealed partial class PhaseRulersPartitionsOptionView : UserControl
{
    public PhaseRulersPartitionsOptionView()
    {
        InitializeComponent();
    }

    private void OnPreviewMouseLeftButtonDown(
        object sender,
        MouseButtonEventArgs e)
    {
        // Marks the press as handled only when OpenPopup returns true, so other handlers don't act
        // on it as well.
        e.Handled = Calculator.OpenPopup();
    }
}
