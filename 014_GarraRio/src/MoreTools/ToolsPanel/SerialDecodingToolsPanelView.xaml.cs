/*
 * Tools panel item whose constructor only loads its XAML layout; it adds no logic of its own in
 * code.
 */
using GarraRio.Wpf.Controls.ToolsPanel;

namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
    /// <summary>
    /// Interaction logic for SerialDecodingToolsPanelView.xaml
    /// </summary>
    internal partial class SerialDecodingToolsPanelView : ToolsPanelPresenterItem
    {
        public SerialDecodingToolsPanelView()
        {
            InitializeComponent();
        }
    }
}
