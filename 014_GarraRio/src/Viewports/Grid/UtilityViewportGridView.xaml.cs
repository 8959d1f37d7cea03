using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Viewports.Grid
{
    /// <summary>
    /// Interaction logic for UtilityViewportGridView.xaml.
    /// </summary>
    internal sealed partial class UtilityViewportGridView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the UtilityViewportGridView class.
        /// </summary>
        public UtilityViewportGridView()
        {
            // Loads the XAML-defined children, which are not available before this call returns.
            InitializeComponent();
        }
    }
}
