namespace GarraRio.Wpf.VehicleDetails.Properties {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using GarraRio.Wpf.Controls;
    
    
    /// <summary>
    /// VehicleDetailsCapacityLitresView
    /// </summary>
    internal sealed partial class VehicleDetailsCapacityLitresView : System.Windows.Controls.UserControl {

        /// <summary>
        /// Initializes a new instance of the <see cref="VehicleDetailsCapacityLitresView"/> class.
        /// </summary>
        public VehicleDetailsCapacityLitresView() {
            // Builds the visual tree from the paired XAML. Code that touches named elements must
            // be placed after this call.
            this.InitializeComponent();
        }
    }
}
