/*
 * Code-behind for a tools-panel item derived from ToolsPanelPresenterItem, whose constructor only
 * loads its XAML layout and adds no state or behavior.
 */
using System.Diagnostics.CodeAnalysis;

using GarraRio.Wpf.Controls.ToolsPanel;

namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
    /// <summary>
    /// Interaction logic for ConnectDeviceToolsPanelView.xaml
    /// </summary>
    [SuppressMessage("Design", "CA1001:Types that own disposable fields should be disposable", Justification = "IDE generated code.")]
    internal sealed partial class ConnectDeviceToolsPanelView : ToolsPanelPresenterItem
    {
        public ConnectDeviceToolsPanelView()
        {
            // Builds the elements declared in the matching XAML, and nothing is set afterwards, so
            // the markup and base class alone define this view.
            this.InitializeComponent();
        }
    }
}
