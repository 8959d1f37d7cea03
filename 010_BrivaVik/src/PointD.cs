/*
 * Double-precision point with explicit conversions to and from System.Drawing Point and PointF,
 * plus a NaN marker, text formatting and comparison methods for sorting.
 */
using System;
using System.Drawing;

namespace BrivaVik
{
    public struct PointD
    {
        public double X;
        public double Y;

        public static explicit operator PointF(PointD p)
        {
            // Narrows each coordinate to float, losing digits beyond float precision.
            return new PointF((float)p.X, (float)p.Y);
        }
        public static explicit operator PointD(PointF p)
        {
            return new PointD(p);
        }

        public static explicit operator PointD(Point p)
        {
            return new PointD(p);
        }
        public static explicit operator Point(PointD p)
        {
            // The int cast truncates toward zero, so (2.7, -2.7) becomes (2, -2).
            return new Point((int)p.X, (int)p.Y);
        }

        public static PointD NaN { get { return new PointD(double.NaN, double.NaN); } }

        public PointD(double x, double y)
        {
            X = x;
            Y = y;
        }
        public PointD(PointD p)
        {
            X = p.X;
            Y = p.Y;
        }

        public PointD(System.Drawing.Point p)
        {
            X = p.X;
            Y = p.Y;
        }

        public PointD(PointF p)
        {
            X = p.X;
            Y = p.Y;
        }

        public override string ToString()
        {
            // The text form is !X;Y!, e.g. (1.5, 2) gives !1.5;2! when the current culture uses a
            // period as decimal separator.
            return '!' + X.ToString() + ';' + Y.ToString() + '!';
        }

        public string ToString(string format)
        {
            return '!' + X.ToString(format) + ';' + Y.ToString(format) + '!';
        }

        /// <summary>
        /// True only at exactly (0, 0); the NaN point is not empty, because NaN never equals 0.
        /// </summary>
        public bool IsEmpty { get { return (X == 0 && Y == 0); } }
        public bool IsNotEmpty { get { return !IsEmpty; } }

        /// <summary>
        /// Comparison methods for sorting, e.g. list.Sort(PointD.Comparisons.ByXAscending). The
        /// descending orders swap the arguments, and double.CompareTo places NaN before every
        /// number.
        /// </summary>
        public static class Comparisons
        {
            public static int ByXAscending(PointD p0, PointD p1)
            {
                return p0.X.CompareTo(p1.X);
            }
            public static int ByXDescending(PointD p0, PointD p1)
            {
                return p1.X.CompareTo(p0.X);
            }

            public static int ByYAscending(PointD p0, PointD p1)
            {
                return p0.Y.CompareTo(p1.Y);
            }
            public static int ByYDescending(PointD p0, PointD p1)
            {
                return p1.Y.CompareTo(p0.Y);
            }
        }
    }
}
