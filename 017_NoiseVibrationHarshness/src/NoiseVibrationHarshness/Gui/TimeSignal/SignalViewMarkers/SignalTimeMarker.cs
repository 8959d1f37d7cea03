/*
 * Draws a time marker on a signal view: a vertical line at the marker's time, a filled tab at the
 * line's top and a boxed time label at the bottom of the signal's screen range. Each paint clears
 * LastDrawnLocation first and then stores the rectangles it drew, so callers can hit-test the
 * marker. The marker owns its pen, brushes and font and releases them through the dispose pattern.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Velbebex.Numerics;

using BrivaVik.Controls;

namespace NoiseVibrationHarshness.Gui.TimeSignal.SignalViewMarkers;

public class SignalTimeMarker : VerticalLine, IDisposable {

    private readonly BrivaVik.Ranges.RangeD signalRange;
    private readonly Font font;
    private readonly SolidBrush textBrush;
    private Pen linePen;
    private SolidBrush lineBrush;
    private bool disposed;
    private readonly double time;
    private NumericRange<double> signalMark;
    private RectangleList lastDrawnLocation;

    ~SignalTimeMarker() => Dispose(disposing: false);

    public double Time => time;

    public NumericRange<double> SignalMark { get => signalMark; private set => signalMark = value; }

    public RectangleList LastDrawnLocation { get => lastDrawnLocation; set => lastDrawnLocation = value; }

    /// <summary>
    /// The old pen and brush are disposed before they are replaced, so changing the colour does not
    /// leak their GDI handles.
    /// </summary>
    public Color SetLineForeColor {
        set {
            linePen.Dispose();
            foreColor = value;
            linePen = new Pen(foreColor);
            lineBrush.Dispose();
            lineBrush = new SolidBrush(foreColor);
        }
    }

    public void Dispose() {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Absolute distance in signal time. For example, a marker at 2.5 and a time of 1.0 give 1.5.
    /// </summary>
    public double DeltaToTime(double time) => Math.Abs(Time - time);

    protected override void OnPaint(PaintEventArgs args, MarkerScreenArgs screen) {
        // Cleared first so that an early return for a NaN time leaves no stale hit area.
        LastDrawnLocation = null;

        Graphics gpx = args.Graphics;
        if (double.IsNaN(Time)) {
            return;
        }
        RectangleList rectangles = new RectangleList() {
            Capacity = 6
        };
        int x = screen.FromSignalX(Time);
        BrivaVik.Ranges.RangeI screenRange = screen.FromSignalY(signalRange);
        string str = $"{Time}";
        SizeF textSize = gpx.MeasureString(str, font);
        // Centres the label on x with its bottom edge at the range's high end. For example, with x
        // = 100 and a width of 40, the label's left edge is at 80.
        var rectTimestamp = new Rectangle(x - (int)(textSize.Width / 2), (int)(screenRange.High - textSize.Height), (int)textSize.Width, (int)textSize.Height);
        var ptLine0 = new Point(x, (int)(2 + textSize.Height));
        var ptLine1 = new Point(x, (int)(screenRange.High - textSize.Height));
        // A one-pixel-wide rectangle that covers the drawn line, for hit testing.
        var rect = new Rectangle(ptLine0.X, ptLine0.Y, 1, ptLine1.Y - ptLine0.Y);
        rectangles.Add(rect);

        gpx.DrawLine(linePen, ptLine1, ptLine0);

        // A 12 by 47 tab that hangs from the top of the line toward the right.
        var rect2 = new Rectangle(ptLine0.X, ptLine0.Y, 12, 47);
        rectangles.Add(rect2);

        var textLocation = new Point(rectTimestamp.X, rectTimestamp.Y);
        rectangles.Add(rectTimestamp);
        gpx.DrawRectangle(linePen, rectTimestamp);

        gpx.FillRectangle(lineBrush, rect2);

        gpx.DrawString(str, font, textBrush, textLocation);
        LastDrawnLocation = rectangles;
    }

    protected virtual void Dispose(bool disposing) {
        // A repeated call is a no-op. The finalizer path skips the managed GDI objects.
        if (disposed) {
            return;
        }
        if (disposing) {
            linePen.Dispose();
            font.Dispose();
            lineBrush.Dispose();
            textBrush.Dispose();
        }
        disposed = true;
    }
}
