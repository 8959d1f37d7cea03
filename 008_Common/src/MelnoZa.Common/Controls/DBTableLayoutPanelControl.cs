/*
 * Table layout panel that paints all of itself in one double-buffered pass, reducing flicker.
 */
using System.Windows.Forms;

namespace MelnoZa.Common.Controls
{
	public class DBTableLayoutPanelControl : TableLayoutPanel
	{
		public DBTableLayoutPanelControl()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			DoubleBuffered = true;
		}
	}
}
