/*
 * Themed scroll bar fixed to horizontal orientation when it is constructed.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Controls.ScrollBars;

internal sealed class HorizontalThemedScrollBar : ThemedScrollBarBase
{
	public HorizontalThemedScrollBar()
	{
		base.Orientation = Orientation.Horizontal;
	}
}
