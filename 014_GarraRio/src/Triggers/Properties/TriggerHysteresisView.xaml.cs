/*
 * Code-behind that loads its XAML layout and opens the HysteresisCalculator popup on a left mouse
 * press.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows.Input;

namespace GarraRio.Wpf.Triggers.Properties;

internal sealed partial class TriggerHysteresisView : UserControl
{
    public TriggerHysteresisView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// When OpenPopup returns true, the press is marked handled and stops routing; when it returns
    /// false, other handlers still see it.
    /// </summary>
    private void HysteresisCalculator_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        e.Handled = HysteresisCalculator.OpenPopup();
    }
}
