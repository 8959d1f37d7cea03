using System.Collections.Generic;
using System.Drawing;

namespace SimpleControls
{
	/// <summary>
	/// A container of simple controls: the root control, a simple container or a control that hosts them.
	/// </summary>
	public interface ISimpleContainer
	{
		ICollection<SimpleControl> Controls { get; }
		Point PointToRoot(Point p);
		void InvalidateLayout();
		void InvalidateLayout(SimpleControl control);
		void Invalidate();
		void Invalidate(Rectangle rectangle);
		Graphics CreateGraphics();
	}
}
