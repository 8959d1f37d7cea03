/*
 * Exposes IsValidationRequired as a bool dependency property backed by ValidationProperty, which
 * defaults to false and is set to false again at construction.
 */
using System.Windows;
using System.Windows.Controls;
namespace GarraRio.Wpf.VehicleDetails
{
	/// <summary>
	/// Engine and transmission details tab content
	/// </summary>
	internal sealed partial class PowerTrainDetailsView : UserControl
    {
        public bool IsValidationRequired
        {
            get => (bool)GetValue(ValidationProperty);
            set => SetValue(ValidationProperty, value);
        }
        public PowerTrainDetailsView()
		{
			InitializeComponent();
			// A local value outranks style and inherited values, so the view starts unvalidated
			// whatever those supply.
			SetValue(ValidationProperty, false);
		}
		
		public static readonly DependencyProperty ValidationProperty =
			DependencyProperty.Register(nameof(IsValidationRequired), typeof(bool),
				typeof(PowerTrainDetailsView), new PropertyMetadata(false));
	}
}
