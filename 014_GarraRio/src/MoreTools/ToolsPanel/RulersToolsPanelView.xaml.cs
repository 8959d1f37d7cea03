/*
 * Tools-panel item that loads its XAML, then labels the Rulers element with the OverlayGuides
 * resource.
 */
using GarraRio.Wpf.Controls.ToolsPanel;

namespace GarraRio.Wpf.MoreTools.ToolsPanel;

internal sealed partial class RulersToolsPanelView : ToolsPanelPresenterItem
{
    public RulersToolsPanelView()
    {
        InitializeComponent();
        Rulers.LabelResourceId = ResourceIdentifiers.OverlayGuides;
    }
}
