using GarraRio.Wpf.Controls.ToolsPanel;
using GarraRio.Wpf.Extensions;

namespace GarraRio.Wpf.MoreTools.ToolsPanel;

internal sealed partial class PrintToolsPanelView : ToolsPanelPresenterItem
{
    public PrintToolsPanelView()
    {
        InitializeComponent();
        Print.LabelResourceId = ResourceIdentifiers.Print;
    }
}
