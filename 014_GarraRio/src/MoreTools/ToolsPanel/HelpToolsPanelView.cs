/*
 * Builds the help panel and gives its button the help label resource key.
 */
using System.Windows.Markup;

namespace GarraRio.Wpf.MoreTools.ToolsPanel;

internal sealed partial class HelpToolsPanelView : IComponentConnector
{
    public HelpToolsPanelView()
    {
        InitializeComponent();

        Help.LabelResourceId = "Toolbars.Help.Label";
    }
}
