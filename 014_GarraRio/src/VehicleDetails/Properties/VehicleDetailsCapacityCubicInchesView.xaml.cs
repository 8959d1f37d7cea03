namespace GarraRio.Wpf.VehicleDetails.Properties {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using GarraRio.Wpf.Controls;
    
    
    /// <summary>
    /// VehicleDetailsCapacityCubicInchesView
    /// </summary>
    internal sealed partial class VehicleDetailsCapacityCubicInchesView : System.Windows.Controls.UserControl {

        /// <summary>
        /// Initializes a new instance of the <see cref="VehicleDetailsCapacityCubicInchesView"/> class.
        /// </summary>
        public VehicleDetailsCapacityCubicInchesView() {
            // InitializeComponent is generated from the paired XAML. Any code added here must come
            // after it, because named elements are null before.
            this.InitializeComponent();
        }
    }
}
