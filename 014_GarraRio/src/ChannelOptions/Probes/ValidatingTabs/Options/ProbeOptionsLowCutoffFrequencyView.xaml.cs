/*
 * User control whose code-behind opens a filter calculator popup when its calculator container is
 * left-clicked.
 */
namespace GarraRio.Wpf.ChannelOptions.Probes.ValidatingTabs.Options
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    internal sealed partial class ProbeOptionsLowCutoffFrequencyView : UserControl
    {
        public ProbeOptionsLowCutoffFrequencyView()
        {
            InitializeComponent();
        }

        // Required for mouse click not to propagate to parent
        private void CalculatorContainer_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Handled takes the result of OpenPopup, so a false return lets the click keep
            // bubbling upward.
            e.Handled = FilterCalculator.OpenPopup();
        }
    }
}
