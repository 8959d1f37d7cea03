/*
 * Tools panel item whose constructor loads its XAML layout, then gives the Settings element its
 * label resource id.
 */
using GarraRio.Wpf.Controls.ToolsPanel;
using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
    /// <summary>
    /// Interaction Logic for SettingsToolsPanelView.xaml
    /// </summary>
    internal partial class SettingsToolsPanelView : ToolsPanelPresenterItem
    {
        public SettingsToolsPanelView()
        {
            InitializeComponent();
            // Settings exists only once InitializeComponent has run.
            Settings.LabelResourceId = MenuIds.SettingsLabel;
        }
    }
}
