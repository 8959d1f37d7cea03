/*
 * Builds the more-tools panel and gives its button the more-tools label resource key.
 */
using System.Windows.Markup;

namespace GarraRio.Wpf.MoreTools.ToolsPanel;

internal sealed partial class MoreToolsToolsPanelView : IComponentConnector
{

    public MoreToolsToolsPanelView()
    {
        InitializeComponent();

        MoreToolsButton.LabelResourceId = "MoreTools.MoreTools.Label";
    }
}
