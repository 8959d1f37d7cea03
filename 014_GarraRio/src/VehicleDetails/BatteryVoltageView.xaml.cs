/*
 * Code-behind for a user control whose only logic is loading its XAML content in the constructor.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.VehicleDetails
{
    /// <summary>
    /// Interaction logic for BatteryVoltageView.xaml
    /// </summary>
    internal sealed partial class BatteryVoltageView : UserControl
    {
        public BatteryVoltageView()
        {
            InitializeComponent();
        }
    }
}
