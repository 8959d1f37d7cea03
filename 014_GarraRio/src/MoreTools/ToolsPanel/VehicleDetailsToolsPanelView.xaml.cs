/*
 * Tools panel item whose constructor just loads the layout defined in its XAML; no properties are
 * set in code.
 */
using GarraRio.Wpf.Controls.ToolsPanel;
using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
    /// <summary>
    /// Interaction logic for VehicleDetailsToolsPanelView.xaml
    /// </summary>
    internal partial class VehicleDetailsToolsPanelView : ToolsPanelPresenterItem
    {
        public VehicleDetailsToolsPanelView()
        {
            InitializeComponent();
        }
    }
}
