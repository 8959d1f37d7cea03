/*
 * Holds a signal sample with X used as time and Y as value, tagged with its turning-point type,
 * castable to drawing points and sortable by time or value.
 */
using System.Drawing;
using Velbebex.Numerics;

namespace BrivaVik.Measurements;

public struct TurningPoint
{
    public double X;
    public double Y;
    public TurningPointType Type;

    public static explicit operator PointD(TurningPoint tp) => new(tp.X, tp.Y);
    /// <summary>
    /// Both doubles are narrowed to float, so precision can be lost.
    /// </summary>
    public static explicit operator PointF(TurningPoint tp) => new((float) tp.X, (float) tp.Y);

    public static int ByTimeAsc(TurningPoint tp0, TurningPoint tp1) => tp0.X.CompareTo(tp1.X);
    /// <summary>
    /// The descending comparers swap the arguments rather than negating the ascending result.
    /// </summary>
    public static int ByTimeDesc(TurningPoint tp0, TurningPoint tp1) => tp1.X.CompareTo(tp0.X);
    public static int ByValueAsc(TurningPoint tp0, TurningPoint tp1) => tp0.Y.CompareTo(tp1.Y);
    public static int ByValueDesc(TurningPoint tp0, TurningPoint tp1) => tp1.Y.CompareTo(tp0.Y);

    public TurningPoint(double x, double y, TurningPointType type) : this()
    {
        X = x;
        Y = y;
        Type = type;
    }

    public override string ToString()
    {
        // Builds "Y @ X (Type)" with current-culture number formatting, e.g. Y 2.5 and X 10 give
        // "2.5 @ 10 (" plus the type name and ")".
        var strings = new string[6];
        strings[0] = Y.ToString();
        strings[1] = " @ ";
        strings[2] = X.ToString();
        strings[3] = " (";
        strings[4] = Type.ToString();
        strings[5] = ")";
        return string.Concat(strings);
    }
}
