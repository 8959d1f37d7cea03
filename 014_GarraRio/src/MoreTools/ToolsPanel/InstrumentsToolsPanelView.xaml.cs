/*
 * Builds the instruments panel and labels its button with the device label resource key.
 */
using System.Windows.Markup;

namespace GarraRio.Wpf.MoreTools.ToolsPanel;

internal sealed partial class InstrumentsToolsPanelView : IComponentConnector
{
    public InstrumentsToolsPanelView()
    {
        InitializeComponent();

        Instruments.LabelResourceId = "Toolbars.Device.Label";
    }
}
