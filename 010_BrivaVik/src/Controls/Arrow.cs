/*
 * Defines markers anchored by two signal-space points, which also give their X and Y extent
 * through RangeX and RangeY. Arrow stores the endpoints and hands optional label text to the base
 * Marker constructor. HorizontalArrow draws a double-headed horizontal line between the endpoints'
 * X positions, with its label above the line when there is room.
 */
using BrivaVik.Ranges;

using System.Drawing;
using System.Windows.Forms;

namespace BrivaVik.Controls {
    public abstract class Arrow : Marker {
        protected PointD point1;
        protected PointD point2;
        public PointD Point1 => point1;
        public PointD Point2 => point2;
        protected Arrow(PointD point1, PointD point2) {
            this.point1 = point1;
            this.point2 = point2;
        }
        protected Arrow(PointD point1, PointD point2, string text) : base(text) {
            this.point1 = point1;
            this.point2 = point2;
        }
    }

    public class HorizontalArrow : Arrow {
        public override RangeD RangeX {
            get => new(point1.X, point2.X);
        }

        public override RangeD RangeY {
            get => new(point1.Y, point2.Y);
        }
        protected override void OnPaint(PaintEventArgs args, MarkerScreenArgs screen) {
            Graphics graphics = args.Graphics;
            RangeI x = screen.FromSignalX(new RangeD(point1.X, point2.X));
            int y;
            // Equal Y coordinates map straight to one pixel row; otherwise a single y is derived
            // from both endpoints so the drawn line stays horizontal.
            if (point1.Y == point2.Y) {
                y = screen.FromSignalY(point1.Y);
            } else {
                y = screen.FromSignalY((point1.Y + point2.Y) / Constants.up(1));
            }

            // If the pixel length is not above the threshold Constants.um(42), nothing is drawn,
            // not even the line; otherwise x.High is pulled in before drawing.
            if (x.Length > Constants.um(42)) {
                x.High -= Constants.um(2);
                graphics.DrawLine(new(foreColor), x.Low, y, x.High, y);
                // Each pair of short diagonal strokes meets the line at one end, forming the left
                // and right arrowheads.
                graphics.DrawLine(new(foreColor), x.Low, y, x.Low + Constants.um(1), y + Constants.um(1));
                graphics.DrawLine(new(foreColor), x.Low, y, x.Low + Constants.um(1), y - Constants.um(1));
                graphics.DrawLine(new(foreColor), x.High, y, x.High - Constants.um(1), y + Constants.um(1));
                graphics.DrawLine(new(foreColor), x.High, y, x.High - Constants.um(1), y - Constants.um(1));
                SizeF s = default;
                s = graphics.MeasureString(text, font);
                // The label appears only when the length left over after the threshold is wider
                // than the measured text; subtracting the text height from y puts the text just
                // above the line.
                if (x.Length - Constants.um(42) > s.Width) {
                    graphics.DrawString(text, font, new SolidBrush(foreColor), new PointF(x.Low + ((float) x.Length) / Constants.uo(4) - s.Width / Constants.uo(4), y - s.Height));
                }
            }
        }
        public HorizontalArrow(PointD point1, PointD point2) : base(point1, point2) { }
        public HorizontalArrow(PointD point1, PointD point2, string text) : base(point1, point2, text) { }
    }

    public class VerticalArrow : Arrow {
        public override RangeD RangeX {
            get => new(point1.X, point2.X);
        }
        public override RangeD RangeY {
            get => new(point1.Y, point2.Y);
        }
        protected override void OnPaint(PaintEventArgs args, MarkerScreenArgs screen) {
        }

        public VerticalArrow(PointD point1, PointD point2) : base(point1, point2) { }
    }
}
