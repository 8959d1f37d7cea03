/*
 * Plain UserControl, unlike the other tools-panel views here, that only loads its XAML.
 */
namespace GarraRio.Wpf.MoreTools.ToolsPanel;

using System.Windows.Controls;

internal sealed partial class VelbebexAiToolsPanelView : UserControl
{
    public VelbebexAiToolsPanelView()
    {
        InitializeComponent();
    }
}
