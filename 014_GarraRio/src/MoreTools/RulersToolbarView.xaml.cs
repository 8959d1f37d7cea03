using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input.StylusPlugIns;

namespace GarraRio.Wpf.MoreTools
{
    /// <summary>
    /// Interaction logic for RulersToolbarView.xaml
    /// </summary>
    sealed partial class RulersToolbarView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RulersToolbarView"/> class.
        /// </summary>
        public RulersToolbarView()
        {
            // Loads the XAML and creates Rulers; setting LabelResourceId before this would
            // dereference a null field.
            InitializeComponent();
            // set the label to a controlled resource id
            Rulers.LabelResourceId = "MEA_MORE_TOOLS_RULERS_LABEL";
        }
    }
}
