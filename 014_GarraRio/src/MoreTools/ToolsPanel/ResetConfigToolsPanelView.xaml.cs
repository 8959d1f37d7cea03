/*
 * Tools-panel item whose code-behind does nothing but load its XAML markup through
 * InitializeComponent.
 */
using GarraRio.Wpf.Controls.ToolsPanel;

namespace GarraRio.Wpf.MoreTools.ToolsPanel;

internal sealed partial class ResetConfigToolsPanelView : ToolsPanelPresenterItem
{
    public ResetConfigToolsPanelView()
    {
        InitializeComponent();
    }
}
