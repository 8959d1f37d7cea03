/*
 * Tools panel item whose constructor loads its XAML layout, then sets the WaveformLibrary
 * element's label resource id.
 */
using GarraRio.Wpf.Controls.ToolsPanel;
using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
    /// <summary>
    /// Interaction logic for WaveformLibraryToolsPanelView.xaml
    /// </summary>
    internal partial class WaveformLibraryToolsPanelView : ToolsPanelPresenterItem
    {
        public WaveformLibraryToolsPanelView()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates WaveformLibrary.
            WaveformLibrary.LabelResourceId = MenuIds.WaveformLibraryLabel;
        }
    }
}
