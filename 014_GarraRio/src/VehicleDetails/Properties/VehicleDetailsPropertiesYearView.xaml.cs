namespace GarraRio.Wpf.VehicleDetails.Properties {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using GarraRio.Wpf.Controls;
    
    
    /// <summary>
    /// VehicleDetailsPropertiesYearView
    /// </summary>
    internal sealed partial class VehicleDetailsPropertiesYearView : System.Windows.Controls.UserControl {

        /// <summary>
        /// Initializes a new instance of the <see cref="VehicleDetailsPropertiesYearView"/> class.
        /// </summary>
        public VehicleDetailsPropertiesYearView() {
            // Builds this view from its XAML markup. Named elements and bindings declared there do
            // not exist before this line.
            this.InitializeComponent();
        }
    }
}
