/*
 * Loads the XAML layout and sends left clicks to PulseTime1Caclulator's popup.
 */
using System.Windows.Controls;
using System.Windows.Input;
using GarraRio.Wpf.Controls;

namespace GarraRio.Wpf.Triggers.Properties;

internal sealed partial class TriggerPulseTime1View : UserControl
{
    public TriggerPulseTime1View() =>
        InitializeComponent();

    /// <summary>
    /// A true result from OpenPopup marks the preview click handled, so ordinary handlers further
    /// down never see it.
    /// </summary>
    void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) =>
        e.Handled = PulseTime1Caclulator.OpenPopup();
}
