using GarraRio.Wpf.Controls.ToolsPanel;
using GarraRio.Wpf.Extensions;

namespace GarraRio.Wpf.MoreTools.ToolsPanel;

internal sealed partial class ReferenceWaveformsToolsPanelView : ToolsPanelPresenterItem
{
    public ReferenceWaveformsToolsPanelView()
    {
        InitializeComponent();
        ReferenceWaveform.LabelResourceId = ResourceIdentifiers.ReferenceWaveformTitle;
    }
}
