/*
 * Code-behind that loads the view's markup and opens the Threshold2Calculator popup from a
 * mouse-button handler.
 */
#pragma warning disable CS1591

namespace GarraRio.Wpf.Triggers.Properties.LogicTrigger
{
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;

    internal sealed partial class LogicTriggerThreshold2View : UserControl, IComponentConnector
	{
		public LogicTriggerThreshold2View()
		{
			InitializeComponent();
		}

		private void OpenCalculator(object sender, MouseButtonEventArgs e)
		{
			// The click counts as handled only when OpenPopup returns true.
			e.Handled = Threshold2Calculator.OpenPopup();
		}
	}
}
