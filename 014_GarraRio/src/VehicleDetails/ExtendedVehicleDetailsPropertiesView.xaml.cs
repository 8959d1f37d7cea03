/*
 * Code-behind for a user control with one bool dependency property, IsValidationRequired, which is
 * false by default.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.VehicleDetails
{
    /// <summary>
    /// Interaction logic for ExtendedVehicleDetailsPropertiesView.xaml
    /// </summary>
    internal sealed partial class ExtendedVehicleDetailsPropertiesView : UserControl
    {
        public static readonly DependencyProperty ValidationProperty = DependencyProperty.Register("IsValidationRequired", typeof(bool), typeof(ExtendedVehicleDetailsPropertiesView), new PropertyMetadata(false));

        public bool IsValidationRequired
        {
            get { return (bool)GetValue(ValidationProperty); }
            set { SetValue(ValidationProperty, value); }
        }

        public ExtendedVehicleDetailsPropertiesView()
        {
            InitializeComponent();
            // This replaces any local value the control's own XAML set while InitializeComponent
            // ran.
            SetValue(ValidationProperty, false);
        }
    }
}
