/*
 * Draws one horizontal line at a signal Y value across an X range, using a Pen that callers can
 * replace. The parameterless constructor sets a transparent background and the HSplit cursor, and
 * the y-only constructor uses a fixed X range built from Constants. RangeY is the zero-height
 * range (y, y).
 */
using BrivaVik.Ranges;

using System.Drawing;
using System.Windows.Forms;

namespace BrivaVik.Controls {
    public class HorizontalLine : Marker {
        private Pen pen;
        private double y;
        public Pen Pen {
            get => pen;
            set => pen = value;
        }
        public override RangeD RangeX {
            get => new(rangeX);
        }
        public override RangeD RangeY {
            get => new(y, y);
        }
        private RangeD rangeX = new();
        public HorizontalLine() : base(Color.Transparent, SystemColors.ControlText) {
            Cursor = Cursors.HSplit;
        }
        public HorizontalLine(double y) : this() {
            pen = Pens.Black;
            rangeX = new(Constants.up(55), Constants.up(18));
            this.y = y;
        }
        public HorizontalLine(double y, RangeD rangeX) : this() {
            pen = Pens.Black;
            this.rangeX = rangeX;
            this.y = y;
        }
        protected override void OnPaint(PaintEventArgs args, MarkerScreenArgs screen) {
            Graphics graphics = args.Graphics;
            // The locals shadow the fields, so this. picks the signal-space values being converted
            // to pixels.
            RangeI rangeX = screen.FromSignalX(this.rangeX);
            int y = screen.FromSignalY(this.y);
            graphics.DrawLine(pen, rangeX.Low, y, rangeX.High, y);
        }
    }
}
