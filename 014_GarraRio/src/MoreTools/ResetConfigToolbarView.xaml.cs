using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input.StylusPlugIns;

namespace GarraRio.Wpf.MoreTools
{
    /// <summary>
    /// Interaction logic for ResetConfigToolbarView.xaml
    /// </summary>
    sealed partial class ResetConfigToolbarView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ResetConfigToolbarView"/> class.
        /// </summary>
        public ResetConfigToolbarView()
        {
            // Must run before the label assignment: the named ResetConfigToolbar element only
            // exists once the XAML is loaded here.
            InitializeComponent();
            // set the label to a controlled resource id
            ResetConfigToolbar.LabelResourceId = "MEA_MORE_TOOLS_RESET";
        }
    }
}
