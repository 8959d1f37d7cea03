/*
 * Tools panel item whose constructor only loads its XAML layout and sets nothing else in code.
 */
using GarraRio.Wpf.Controls.ToolsPanel;
using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
    /// <summary>
    /// Interaction logic for SetupWizardToolsPanelView.xaml
    /// </summary>
    internal partial class SetupWizardToolsPanelView : ToolsPanelPresenterItem
    {
        public SetupWizardToolsPanelView()
        {
            InitializeComponent();
        }
    }
}
