/*
 * Builds the math channels panel and gives its button the math channels label key.
 */
using System.Windows.Markup;

namespace GarraRio.Wpf.MoreTools.ToolsPanel;

internal sealed partial class MathChannelsToolsPanelView : IComponentConnector
{
    public MathChannelsToolsPanelView()
    {
        InitializeComponent();

        MathChannels.LabelResourceId = "Toolbars.MathChannels.Label";
    }
}
