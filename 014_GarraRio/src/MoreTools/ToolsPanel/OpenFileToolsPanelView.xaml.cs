/*
 * Tools-panel item whose code-behind only loads its XAML markup and adds nothing more.
 */
using GarraRio.Wpf.Controls.ToolsPanel;

namespace GarraRio.Wpf.MoreTools.ToolsPanel;

internal sealed partial class OpenFileToolsPanelView : ToolsPanelPresenterItem
{
    public OpenFileToolsPanelView()
    {
        InitializeComponent();
    }
}
