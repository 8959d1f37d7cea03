using GarraRio.Wpf.Controls.ToolsPanel;
using GarraRio.Wpf.Extensions;

namespace GarraRio.Wpf.MoreTools.ToolsPanel;

internal sealed partial class SaveFileToolsPanelView : ToolsPanelPresenterItem
{
    public SaveFileToolsPanelView()
    {
        InitializeComponent();
        SaveDialog.LabelResourceId = ResourceIdentifiers.SaveDialog;
    }
}
