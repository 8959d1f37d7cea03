using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input.StylusPlugIns;

namespace GarraRio.Wpf.MoreTools
{
    /// <summary>
    /// Interaction logic for SaveDialogToolbarView.xaml
    /// </summary>
    sealed partial class SaveDialogToolbarView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SaveDialogToolbarView"/> class.
        /// </summary>
        public SaveDialogToolbarView()
        {
            // SaveDialog is created by this call, so the label assignment below has to stay after
            // it, not before.
            InitializeComponent();
            // set the label to a controlled resource id
            SaveDialog.LabelResourceId = "MEA_MORE_TOOLS_SAVE_DIALOG";
        }
    }
}
