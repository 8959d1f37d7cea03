/*
 * Tools panel item whose constructor only builds the element tree from its XAML, with no setup in
 * code.
 */
using GarraRio.Wpf.Controls.ToolsPanel;

namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
    /// <summary>
    /// Interaction logic for ViewportsToolsPanelView.xaml
    /// </summary>
    internal partial class ViewportsToolsPanelView : ToolsPanelPresenterItem
    {
        public ViewportsToolsPanelView()
        {
            InitializeComponent();
        }
    }
}
