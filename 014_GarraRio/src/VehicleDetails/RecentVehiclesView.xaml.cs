/*
 * Code-behind for the recent vehicles view, which only loads its markup.
 */
using System.Windows.Controls;


namespace GarraRio.Wpf.VehicleDetails
{
	internal sealed partial class RecentVehiclesView : UserControl
    {
        public RecentVehiclesView()
        {
            InitializeComponent();
        }
    }
}
