/*
 * Tools panel item whose constructor loads its XAML layout, then sets the SendFeedback element's
 * label resource id.
 */
using GarraRio.Wpf.Controls.ToolsPanel;
using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
    /// <summary>
    /// Interaction logic for SendFeedbackToolsPanelView.xaml
    /// </summary>
    internal partial class SendFeedbackToolsPanelView : ToolsPanelPresenterItem
    {
        public SendFeedbackToolsPanelView()
        {
            InitializeComponent();
            // Runs after InitializeComponent, which creates SendFeedback.
            SendFeedback.LabelResourceId = MenuIds.SendFeedbackLabel;
        }
    }
}
