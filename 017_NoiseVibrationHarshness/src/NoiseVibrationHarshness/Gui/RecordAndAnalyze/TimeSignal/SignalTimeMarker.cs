/*
 * Draws a vertical time marker at the start of a numeric range on a signal plot: a filled mark
 * near the top, a line down to a boxed label showing the time, and a record of the rectangles it
 * drew. OnPaint maps the time to a screen x and a fixed signal-space band to screen y through the
 * screen arguments. The marker owns its font, pens and brushes. SetLineForeColor replaces the line
 * pen and mark brush, and Dispose releases all of them once.
 */
namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.TimeSignal
{
    public class SignalTimeMarker : BrivaVik.Controls.VerticalLine, System.IDisposable
    {
        /// <summary>
        /// Vertical band in signal coordinates, shared by every marker and converted to screen y on
        /// each paint; its High end anchors the label's top edge.
        /// </summary>
        private static readonly BrivaVik.Ranges.RangeD SignalMarkLocation =
            new BrivaVik.Ranges.RangeD(ConstantProvider.GetDouble(78), ConstantProvider.GetDouble(79));

        private readonly System.Drawing.Font textFont;
        private readonly System.Drawing.SolidBrush textBrush;
        private System.Drawing.Pen linePen;
        private System.Drawing.SolidBrush markBrush;
        private bool disposed;
        private readonly double time;
        private readonly Velbebex.Numerics.NumericRange<double> signalMark;
        /// <summary>
        /// Rectangles from the latest paint. The same list instance is returned by
        /// LastDrawnLocation, so callers see it refilled in place.
        /// </summary>
        private readonly System.Collections.Generic.List<System.Drawing.Rectangle> lastDrawnLocation;

        /// <summary>A marker at the start of <paramref name="signalMark"/>.</summary>
        public SignalTimeMarker(Velbebex.Numerics.NumericRange<double> signalMark) : base(signalMark.Start)
        {
            this.signalMark = signalMark;
            // Time is read from the range start once; the base line is placed at the same value.
            time = signalMark.Start;
            textFont = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont.FontFamily, 8f);
            textBrush = new System.Drawing.SolidBrush(System.Drawing.SystemColors.ControlText);
            linePen = new System.Drawing.Pen(foreColor);
            markBrush = new System.Drawing.SolidBrush(foreColor);
            lastDrawnLocation = new System.Collections.Generic.List<System.Drawing.Rectangle>();
        }

        public double Time
        {
            get { return time; }
        }

        public Velbebex.Numerics.NumericRange<double> SignalMark
        {
            get { return signalMark; }
        }

        public System.Collections.Generic.List<System.Drawing.Rectangle> LastDrawnLocation
        {
            get { return lastDrawnLocation; }
        }

        /// <summary>
        /// Write-only: disposes the old pen and brush before creating new ones in the new color, so
        /// their GDI handles are released; the text font and brush keep their colors.
        /// </summary>
        public System.Drawing.Color SetLineForeColor
        {
            set
            {
                linePen.Dispose();
                foreColor = value;
                linePen = new System.Drawing.Pen(foreColor);
                markBrush.Dispose();
                markBrush = new System.Drawing.SolidBrush(foreColor);
            }
        }

        public void Dispose()
        {
            Dispose(ConstantProvider.GetInt32(1) != 0);
            System.GC.SuppressFinalize(this);
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs args, BrivaVik.Controls.MarkerScreenArgs screen)
        {
            // Cleared first so that a skipped paint leaves no stale rectangles behind.
            LastDrawnLocation.Clear();
            System.Drawing.Graphics graphics = args.Graphics;
            int a;
            // A NaN time has no screen position, so nothing is drawn and the list stays empty.
            if (System.Double.IsNaN(Time))
            {
                a = 0;
            }
            else
            {
                a = 1;
            }

            if (a == 0)
            {
                return;
            }

            System.Collections.Generic.List<System.Drawing.Rectangle> e =
                new System.Collections.Generic.List<System.Drawing.Rectangle>
                    {Capacity = ConstantProvider.GetInt32(6)};

            int x2 = screen.FromSignalX(Time);
            System.String b;
            System.Drawing.SizeF c;
            BrivaVik.Ranges.RangeI d;
            System.Drawing.Point start1, start2;
            System.Drawing.Rectangle background, textRectangle, markRectangle;
            System.Drawing.Point markerPosition;

            b = Time.ToString(StringLookup.GetString(45953), System.Globalization.CultureInfo.CurrentCulture);

            c = graphics.MeasureString(b, textFont);
            //SignalTimeMarker 高度和宽度计算
            d = screen.FromSignalY(SignalMarkLocation);
            // Bottom end of the line: the label's height above the band's high screen y. For
            // example, with d.High 200 and text height 12, start1.Y is 188, which is also the
            // label's top.
            start1 = new System.Drawing.Point(x2, (int) (d.High - c.Height));
            // Top end of the line: a constant offset plus the text height.
            start2 = new System.Drawing.Point(x2, (int) (ConstantProvider.GetFloat(28) + c.Height));
            // Covers the line from start2 down to start1; it is recorded but never filled.
            background = new System.Drawing.Rectangle(start2.X, start2.Y, ConstantProvider.GetInt32(1), start1.Y - start2.Y);
            e.Add(background);

            markRectangle = new System.Drawing.Rectangle(start2.X, start2.Y, ConstantProvider.GetInt32(12), ConstantProvider.GetInt32(47));
            graphics.FillRectangle(markBrush, markRectangle);

            e.Add(markRectangle);

            // Shifted left of the line by the text width divided by a constant, with the same top
            // as start1, so the line ends at the label.
            textRectangle = new System.Drawing.Rectangle(x2 - (int) (c.Width / ConstantProvider.GetFloat(5)), (int) (d.High - c.Height), (int) c.Width, (int) c.Height);
            e.Add(textRectangle);

            markerPosition = new System.Drawing.Point(textRectangle.X, textRectangle.Y);

            graphics.DrawString(b, textFont, textBrush, (System.Drawing.PointF) markerPosition);

            graphics.DrawLine(linePen, start1, start2);
            graphics.DrawRectangle(linePen, textRectangle);
            // Rectangles are published only after every draw call has returned.
            LastDrawnLocation.AddRange(e);
        }

        /// <summary>
        /// The disposed flag turns repeated calls into no-ops. When disposing is false, the font,
        /// pen and brushes are left untouched.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            int a;
            if (disposed)
            {
                a = 0;
            }
            else
            {
                a = 1;
            }

            if (a == 0)
            {
                return;
            }

            int b;
            if (disposing)
            {
                b = 0;
            }
            else
            {
                b = 1;
            }

            if (b == 0)
            {
                linePen.Dispose();
                textFont.Dispose();
                markBrush.Dispose();
                textBrush.Dispose();
            }

            // Set whether or not resources were released, so later calls return early.
            disposed = ConstantProvider.GetInt32(1) != 0;
        }
    }
}
