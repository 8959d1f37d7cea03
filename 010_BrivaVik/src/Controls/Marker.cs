using System;
using System.Drawing;
using System.Windows.Forms;
using BrivaVik.Ranges;
using BrivaVik.Units;

namespace BrivaVik.Controls {
	/// <summary>
	/// Describes the screen-related details for a <see cref='BrivaVik.Controls.Marker'/>
	/// </summary>
	public struct MarkerScreenArgs {
		/// <summary>
		/// The range along the horizontal signalling axis
		/// </summary>
		public readonly RangeD VirtualScreenX;
		/// <summary>
		/// The range along the vertical signalling axis
		/// </summary>
		public readonly RangeD VirtualScreenY;
		/// <summary>
		/// The range in actual device screen coordinates along the horizontal axis
		/// </summary>
		public readonly RangeI RealScreenX;
		/// <summary>
		/// The range in actual device screen coordinates along the vertical axis
		/// </summary>
		public readonly RangeI RealScreenY;
		/// <summary>
		/// The translate amount along the horizontal axis
		/// </summary>
		public readonly double OffsetX;
		/// <summary>
		/// The scale along the horizontal axis
		/// </summary>
		public readonly double ScaleX;
		/// <summary>
		/// The translate amount along the vertical axis
		/// </summary>
		public readonly double OffsetY;
		/// <summary>
		/// The scale along the vertical axis
		/// </summary>
		public readonly double ScaleY;

		/// <summary>
		/// Initializes a new instance of the <see cref='MarkerScreenArgs'/> structure
		/// </summary>
		/// <param name='realScreen'>The range in displayed pixels</param>
		/// <param name='rangeX'>Abstract signalling range on the x-axis</param>
		/// <param name='rangeY'>Abstract signalling range on the y-axis</param>
		public MarkerScreenArgs(Rectangle realScreen, RangeD rangeX, RangeD rangeY) {
			this.VirtualScreenX = new RangeD(rangeX);
			this.RealScreenX = new RangeI(realScreen.Left, realScreen.Right);
			// These are pixels per signal unit. With Left 10, Right 110 and a range length of 50,
			// ScaleX is 2. The range must have a nonzero length.
			this.ScaleX = (realScreen.Right - realScreen.Left) / rangeX.Length;
			// This maps rangeX.Low onto realScreen.Left. With Low 0, OffsetX is 10, so d = 25
			// gives 10 + 25 * 2 = 60.
			this.OffsetX = realScreen.Left - rangeX.Low * this.ScaleX;
			this.VirtualScreenY = new RangeD(rangeY);
			this.RealScreenY = new RangeI(realScreen.Top, realScreen.Bottom);
			// Top minus Bottom is negative, so larger signal values rise on screen. With Top 0,
			// Bottom 100 and length 20, ScaleY is -5.
			this.ScaleY = (realScreen.Top - realScreen.Bottom) / rangeY.Length;
			// This maps rangeY.Low onto realScreen.Bottom. With Low 0, OffsetY is 100, so d = 4
			// gives 80.
			this.OffsetY = realScreen.Bottom - rangeY.Low * this.ScaleY;
		}

		/// <summary>
		/// Converts the signalling coordinates to real screen coordinates
		/// </summary>
		/// <param name="p">Signalling coordinates to convert</param>
		/// <returns>The screen point</returns>
		public Point FromSignal(PointD p) {
			return new Point(
				this.FromSignalX(p.X),
				this.FromSignalY(p.Y)
			);
		}

		/// <summary>
		/// Converts a signalling value to a real screen x-value
		/// </summary>
		/// <param name="d">Signalling value</param>
		/// <returns>The screen x-value</returns>
		public int FromSignalX(double d) {
			if (double.IsInfinity(d)) {
				// Negative infinity goes to the low side unless the axis is flipped by a negative
				// scale. The result is 2 pixels past the edge, so the endpoint lies outside the
				// visible range.
				if (double.IsNegativeInfinity(d) ^ this.ScaleX < 0) {
					return this.RealScreenX.Low - 2;
				}
				return this.RealScreenX.High + 2;
			}
			// Finite values outside the virtual range are placed 2 pixels past the nearer edge
			// instead of being scaled. This keeps far-off values from producing huge pixel
			// coordinates.
			if (this.VirtualScreenX.Excludes(d)) {
				if (d < this.VirtualScreenX.Low) {
					return this.RealScreenX.Low - 2;
				}
				return this.RealScreenX.High + 2;
			}
			return (int)Math.Round(this.OffsetX + d * this.ScaleX);
		}

		/// <summary>
		/// Converts a signalling range to an screen x-range
		/// </summary>
		/// <param name="rangeX">Signalling range</param>
		/// <returns>The screen x-range</returns>
		public RangeI FromSignalX(RangeD rangeX) {
			// Each end is converted on its own, so a negative scale yields a reversed pair.
			return new RangeI(this.FromSignalX(rangeX.Low), this.FromSignalX(rangeX.High));
		}

		/// <summary>
		/// Converts a signalling value to a real screen y-value
		/// </summary>
		/// <param name="d">Signalling value</param>
		/// <returns>The screen y-value</returns>
		public int FromSignalY(double d) {
			if (double.IsInfinity(d)) {
				// With the usual negative ScaleY, negative infinity lands at RealScreenY.High + 2.
				if (double.IsNegativeInfinity(d) ^ this.ScaleY < 0) {
					return this.RealScreenY.Low - 2;
				}
				return this.RealScreenY.High + 2;
			}
			// Finite values go straight through the linear map, including values outside
			// VirtualScreenY.
			return (int)Math.Round(this.OffsetY + d * this.ScaleY);
		}

		/// <summary>
		/// Converts a signalling range to an screen y-range
		/// </summary>
		/// <param name="rangeY">Signalling range</param>
		/// <returns>The screen y-range</returns>
		public RangeI FromSignalY(RangeD rangeY) {
			return new RangeI(this.FromSignalY(rangeY.Low), this.FromSignalY(rangeY.High));
		}
	}

	/// <summary>
	/// Base class of a signal canvas marker
	/// </summary>
	public abstract class Marker {
		/// <summary>
		/// The color to fill polygons with
		/// </summary>
		protected Color backColor;
		/// <summary>
		/// The color to draw lines with
		/// </summary>
		protected Color foreColor;
		/// <summary>
		/// The font to use for text
		/// </summary>
		protected Font font;
		/// <summary>
		/// The text to draw
		/// </summary>
		protected string text;
		/// <summary>
		/// The cursor to display when hovering over the marker
		/// </summary>
		private Cursor cursor = Cursors.Default;
		/// <summary>
		/// Set or clear the context menu
		/// </summary>
		protected ContextMenuStrip contextMenu;
		/// <summary>
		/// Gets or sets the cursor to display when hovering over the marker
		/// </summary>
		public Cursor Cursor {
			get {
				return this.cursor;
			}
			set {
				if (this.cursor != value) {
					this.cursor = value;
				}
			}
		}

		/// <summary>
		/// Set or clear the context menu
		/// </summary>
		public ContextMenuStrip ContextMenu {
			get {
				return contextMenu;
			}
			set {
				contextMenu = value;
			}
		}

		/// <summary>
		/// Gets the extent of the abscissa range
		/// </summary>
		public abstract RangeD RangeX { get; }
		/// <summary>
		/// Gets the extent of the ordinate range
		/// </summary>
		public abstract RangeD RangeY { get; }
		/// <summary>
		/// Subclasses should implement this function by drawing within the provided screen rectangle, translating the provided value
		/// </summary>
		/// <param name="args">Parameters controlling the paint and clip</param>
		/// <param name="screen">Screen and offset information</param>
		protected abstract void OnPaint(PaintEventArgs args, MarkerScreenArgs screen);

		/// <summary>
		/// Gets or sets the canvas that displays this marker
		/// </summary>
		public IMarkerCanvas Canvas { get; set; }

		/// <summary>
		/// Gets the screen rectangle covered by the marker
		/// </summary>
		public virtual Rectangle DisplayRectangle {
			get {
				// A marker with no canvas covers an empty rectangle at the origin.
				if (this.Canvas is null) {
					return new Rectangle(0, 0, 0, 0);
				}
				// The rectangle is the screen extent of the marker's signal ranges.
				return this.Canvas.SignalToScreen(this.RangeX, this.RangeY);
			}
		}

		/// <summary>
		/// Gets the background color
		/// </summary>
		public Color BackColor => this.backColor;
		/// <summary>
		/// Gets the foreground color
		/// </summary>
		public Color ForeColor => this.foreColor;
		/// <summary>
		/// Gets the font used when drawing text
		/// </summary>
		public Font Font => this.font;
		/// <summary>
		/// Gets the text to display
		/// </summary>
		public string Text => this.text;

		/// <summary>
		/// Creates a new instance of the Marker class
		/// </summary>
		protected Marker()
			: this(Color.Transparent, SystemColors.ControlText, SystemFonts.DefaultFont, "") {
		}

		/// <summary>
		/// Creates a new instance of the Marker class
		/// </summary>
		/// <param name="text">The text to display by the marker</param>
		protected Marker(string text) : this() {
			// This runs after the chained defaults, so the font remains SystemFonts.DefaultFont.
			this.text = text;
		}

		/// <summary>
		/// Creates a new instance of the Marker class
		/// </summary>
		/// <param name="backColor">Color when filling polygons</param>
		/// <param name="foreColor">Color when drawing lines</param>
		protected Marker(Color backColor, Color foreColor) : this() {
			// This runs after the chained defaults, so the font stays SystemFonts.DefaultFont and
			// the text stays empty.
			this.backColor = backColor;
			this.foreColor = foreColor;
		}

		/// <summary>
		/// Creates a new instance of the Marker class
		/// </summary>
		/// <param name="backColor">Color when filling polygons</param>
		/// <param name="foreColor">Color when drawing lines</param>
		/// <param name="font">The font to use when drawing text</param>
		/// <param name="text">The text to draw near the marker</param>
		protected Marker(Color backColor, Color foreColor, Font font, string text) {
			this.backColor = backColor;
			this.foreColor = foreColor;
			this.font = font;
			this.text = text;
		}

		/// <summary>
		/// This entry point lets a canvas in this assembly invoke the protected OnPaint.
		/// </summary>
		internal void RaisePaint(PaintEventArgs args, MarkerScreenArgs screen) {
			this.OnPaint(args, screen);
		}

		internal void RaiseMouseMove() {
			this.OnMouseMove();
		}

		/// <summary>
		/// Called when the mouse cursor moves
		/// </summary>
		protected virtual void OnMouseMove() {
		}
	}
}
