/*
 * Draws one vertical line at a signal X value across a Y range, which defaults to a range built
 * from Constants. The constructors chain from (x, rangeY) to (x) to the parameterless one, which
 * makes the pen from foreColor and sets the VSplit cursor.
 */
using BrivaVik.Ranges;

using System.Drawing;
using System.Windows.Forms;

namespace BrivaVik.Controls {
    public class VerticalLine : Marker {
        private double x;
        private Pen pen;
        public Pen Pen {
            get => pen;
            set => pen = value;
        }
        public override RangeD RangeX {
            get => new(x, x);
        }
        public override RangeD RangeY {
            get => new(rangeY);
        }
        protected RangeD rangeY = new(Constants.up(55), Constants.up(18));
        public VerticalLine() : base(Color.Transparent, SystemColors.ControlText) {
            Pen = new(foreColor);
            Cursor = Cursors.VSplit;
        }
        public VerticalLine(double x) : this() {
            this.x = x;
        }
        public VerticalLine(double x, RangeD rangeY) : this(x) {
            this.rangeY = rangeY;
        }
        protected override void OnPaint(PaintEventArgs args, MarkerScreenArgs screen) {
            Graphics graphics = args.Graphics;
            // A NaN x skips drawing and hides the line; the parameterless constructor leaves x at
            // 0, which is drawn.
            if (!double.IsNaN(x)) {
                int x = screen.FromSignalX(this.x);
                RangeI t = screen.FromSignalY(rangeY);
                graphics.DrawLine(Pen, x, t.Low, x, t.High);
            }
        }
    }
}
