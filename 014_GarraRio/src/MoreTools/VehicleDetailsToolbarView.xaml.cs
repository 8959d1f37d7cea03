using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input.StylusPlugIns;

namespace GarraRio.Wpf.MoreTools
{
    /// <summary>
    /// Interaction logic for VehicleDetailsToolbarView.xaml
    /// </summary>
    sealed partial class VehicleDetailsToolbarView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VehicleDetailsToolbarView"/> class.
        /// </summary>
        public VehicleDetailsToolbarView()
        {
            // Builds the control from its XAML alone; no element is touched afterwards, so no
            // label id is set here.
            InitializeComponent();
        }
    }
}
