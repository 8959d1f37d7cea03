using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using BrivaVik.Ranges;

namespace BrivaVik.Controls {
	/// <summary>
	/// A grid that can be drawn on an image
	/// </summary>
	public class Grid {
		/// <summary>
		/// Color of the grid
		/// </summary>
		protected Color color;
		/// <summary>
		/// Grid line dash style
		/// </summary>
		protected DashStyle dashStyle;
		/// <summary>
		/// The pen to draw grid lines with
		/// </summary>
		protected Pen penForeground;
		/// <summary>
		/// Horizontal grid lines
		/// </summary>
		protected List<double> horizontal;
		/// <summary>
		/// Vertical grid lines
		/// </summary>
		protected List<double> vertical;
		/// <summary>
		/// Indicates if the grid is visible
		/// </summary>
		protected bool visible;

		/// <summary>
		/// Create a new grid
		/// </summary>
		public Grid() {
			// The dash style is not set here, so the pen starts with the DashStyle default, which
			// is Solid.
			this.color = Color.LightGray;
			this.horizontal = new List<double>();
			this.vertical = new List<double>();
			this.visible = true;
			this.penForeground = new Pen(this.color);
		}

		/// <summary>
		/// Gets or sets the color of the grid
		/// </summary>
		public Color Color {
			get {
				return this.color;
			}
			set {
				if (this.color != value) {
					this.color = value;
					// A new pen is built and the current dash style reapplied, so changing the
					// color keeps the dash style.
					this.penForeground = new Pen(this.color);
					this.penForeground.DashStyle = this.dashStyle;
				}
			}
		}

		/// <summary>
		/// Gets or sets the dash style of the grid
		/// </summary>
		public DashStyle DashStyle {
			get {
				return this.dashStyle;
			}
			set {
				if (this.dashStyle != value) {
					this.dashStyle = value;
					// A new pen is built from the current color, so changing the dash style keeps
					// the color.
					this.penForeground = new Pen(this.color);
					this.penForeground.DashStyle = this.dashStyle;
				}
			}
		}

		/// <summary>
		/// Gets or sets a specific value indicating if the grid is visible
		/// </summary>
		public bool Visible {
			get {
				return this.visible;
			}
			set {
				this.visible = value;
			}
		}

		/// <summary>
		/// Gets a list of horizontal grid values
		/// </summary>
		public List<double> Horizontal {
			get {
				// This returns the live list, so values added or removed by callers show up on the
				// next Draw.
				return this.horizontal;
			}
		}

		/// <summary>
		/// Gets a list of vertical grid values
		/// </summary>
		public List<double> Vertical {
			get {
				return this.vertical;
			}
		}

		/// <summary>
		/// Draws the grid using the specified graphics handle.
		/// </summary>
		/// <param name="g">Graphics handle to draw the grid onto</param>
		/// <param name="canvas">Area where the grid is to be drawn within the image</param>
		/// <param name="rangeX">The range of the X axis</param>
		/// <param name="rangeY">The range of the Y axis</param>
		/// <param name="clip">Specified clipping rectangle</param>
		public void Draw(Graphics g, Rectangle canvas, RangeD rangeX, RangeD rangeY, Rectangle clip) {
			// Vertical lines are drawn first, so horizontal lines overlap them where they cross.
			this.DrawVertical(g, canvas, rangeX, clip);
			this.DrawHorizontal(g, canvas, rangeY, clip);
		}

		/// <summary>
		/// Draws a horizontal grid using the specified graphics handle.
		/// </summary>
		/// <param name="g">Graphics handle to draw the grid onto</param>
		/// <param name="canvas">Area where the grid is to be drawn within the image</param>
		/// <param name="rangeY">The range of the Y axis</param>
		/// <param name="clip">Specified clipping rectangle</param>
		protected void DrawHorizontal(Graphics g, Rectangle canvas, RangeD rangeY, Rectangle clip) {
			// A zero length would divide by zero below, and a hidden grid draws nothing.
			if (rangeY.Length != 0 && this.visible) {
				// The scale is negative because screen y grows downward. With a height of 100 and
				// a range length of 10, the scale is -10 and each unit moves 10 pixels up.
				double scale = -canvas.Height / rangeY.Length;
				// This places rangeY.Low exactly on canvas.Bottom, because offset + Low * scale =
				// Bottom.
				double offset = canvas.Bottom - rangeY.Low * scale;
				// Lines span only the overlap of canvas and clip.
				int left = Math.Max(canvas.Left, clip.Left);
				int right = Math.Min(canvas.Right, clip.Right);
				for (int index = 0; index < this.horizontal.Count; index++) {
					// NaN and infinite values are skipped because casting them to int gives no
					// meaningful pixel.
					if (!double.IsNaN(this.horizontal[index])) {
						if (!double.IsInfinity(this.horizontal[index])) {
							// The cast truncates, while MarkerScreenArgs rounds, so a grid line
							// and a marker at the same value can be one pixel apart.
							int y = (int)(offset + this.horizontal[index] * scale);
							g.DrawLine(this.penForeground, left, y, right, y);
						}
					}
				}
			}
		}

		/// <summary>
		/// Draws a vertical grid using the specified graphics handle.
		/// </summary>
		/// <param name="g">Graphics handle to draw the grid onto</param>
		/// <param name="canvas">Area where the grid is to be drawn within the image</param>
		/// <param name="rangeX">The range of the X axis</param>
		/// <param name="clip">Specified clipping rectangle</param>
		protected void DrawVertical(Graphics g, Rectangle canvas, RangeD rangeX, Rectangle clip) {
			if (rangeX.Length != 0 && this.visible) {
				double scale = canvas.Width / rangeX.Length;
				// A NaN length passes the != 0 test above, so a non-finite scale or offset stops
				// drawing here.
				if (double.IsNaN(scale) || double.IsInfinity(scale)) {
					return;
				}
				// This places rangeX.Low exactly on canvas.Left.
				double offset = canvas.Left - rangeX.Low * scale;
				if (double.IsNaN(offset) || double.IsInfinity(offset)) {
					return;
				}
				int top = Math.Max(canvas.Top, clip.Top);
				int bottom = Math.Min(canvas.Bottom, clip.Bottom);
				for (int index = 0; index < this.vertical.Count; index++) {
					if (!double.IsNaN(this.vertical[index])) {
						if (!double.IsInfinity(this.vertical[index])) {
							int x = (int)(offset + this.vertical[index] * scale);
							g.DrawLine(this.penForeground, x, top, x, bottom);
						}
					}
				}
			}
		}
	}
}
