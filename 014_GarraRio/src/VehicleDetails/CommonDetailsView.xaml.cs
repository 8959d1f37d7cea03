/*
 * Code-behind for a user control with one bool dependency property, IsValidationRequired, which
 * the constructor sets to false after loading the XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.VehicleDetails
{
    /// <summary>
    /// Interaction logic for CommonDetailsView.xaml
    /// </summary>
    internal sealed partial class CommonDetailsView : UserControl
    {
        /// <summary>
        /// The registered name matches the CLR wrapper below, so XAML bindings and setters on
        /// IsValidationRequired reach this property.
        /// </summary>
        public static readonly DependencyProperty ValidationProperty = DependencyProperty.Register("IsValidationRequired", typeof(bool), typeof(CommonDetailsView), new PropertyMetadata(false));

        public bool IsValidationRequired
        {
            get { return (bool)GetValue(ValidationProperty); }
            set { SetValue(ValidationProperty, value); }
        }

        public CommonDetailsView()
        {
            InitializeComponent();
            // Any value set where the control is used is applied after this constructor runs, so
            // it still wins.
            SetValue(ValidationProperty, false);
        }
    }
}
