/*
 * Code-behind for a user control that routes container mouse presses to the offset calculator
 * popup.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace GarraRio.Wpf.ChannelOptions
{
    /// <summary>
    /// Interaction logic for ChannelAnalogOffsetOptionView.xaml
    /// </summary>
    internal sealed partial class ChannelAnalogOffsetOptionView : UserControl
    {
        public ChannelAnalogOffsetOptionView() => InitializeComponent();

        /// <summary>
        /// The press is marked handled only when OpenPopup returns true; otherwise the tunnelling
        /// event continues.
        /// </summary>
        private void CalculatorContainerOnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) => e.Handled = OffsetCalculator.OpenPopup();
    }
}
