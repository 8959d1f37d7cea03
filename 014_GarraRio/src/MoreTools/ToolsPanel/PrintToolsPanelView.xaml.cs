/*
 * Tools-panel item that loads its XAML, then labels the Print element with the print resource.
 */
using GarraRio.Wpf.Controls.ToolsPanel;

namespace GarraRio.Wpf.MoreTools.ToolsPanel;

internal sealed partial class PrintToolsPanelView : ToolsPanelPresenterItem
{
    public PrintToolsPanelView()
    {
        InitializeComponent();
        // Needs Print, which InitializeComponent creates from the markup.
        Print.LabelResourceId = ResourceIdentifiers.Print;
    }
}
