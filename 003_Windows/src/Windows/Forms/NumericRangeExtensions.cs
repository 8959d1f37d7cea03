/*
 * Turns a Rectangle or RectangleF into a NumericRange that spans its horizontal or vertical
 * extent.
 */
using System.Drawing;
using Velbebex.Numerics;

namespace Velbebex.Windows.Forms;

public static class NumericRangeExtensions
{
    /// <summary>
    /// A rectangle at X 10 with width 30 gives the range 10 to 40, because Right equals Left plus
    /// Width.
    /// </summary>
    public static NumericRange<int> XAxisRange(this Rectangle rect)
    {
        return new NumericRange<int>(rect.Left, rect.Right);
    }

    public static NumericRange<int> YAxisRange(this Rectangle rect)
    {
        return new NumericRange<int>(rect.Top, rect.Bottom);
    }

    public static NumericRange<float> XAxisRange(this RectangleF rect)
    {
        return new NumericRange<float>(rect.Left, rect.Right);
    }

    public static NumericRange<float> YAxisRange(this RectangleF rect)
    {
        return new NumericRange<float>(rect.Top, rect.Bottom);
    }
}
