/*
 * Draws a chart marker as a thin filled vertical bar at one value on the horizontal axis, spanning
 * the vertical range taken from the base class when the marker is built. The marker keeps its own
 * pen and brush made from its color, and SetForeColor replaces both and also pushes the color to
 * the base. Painting is skipped while the marker is hidden or its value is NaN.
 */
using BrivaVik.Controls;
using BrivaVik.Ranges;
using System;
using System.Drawing;
using System.Windows.Forms;

internal sealed class SelectionMarker : VerticalLine, IVisible, IDisposable
{
    private double dbValue;
    private readonly RangeD axisRange;
    private bool disposed;
    private Pen pen;
    private SolidBrush brush;
    private bool visible;
    private Color foreColor;

    /// <summary>A marker at <paramref name="dbValue"/> on the time axis.</summary>
    public SelectionMarker(double dbValue) : base(dbValue)
    {
        this.dbValue = dbValue;
        // The vertical extent is read once here, so every bar is drawn against this range.
        this.axisRange = this.rangeY;
        this.foreColor = base.foreColor;
        this.pen = new Pen(this.foreColor);
        this.brush = new SolidBrush(this.foreColor);
        this.visible = true;
    }

    public bool Visible
    {
        get
        {
            return this.visible;
        }
        set
        {
            this.visible = value;
        }
    }

    public Color GetForeColor()
    {
        return this.foreColor;
    }

    public void SetForeColor(Color foreColor)
    {
        // The old pen and brush are disposed before new ones are made, so repeated color changes
        // do not leave graphics handles behind.
        this.pen.Dispose();
        this.brush.Dispose();
        base.foreColor = this.foreColor = foreColor;
        this.pen = new Pen(this.foreColor);
        this.brush = new SolidBrush(this.foreColor);
    }

    public void SetDbValue(double dbValue)
    {
        this.dbValue = dbValue;
    }

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected override void OnPaint(PaintEventArgs args, MarkerScreenArgs margs)
    {
        if (this.Visible)
        {
            // NaN marks a marker with no position, so nothing is drawn.
            if (!double.IsNaN(this.dbValue))
            {
                int num = margs.FromSignalX(this.dbValue);
                RangeI range = margs.FromSignalY(this.axisRange);
                // The bar is 2 pixels wide and ends at the value's pixel column: if the value maps
                // to x = 100, columns 98 and 99 are filled.
                args.Graphics.FillRectangle(this.brush, num - 2, range.Low, 2, range.High);
            }
        }
    }

    private void Dispose(bool disposing)
    {
        // A second Dispose call does nothing, so the pen and brush are released only once.
        if (this.disposed)
        {
            return;
        }
        if (disposing)
        {
            this.pen.Dispose();
            this.brush.Dispose();
        }
        this.disposed = true;
    }
}
