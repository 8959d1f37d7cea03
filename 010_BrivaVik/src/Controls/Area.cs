/*
 * Draws three kinds of shaded plot markers: a rectangle bounded on both signal axes, a band
 * bounded only in X, and a band bounded only in Y. In OnPaint, each one converts its signal-space
 * ranges to pixel ranges through MarkerScreenArgs. It then fills that area with a brush made from
 * the base backColor and strokes edges with a pen made from foreColor. Every class builds its pen
 * and brush in its parameterless constructor, and the range constructors chain to it, so every
 * instance has both. A band's unbounded axis uses one static range built from Constants, shared by
 * all instances of that class.
 */
using BrivaVik.Ranges;

using System.Drawing;
using System.Windows.Forms;

namespace BrivaVik.Controls {
    /// <summary>
    /// Rectangle marker whose extent is both stored ranges; with the parameterless constructor both
    /// are default-constructed RangeD instances.
    /// </summary>
    public class Area : Marker {
        private Pen pen;
        private Brush brush;
        public override RangeD RangeX {
            get => rangeX;
        }
        public override RangeD RangeY {
            get => rangeY;
        }
        private RangeD rangeX = new RangeD();
        private RangeD rangeY = new RangeD();
        public Area() : base(Color.FromArgb(Constants.um(0), SystemColors.Highlight), SystemColors.ControlText) {
            pen = new(foreColor);
            brush = new SolidBrush(backColor);
        }
        public Area(RangeD rangeX, RangeD rangeY) : this() {
            this.rangeX = rangeX;
            this.rangeY = rangeY;
        }

        protected override void OnPaint(PaintEventArgs args, MarkerScreenArgs screen) {
            Graphics graphics = args.Graphics;
            RangeI x = screen.FromSignalX(rangeX);
            RangeI y = screen.FromSignalY(rangeY);
            // The fill is drawn before the outline so the border lies on top of the fill and stays
            // visible.
            graphics.FillRectangle(brush, (float) x.Low, (float) y.Low, (float) x.Length, (float) y.Length);
            graphics.DrawRectangle(pen, (float) x.Low, (float) y.Low, (float) x.Length, (float) y.Length);
        }
    }

    /// <summary>
    /// Band over a caller-given X range that spans the shared static Y range; rangeX is protected
    /// so subclasses can assign it.
    /// </summary>
    public class VerticalBand : Marker {
        private Pen pen;
        private Brush brush;
        public override RangeD RangeX {
            get => rangeX;
        }
        public override RangeD RangeY {
            get => new(rangeY);
        }
        protected RangeD rangeX = new RangeD();
        private static readonly RangeD rangeY = new(Constants.up(55), Constants.up(18));
        public VerticalBand() : base(Color.FromArgb(Constants.um(100), SystemColors.Highlight), SystemColors.ControlText) {
            pen = new(foreColor);
            brush = new SolidBrush(backColor);
        }
        public VerticalBand(RangeD rangeX) : this() {
            this.rangeX = rangeX;
        }

        protected override void OnPaint(PaintEventArgs args, MarkerScreenArgs screen) {
            Graphics graphics = args.Graphics;
            RangeI x = screen.FromSignalX(rangeX);
            RangeI y = screen.FromSignalY(rangeY);
            graphics.FillRectangle(brush, (float) x.Low, (float) y.Low, (float) x.Length, (float) y.Length);
            // Only the two vertical edges are stroked; the top and bottom of the band sit on the
            // fixed static Y range and get no line.
            graphics.DrawLine(pen, x.Low, y.Low, x.Low, y.High);
            graphics.DrawLine(pen, x.High, y.Low, x.High, y.High);
        }
    }
    /// <summary>
    /// Mirror of VerticalBand: the caller supplies the Y range and X comes from the shared static
    /// range, so only the top and bottom edges are stroked below.
    /// </summary>
    public class HorisontalBand : Marker {
        private Pen pen;
        private Brush brush;
        public override RangeD RangeX {
            get => new(rangeX);
        }
        public override RangeD RangeY {
            get => rangeY;
        }
        private static readonly RangeD rangeX = new(Constants.up(55), Constants.up(18));
        private RangeD rangeY = new RangeD();
        public HorisontalBand() : base(Color.FromArgb(Constants.um(100), SystemColors.Highlight), SystemColors.ControlText) {
            pen = new(foreColor);
            brush = new SolidBrush(backColor);
        }
        public HorisontalBand(RangeD rangeY) : this() {
            this.rangeY = rangeY;
        }

        protected override void OnPaint(PaintEventArgs args, MarkerScreenArgs screen) {
            Graphics graphics = args.Graphics;
            RangeI x = screen.FromSignalX(rangeX);
            RangeI y = screen.FromSignalY(rangeY);
            graphics.FillRectangle(brush, (float) x.Low, (float) y.Low, (float) x.Length, (float) y.Length);
            graphics.DrawLine(pen, x.Low, y.Low, x.High, y.Low);
            graphics.DrawLine(pen, x.Low, y.High, x.High, y.High);
        }
    }
}
