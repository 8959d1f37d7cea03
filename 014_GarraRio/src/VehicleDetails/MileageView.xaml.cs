/*
 * Code-behind for the mileage view, which only loads its markup.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.VehicleDetails
{
	internal sealed partial class MileageView : UserControl
    {
        public MileageView()
        {
            InitializeComponent();
        }

    }
}
