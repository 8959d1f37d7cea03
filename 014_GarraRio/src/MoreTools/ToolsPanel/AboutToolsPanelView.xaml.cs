/*
 * Builds a tools panel item from its XAML and labels its About element from the string table.
 */
using System.Windows.Controls;
using GarraRio.Wpf.Controls.ToolsPanel;
using Converters;

namespace GarraRio.Wpf.MoreTools.ToolsPanel;

internal sealed partial class AboutToolsPanelView : ToolsPanelPresenterItem
{
	public AboutToolsPanelView()
	{
		InitializeComponent();
		// Runs after InitializeComponent, which creates the About element.
		About.LabelResourceId = StringTable.GetString(13994);
	}
}
