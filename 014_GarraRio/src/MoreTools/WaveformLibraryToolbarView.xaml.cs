/*
 * User control whose WaveformLibrary element gets its label from the string table once the XAML is
 * loaded.
 */
using System.Windows.Controls;
using Converters;

namespace GarraRio.Wpf.MoreTools;

internal sealed partial class WaveformLibraryToolbarView : UserControl
{
	public WaveformLibraryToolbarView()
	{
		InitializeComponent();
		WaveformLibrary.LabelResourceId = StringTable.GetString(13529);
	}
}
