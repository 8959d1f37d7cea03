using System.Drawing;
using System.Windows.Forms;
using BrivaVik.Ranges;
using BrivaVik.Units;

namespace BrivaVik.Controls {
	/// <summary>
	/// A straight line on a signal graph
	/// </summary>
	public class Line : Marker {
		/// <summary>
		/// The pen to draw lines
		/// </summary>
		private Pen penForeground;
		/// <summary>
		/// The starting point
		/// </summary>
		private PointD p0;
		/// <summary>
		/// The ending point
		/// </summary>
		private PointD p1;

		/// <inheritdoc/>
		public override RangeD RangeX => new RangeD(this.p0.X, this.p1.X);

		/// <inheritdoc/>
		public override RangeD RangeY => new RangeD(this.p0.Y, this.p1.Y);

		/// <summary>
		/// Creates a new instance of the Line class
		/// </summary>
		public Line()
			: base(Color.Transparent, SystemColors.ControlText) {
			// The pen captures foreColor once, after the base constructor has set it to
			// ControlText.
			this.penForeground = new Pen(this.foreColor);
		}

		/// <summary>
		/// Creates a new instance of the Line class
		/// </summary>
		/// <param name="p0">Coordinates of the left portion of the line</param>
		/// <param name="p1">Coordinates of the right portion of the line</param>
		public Line(PointD p0, PointD p1) : this() {
			// Chaining this() first guarantees the pen exists before the points are set.
			this.p0 = p0;
			this.p1 = p1;
		}

		/// <inheritdoc/>
		protected override void OnPaint(PaintEventArgs args, MarkerScreenArgs screen) {
			// Infinite or out-of-range X ends land 2 pixels past the edge, so the line runs off
			// screen.
			args.Graphics.DrawLine(
				this.penForeground,
				screen.FromSignal(this.p0),
				screen.FromSignal(this.p1)
			);
		}
	}
}
