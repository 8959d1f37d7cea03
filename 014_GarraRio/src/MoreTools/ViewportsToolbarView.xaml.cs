/*
 * User control that loads its XAML, then sets the Viewports label from the string table by numeric
 * id.
 */
using System.Windows.Controls;
using Converters;

namespace GarraRio.Wpf.MoreTools;

internal sealed partial class ViewportsToolbarView : UserControl
{
	public ViewportsToolbarView()
	{
		InitializeComponent();
		Viewports.LabelResourceId = StringTable.GetString(15333);
	}
}
