/*
 * Tools panel item defined wholly in XAML; its constructor only loads that markup.
 */
using System.Windows.Controls;
using GarraRio.Wpf.Controls.ToolsPanel;

namespace GarraRio.Wpf.MoreTools.ToolsPanel;

internal sealed partial class ActionsToolsPanelView : ToolsPanelPresenterItem
{
	public ActionsToolsPanelView()
	{
		InitializeComponent();
	}
}
