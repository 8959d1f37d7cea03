/*
 * Tools-panel item that loads its XAML, then sets the SaveDialog element's label to the SaveDialog
 * resource.
 */
using GarraRio.Wpf.Controls.ToolsPanel;

namespace GarraRio.Wpf.MoreTools.ToolsPanel;

internal sealed partial class SaveFileToolsPanelView : ToolsPanelPresenterItem
{
    public SaveFileToolsPanelView()
    {
        InitializeComponent();
        SaveDialog.LabelResourceId = ResourceIdentifiers.SaveDialog;
    }
}
