using Velbebex.Common.Types.Drawing;

// ReSharper disable once CheckNamespace
namespace Converters;

/// <summary>
/// Defines a rectangle shape with floating point numbers, and provides methods for scaling and conversion.
/// </summary>
internal readonly struct Bounds
{
    public Bounds(double left, double top, double width, double height)
    {
        this.X = left;
        this.Y = top;
        this.Width = width;
        this.Height = height;
    }

    public double Y { get; }

    public double X { get; }

    public double Width { get; }

    public double Height { get; }

    public System.Windows.Size Size => new System.Windows.Size(Width, Height);

    public override string ToString()
    {
        return $"X: {X}\r\nY: {Y}\r\nWidth: {Width}\r\nHeight: {Height}";
    }

    /// <summary>
    /// Multiplies position as well as size, so (10, 20, 30, 40) scaled by 2 becomes (20, 40, 60,
    /// 80).
    /// </summary>
    public Bounds Scale(double factor)
    {
        return new Bounds(this.X * factor, this.Y * factor, this.Width * factor, this.Height * factor);
    }

    /// <summary>
    /// Each value is narrowed from double to float, so precision beyond about seven significant
    /// digits is lost.
    /// </summary>
    public Velbebex.Common.Types.Drawing.RectangleF ToRectangleF()
    {
        return new Velbebex.Common.Types.Drawing.RectangleF((float)X, (float)Y, (float)Width, (float)Height);
    }
}
