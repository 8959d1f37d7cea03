/*
 * Tools panel item whose constructor loads its XAML layout, then sets the WaveformManager
 * element's label resource id.
 */
using GarraRio.Wpf.Controls.ToolsPanel;
using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
    /// <summary>
    /// Interaction logic for WaveformManagerToolsPanelView.xaml
    /// </summary>
    internal partial class WaveformManagerToolsPanelView : ToolsPanelPresenterItem
    {
        public WaveformManagerToolsPanelView()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates WaveformManager.
            WaveformManager.LabelResourceId = MenuIds.WaveformManagerLabel;
        }
    }
}
