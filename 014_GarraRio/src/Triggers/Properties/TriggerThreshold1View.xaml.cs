/*
 * Loads the XAML layout and sends left clicks to ThresholdCalculator's popup.
 */
using System.Windows.Controls;
using System.Windows.Input;
using GarraRio.Wpf.Controls;

namespace GarraRio.Wpf.Triggers.Properties;

internal sealed partial class TriggerThreshold1View : UserControl
{
    public TriggerThreshold1View() =>
        InitializeComponent();

    /// <summary>
    /// When OpenPopup returns true, the preview click is marked handled, so ordinary handlers
    /// further down never see it.
    /// </summary>
    void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) =>
        e.Handled = ThresholdCalculator.OpenPopup();
}
