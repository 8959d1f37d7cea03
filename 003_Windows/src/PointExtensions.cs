/*
 * Converts points between the generic Numerics point types and System.Drawing points, both ways,
 * copying X and Y unchanged.
 */
using System.Drawing;

namespace Velbebex.Windows;

public static class PointExtensions
{
    /// <summary>
    /// The coordinate type picks the overload: int maps to Point and float maps to PointF.
    /// </summary>
    public static Point AsGdiPoint(this Numerics.Point<int> point) => new Point(point.X, point.Y);
    public static PointF AsGdiPoint(this Numerics.Point<float> point) => new PointF(point.X, point.Y);

    public static Numerics.Point<int> AsGenericPoint(this Point point) => new Numerics.Point<int>(point.X, point.Y);
    public static Numerics.Point<float> AsGenericPoint(this PointF point) => new Numerics.Point<float>(point.X, point.Y);

}
