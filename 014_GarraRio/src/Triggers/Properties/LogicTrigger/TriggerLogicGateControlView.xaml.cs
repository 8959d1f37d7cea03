/*
 * Code-behind that only loads the view's markup through InitializeComponent and adds no logic.
 */
#pragma warning disable CS1591

namespace GarraRio.Wpf.Triggers.Properties.LogicTrigger
{
    using System.Windows.Controls;
    using System.Windows.Markup;

    internal sealed partial class TriggerLogicGateControlView : UserControl, IComponentConnector
	{
		public TriggerLogicGateControlView()
		{
			InitializeComponent();
		}
	}
}
