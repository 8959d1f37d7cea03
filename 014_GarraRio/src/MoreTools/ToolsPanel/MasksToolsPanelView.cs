/*
 * Builds the masks panel and sets its button's label resource key.
 */
namespace GarraRio.Wpf.MoreTools.ToolsPanel;

internal partial class MasksToolsPanelView
{
    public MasksToolsPanelView()
    {
        InitializeComponent();
        Masks.LabelResourceId = "Toolbars.Masks.Label";
    }
}
