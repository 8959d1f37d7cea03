/*
 * Tools-panel item that loads its XAML markup, then sets the ReferenceWaveform element's label to
 * the reference-waveform title resource.
 */
using GarraRio.Wpf.Controls.ToolsPanel;

namespace GarraRio.Wpf.MoreTools.ToolsPanel;

internal sealed partial class ReferenceWaveformsToolsPanelView : ToolsPanelPresenterItem
{
    public ReferenceWaveformsToolsPanelView()
    {
        InitializeComponent();
        ReferenceWaveform.LabelResourceId = ResourceIdentifiers.ReferenceWaveformTitle;
    }
}
