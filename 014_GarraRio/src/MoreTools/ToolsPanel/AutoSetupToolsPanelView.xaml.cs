/*
 * Tools panel item whose AutoSetup label text is fetched from the string table.
 */
using System.Windows.Controls;
using GarraRio.Wpf.Controls.ToolsPanel;
using Converters;

namespace GarraRio.Wpf.MoreTools.ToolsPanel;

internal sealed partial class AutoSetupToolsPanelView : ToolsPanelPresenterItem
{
	public AutoSetupToolsPanelView()
	{
		InitializeComponent();
		// Runs after InitializeComponent, which creates the AutoSetup element.
		AutoSetup.LabelResourceId = StringTable.GetString(12852);
	}
}
