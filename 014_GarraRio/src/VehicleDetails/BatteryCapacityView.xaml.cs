/*
 * Code-behind for a user control whose only logic is loading its XAML content in the constructor.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.VehicleDetails
{
    /// <summary>
    /// Interaction logic for BatteryCapacityView.xaml
    /// </summary>
    internal sealed partial class BatteryCapacityView : UserControl
    {
        public BatteryCapacityView()
        {
            InitializeComponent();
        }
    }
}
