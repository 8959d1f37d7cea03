/*
 * Code-behind for a user control that does nothing beyond loading its XAML.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.SerialDecoding.Table.Controls.Filter
{
	/// <summary>
	/// Interaction logic for SerialDecodingFilterCollectionView.xaml
	/// </summary>
	sealed internal partial class SerialDecodingFilterCollectionView : UserControl
	{
		public SerialDecodingFilterCollectionView()
		{
			InitializeComponent();
		}

	}
}
