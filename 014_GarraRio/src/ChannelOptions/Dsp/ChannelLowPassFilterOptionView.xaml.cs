/*
 * Code-behind for the low-pass filter option view, which opens the filter calculator popup when
 * the calculator text box is pressed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GarraRio.Wpf.ChannelOptions.Dsp;

/// <summary>
///     Interaction logic for ChannelLowPassFilterOptionView.xaml
/// </summary>
internal sealed partial class ChannelLowPassFilterOptionView : UserControl
{
    public ChannelLowPassFilterOptionView() => InitializeComponent();


    /// <summary>
    /// Handled takes OpenPopup's result, so when it returns true the press stops routing to the
    /// text box.
    /// </summary>
    private void OnCalculatorTextBoxPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        => e.Handled = FilterCalculator.OpenPopup();
}
