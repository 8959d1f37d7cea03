/*
 * Holds child SimpleControls and paints them inside its own area. The layout flag is set on
 * construction, on InvalidateLayout and on a padding change, and Layout clears it. OnPaint lays
 * out first if the flag is set, then paints each non-null child that meets the clip. For that, the
 * origin is moved to the container's Location.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace SimpleControls
{
	public class SimpleContainer : SimpleControl, ISimpleContainer
	{
		protected bool needLayout;

		protected List<SimpleControl> controls;

		public ICollection<SimpleControl> Controls
		{
			get
			{
				return controls;
			}
		}

		protected SimpleContainer()
			: base()
		{
			needLayout = true;
			controls = new List<SimpleControl>();
		}

		public SimpleContainer(ISimpleContainer parent)
			: base(parent)
		{
			needLayout = true;
			controls = new List<SimpleControl>();

		}

		public virtual void InvalidateLayout()
		{
			needLayout = true;
		}

		public virtual void InvalidateLayout(SimpleControl control)
		{
			needLayout = true;
		}

		public override void Layout()
		{
			needLayout = false;
		}

		protected override void OnPaint(PaintEventArgs args)
		{
			if (needLayout)
			{
				// Layout runs twice when the flag is set; in this class the second call only
				// clears the flag again.
				Layout();
				Layout();
			}

			Graphics graphics = args.Graphics;

			foreach (SimpleControl control in controls)
			{
				if (control != null)
				{
					// Child bounds in the parent's coordinates: a container at (10,10) with a
					// child at (5,5) sized 20x20 tests (15,15,20,20) against the clip.
					Rectangle rect = new Rectangle(
						new Point(Location.X + control.Location.X, Location.Y + control.Location.Y),
						control.Size);
					if (rect.IntersectsWith(args.ClipRectangle))
					{
						rect.Intersect(args.ClipRectangle);
						GraphicsState state = graphics.Save();
						graphics.SetClip(rect);
						graphics.TranslateTransform(Location.X, Location.Y);
						// After the translation the child gets its full bounds in container
						// coordinates, not the clipped overlap.
						control.Paint(new PaintEventArgs(args.Graphics, new Rectangle(control.Location, control.Size)));
						graphics.Restore(state);
					}

				}
			}
		}

		protected override void OnParentChanged(EventArgs args)
		{
			foreach (SimpleControl control in controls)
			{
				if (control != null)
				{
					control.Parent = null;
					control.Parent = this;
				}
			}
			base.OnParentChanged(args);
		}

		protected override void OnPaddingChanged(EventArgs args)
		{
			// A padding change only marks the layout stale; the base handler is not called.
			needLayout = true;
		}
	}
}
