using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input.StylusPlugIns;

namespace GarraRio.Wpf.MoreTools
{
    /// <summary>
    /// Interaction logic for SendFeedbackToolbarView.xaml
    /// </summary>
    sealed partial class SendFeedbackToolbarView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SendFeedbackToolbarView"/> class.
        /// </summary>
        public SendFeedbackToolbarView()
        {
            // Builds the visual tree from XAML, including SendFeedback; moving the label line
            // above this would hit a null reference.
            InitializeComponent();
            // set the label to a controlled resource id
            SendFeedback.LabelResourceId = "MEA_MORE_TOOLS_SEND_FEEDBACK";
        }
    }
}
