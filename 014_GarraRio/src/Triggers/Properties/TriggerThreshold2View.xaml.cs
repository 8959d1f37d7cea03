/*
 * Loads the XAML layout and sends left clicks to Threshold2Calculator's popup.
 */
using System.Windows.Controls;
using System.Windows.Input;
using GarraRio.Wpf.Controls;

namespace GarraRio.Wpf.Triggers.Properties;

internal sealed partial class TriggerThreshold2View : UserControl
{
    public TriggerThreshold2View() =>
        InitializeComponent();

    /// <summary>
    /// A false result from OpenPopup leaves the click unhandled, so it continues to the elements
    /// inside.
    /// </summary>
    void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) =>
        e.Handled = Threshold2Calculator.OpenPopup();
}
