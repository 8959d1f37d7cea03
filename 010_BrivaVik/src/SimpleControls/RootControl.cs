/*
 * Hosts a flat list of SimpleControl children and paints them inside its own rectangle, drawing
 * either on a Graphics given at construction or on one made from an owning WinForms Control.
 * Paint() picks the Graphics, moves the origin to the rectangle's corner and clips to its size,
 * then Paint(PaintEventArgs) draws each child clipped to where it overlaps the clip area. The
 * preferred sizes are the furthest right and bottom edges of any child. Layout forwards to every
 * child, while the invalidation and resize hooks are empty virtuals for subclasses.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace SimpleControls
{
	public class RootControl : ISimpleContainer
	{
		/// <summary>
		/// Set only by the Control constructors; Paint and CreateGraphics use it only when graphics
		/// is null.
		/// </summary>
		Control owner;
		Graphics graphics;

		Rectangle rectangle;


		bool opaque = false;
		public bool Opaque
		{
			get
			{
				return opaque;
			}
			set
			{
				opaque = value;
			}
		}

		Padding padding;

		public string Name;

		public ICollection<SimpleControl> Controls
		{
			get
			{
				return controls;
			}
		}

		public Point Location
		{
			get
			{
				return rectangle.Location;
			}
			set
			{
				if (rectangle.Location != value)
				{
					rectangle.Location = value;
					// Invalidate runs only on an actual change, so assigning the same Location
					// does nothing.
					Invalidate();
				}
			}
		}

		public Size Size
		{
			get
			{
				return rectangle.Size;
			}
			set
			{
				if (rectangle.Size != value)
				{
					rectangle.Size = value;
					// OnResize gets null args here, so overrides must not read them.
					OnResize(null);
				}
			}
		}

		public Padding Padding
		{
			get
			{
				return padding;
			}
			set
			{
				padding = value;
			}
		}

		/// <summary>
		/// Widest right edge of any child: its X plus PreferredWidth if it auto-sizes, else its
		/// current width. Children at X=10 width 50 and X=100 width 20 give 120; no children give
		/// 0.
		/// </summary>
		public int PreferredWidth
		{
			get
			{
				int width;
				int ret = 0;
				Point p;
				foreach (var control in controls)
				{
					width = control.AutoSizeWidth ? control.PreferredWidth : control.Size.Width;
					p = control.Location;
					width += p.X;
					if (width > ret)
						ret = width;
				}
				return ret;
			}
		}

		/// <summary>
		/// Same as PreferredWidth, using Y and heights.
		/// </summary>
		public int PreferredHeight
		{
			get
			{
				int height;
				int ret = 0;
				Point p;
				foreach (var control in controls)
				{
					height = control.AutoSizeHeight ? control.PreferredHeight : control.Size.Height;
					p = control.Location;
					height += p.Y;
					if (height > ret)
						ret = height;
				}

				return ret;
			}
		}

		Color foregroundColor = SystemColors.ControlText;
		Color backgroundColor = SystemColors.ButtonFace;

		List<SimpleControl> controls = new List<SimpleControl>();

		public RootControl(Control parent)
		{
			owner = parent;
		}

		public RootControl(Control parent, Rectangle rectangle)
			: this(parent)
		{
			this.rectangle = rectangle;
		}

		public RootControl(Graphics graphics)
		{
			this.graphics = graphics;
		}

		public RootControl(Graphics graphics, Rectangle rectangle)
			: this(graphics)
		{
			this.rectangle = rectangle;
		}

		public void PaintBackground(PaintEventArgs args)
		{
			if (Opaque)
			{
				// Only the clip rectangle is filled; a non-opaque root draws no background at all.
				args.Graphics.FillRectangle(new SolidBrush(backgroundColor), args.ClipRectangle);
			}
		}

		public void Paint()
		{
			Rectangle rect = default(Rectangle);
			Graphics graphics = null;
			if (this.graphics != null)
			{
				graphics = this.graphics;
			}
			else if (owner != null)
			{
				// A Graphics made from the owner is new on each call, so it is disposed after
				// painting; the stored one is left open.
				graphics = owner.CreateGraphics();
			}
			if (graphics != null)
			{
				GraphicsState state = graphics.Save();
				{
					// The origin moves to the root's corner and the clip is set in the moved
					// space, so child Locations are relative to the root. A root at (20,30) sized
					// 100x50 draws a child at (0,0) at (20,30) and cuts anything past 100x50.
					rect = new Rectangle(new Point(0, 0), rectangle.Size);
					graphics.TranslateTransform(rectangle.X, rectangle.Y);
					graphics.SetClip(rect);
					Paint(new PaintEventArgs(graphics, rect));
				}
				// Restoring the state undoes the transform and clip, so a stored Graphics is left
				// as it was.
				graphics.Restore(state);
				if (graphics != this.graphics)
					graphics.Dispose();
			}
		}

		public void Paint(PaintEventArgs args)
		{
			Rectangle rect;
			GraphicsState state;
			Graphics g = args.Graphics;
			foreach (SimpleControl control in controls)
			{
				rect = new Rectangle(control.Location, control.Size);
				// Children wholly outside the clip are skipped. Otherwise rect shrinks to the
				// overlap: a child (0,0,100,100) with clip (50,50,200,200) gets (50,50,50,50).
				// That overlap is both the clip and the ClipRectangle the child receives.
				if (!rect.IntersectsWith(args.ClipRectangle))
					continue;
				rect.Intersect(args.ClipRectangle);
				state = g.Save();
				g.SetClip(rect);
				control.Paint(new PaintEventArgs(args.Graphics, rect));
				g.Restore(state);
			}
		}

		public virtual void InvalidateLayout()
		{
		}

		public virtual void InvalidateLayout(SimpleControl control)
		{
		}

		public virtual void Layout()
		{
			foreach (var control in controls)
			{
				control.Layout();
			}
		}

		public virtual void Invalidate()
		{
		}

		public virtual void Invalidate(Rectangle rectangle)
		{
		}

		public virtual Graphics CreateGraphics()
		{
			if (graphics != null)
			{
				return graphics;
			}
			else if (owner != null)
			{
				// Each call on this path returns a new Graphics, whereas the stored one is
				// returned as is.
				return owner.CreateGraphics();
			}
			else
				throw new Exception("No Graphics or owner");
		}

		public virtual Point PointToRoot(Point p)
		{
			// The root is the top of the coordinate chain, so points come back unchanged.
			return p;
		}

		protected virtual void OnResize(EventArgs args)
		{
		}
	}
}
