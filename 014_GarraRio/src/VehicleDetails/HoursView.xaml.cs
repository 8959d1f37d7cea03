/*
 * Code-behind for the hours view, which only loads its markup.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.VehicleDetails
{
	internal sealed partial class HoursView : UserControl
	{
		public HoursView()
        {
            InitializeComponent();
        }
    }
}
