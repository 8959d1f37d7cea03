/*
 * User control that sets the WaveformManager label from the string table after InitializeComponent
 * has created that element.
 */
using System.Windows.Controls;
using Converters;

namespace GarraRio.Wpf.MoreTools;

internal sealed partial class WaveformManagerToolbarView : UserControl
{
	public WaveformManagerToolbarView()
	{
		InitializeComponent();
		WaveformManager.LabelResourceId = StringTable.GetString(13671);
	}
}
