using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input.StylusPlugIns;

namespace GarraRio.Wpf.MoreTools
{
    /// <summary>
    /// Interaction logic for SetupWizardToolbarView.xaml
    /// </summary>
    sealed partial class SetupWizardToolbarView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SetupWizardToolbarView"/> class.
        /// </summary>
        public SetupWizardToolbarView()
        {
            // Only loads the XAML; unlike the sibling toolbar views, no label resource id is
            // assigned in code here.
            InitializeComponent();
        }
    }
}
