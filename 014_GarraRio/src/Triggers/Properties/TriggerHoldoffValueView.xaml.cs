/*
 * Code-behind that loads its XAML layout and opens the HoldoffCalculator popup on a left mouse
 * press.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows.Input;

namespace GarraRio.Wpf.Triggers.Properties;

internal sealed partial class TriggerHoldoffValueView : UserControl
{
    public TriggerHoldoffValueView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// When OpenPopup returns true, the preview press is marked handled, so the paired bubbling
    /// event skips ordinary handlers.
    /// </summary>
    private void HoldoffCalculator_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        e.Handled = HoldoffCalculator.OpenPopup();
    }
}
