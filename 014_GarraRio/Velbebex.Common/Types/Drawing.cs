/*
 * Small value types for points, sizes, rectangles and ARGB colours in pixel space, so view-model
 * code can do layout arithmetic without a UI toolkit. Integer and float types come in pairs. Point
 * and Size widen implicitly to their float forms, and Size offers rounding helpers for the way
 * back. Every geometry type is a mutable struct with value equality over all of its components.
 * Rectangle edges are half-open: Right and Bottom lie just outside the area. Color is read-only
 * and packs its channels into one 32-bit word.
 */
using System;

namespace Velbebex.Common.Types.Drawing
{
    /// <summary>A point of whole pixels (the view-models' own type, free of any UI toolkit).</summary>
    public struct Point : IEquatable<Point>
    {
        /// <summary>
        /// Empty is the default value (0,0), so IsEmpty is true for it and for any point built at
        /// the origin.
        /// </summary>
        public static readonly Point Empty = new Point();

        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; set; }

        public int Y { get; set; }

        public bool IsEmpty => X == 0 && Y == 0;

        /// <summary>
        /// Offset mutates this instance. Called on a copy, such as a Point read from
        /// Rectangle.Location, it changes only that copy.
        /// </summary>
        public void Offset(int dx, int dy)
        {
            X += dx;
            Y += dy;
        }

        public bool Equals(Point other) => X == other.X && Y == other.Y;

        public override bool Equals(object obj) => obj is Point other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(X, Y);

        public static bool operator ==(Point left, Point right) => left.Equals(right);

        public static bool operator !=(Point left, Point right) => !left.Equals(right);

        /// <summary>
        /// Every int converts to float, so widening is implicit, though ints beyond 2^24 in
        /// magnitude lose their low bits.
        /// </summary>
        public static implicit operator PointF(Point point) => new PointF(point.X, point.Y);

        /// <summary>
        /// The doubled braces emit literal braces, so (3,4) prints as {X=3,Y=4}.
        /// </summary>
        public override string ToString() => $"{{X={X},Y={Y}}}";
    }

    public struct PointF : IEquatable<PointF>
    {
        public static readonly PointF Empty = new PointF();

        public PointF(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; set; }

        public float Y { get; set; }

        /// <summary>
        /// IsEmpty uses the float == operator, so a -0 component still counts as zero here.
        /// </summary>
        public bool IsEmpty => X == 0f && Y == 0f;

        /// <summary>
        /// float.Equals treats NaN as equal to NaN, so points holding NaN compare equal through ==
        /// as well, unlike the raw float operator.
        /// </summary>
        public bool Equals(PointF other) => X.Equals(other.X) && Y.Equals(other.Y);

        public override bool Equals(object obj) => obj is PointF other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(X, Y);

        public static bool operator ==(PointF left, PointF right) => left.Equals(right);

        public static bool operator !=(PointF left, PointF right) => !left.Equals(right);

        public override string ToString() => $"{{X={X},Y={Y}}}";
    }

    public struct Size : IEquatable<Size>
    {
        public static readonly Size Empty = new Size();

        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; set; }

        public int Height { get; set; }

        public bool IsEmpty => Width == 0 && Height == 0;

        /// <summary>
        /// Ceiling rounds each side toward positive infinity: 1.2 becomes 2 and -1.2 becomes -1.
        /// </summary>
        public static Size Ceiling(SizeF value) => new Size((int)Math.Ceiling(value.Width), (int)Math.Ceiling(value.Height));

        /// <summary>
        /// Math.Round without a mode rounds halves to even: 2.5 becomes 2 and 3.5 becomes 4.
        /// </summary>
        public static Size Round(SizeF value) => new Size((int)Math.Round(value.Width), (int)Math.Round(value.Height));

        /// <summary>
        /// The cast drops the fraction toward zero: 1.7 becomes 1 and -1.7 becomes -1.
        /// </summary>
        public static Size Truncate(SizeF value) => new Size((int)value.Width, (int)value.Height);

        public bool Equals(Size other) => Width == other.Width && Height == other.Height;

        public override bool Equals(object obj) => obj is Size other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(Width, Height);

        public static bool operator ==(Size left, Size right) => left.Equals(right);

        public static bool operator !=(Size left, Size right) => !left.Equals(right);

        /// <summary>
        /// Widening to SizeF is implicit. Going back needs Ceiling, Round or Truncate.
        /// </summary>
        public static implicit operator SizeF(Size size) => new SizeF(size.Width, size.Height);

        public override string ToString() => $"{{Width={Width}, Height={Height}}}";
    }

    public struct SizeF : IEquatable<SizeF>
    {
        public static readonly SizeF Empty = new SizeF();

        public SizeF(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public float Width { get; set; }

        public float Height { get; set; }

        public bool IsEmpty => Width == 0f && Height == 0f;

        public bool Equals(SizeF other) => Width.Equals(other.Width) && Height.Equals(other.Height);

        public override bool Equals(object obj) => obj is SizeF other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(Width, Height);

        public static bool operator ==(SizeF left, SizeF right) => left.Equals(right);

        public static bool operator !=(SizeF left, SizeF right) => !left.Equals(right);

        public override string ToString() => $"{{Width={Width}, Height={Height}}}";
    }

    public struct Rectangle : IEquatable<Rectangle>
    {
        public static readonly Rectangle Empty = new Rectangle();

        public Rectangle(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public Rectangle(Point location, Size size)
            : this(location.X, location.Y, size.Width, size.Height)
        {
        }

        public int X { get; set; }

        public int Y { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public int Left => X;

        public int Top => Y;

        /// <summary>
        /// Right and Bottom are exclusive. A rectangle at X 0 with Width 10 covers columns 0 to 9,
        /// and its Right is 10.
        /// </summary>
        public int Right => X + Width;

        public int Bottom => Y + Height;

        public Point Location
        {
            // The getters return fresh structs. Assign a whole value back through the setter,
            // because calling Offset on the returned point changes only that copy.
            get => new Point(X, Y);
            set
            {
                X = value.X;
                Y = value.Y;
            }
        }

        public Size Size
        {
            get => new Size(Width, Height);
            set
            {
                Width = value.Width;
                Height = value.Height;
            }
        }

        public Point TopLeft => new Point(X, Y);

        /// <summary>
        /// This is true only when all four fields are zero, so a zero-width rectangle at a nonzero
        /// position is not empty. RectangleF.IsEmpty instead tests for a non-positive width or
        /// height.
        /// </summary>
        public bool IsEmpty => X == 0 && Y == 0 && Width == 0 && Height == 0;

        /// <summary>
        /// The test is half-open. For (0,0,10,5), the point (9,4) is inside, while (10,0) and (0,5)
        /// are not.
        /// </summary>
        public bool Contains(int x, int y) => x >= X && x < Right && y >= Y && y < Bottom;

        public bool Contains(Point point) => Contains(point.X, point.Y);

        /// <summary>
        /// The comparisons are strict, so rectangles that only share an edge do not intersect, and
        /// a rectangle of zero width or height intersects nothing.
        /// </summary>
        public bool IntersectsWith(Rectangle other) => other.X < Right && X < other.Right && other.Y < Bottom && Y < other.Bottom;

        public static Rectangle Intersect(Rectangle a, Rectangle b)
        {
            var left = Math.Max(a.X, b.X);
            var top = Math.Max(a.Y, b.Y);
            var right = Math.Min(a.Right, b.Right);
            var bottom = Math.Min(a.Bottom, b.Bottom);
            // Touching edges give right == left, which passes the >= test and yields a zero-width
            // rectangle on the shared edge; only disjoint inputs yield Empty. Example: (0,0,10,10)
            // and (5,5,10,10) give (5,5,5,5).
            return right >= left && bottom >= top ? new Rectangle(left, top, right - left, bottom - top) : Empty;
        }

        public void Offset(int dx, int dy)
        {
            X += dx;
            Y += dy;
        }

        public bool Equals(Rectangle other) => X == other.X && Y == other.Y && Width == other.Width && Height == other.Height;

        public override bool Equals(object obj) => obj is Rectangle other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(X, Y, Width, Height);

        public static bool operator ==(Rectangle left, Rectangle right) => left.Equals(right);

        public static bool operator !=(Rectangle left, Rectangle right) => !left.Equals(right);

        public override string ToString() => $"{{X={X},Y={Y},Width={Width},Height={Height}}}";
    }

    public struct RectangleF : IEquatable<RectangleF>
    {
        public static readonly RectangleF Empty = new RectangleF();

        public RectangleF(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public RectangleF(PointF location, SizeF size)
            : this(location.X, location.Y, size.Width, size.Height)
        {
        }

        public float X { get; set; }

        public float Y { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }

        public float Left => X;

        public float Top => Y;

        public float Right => X + Width;

        public float Bottom => Y + Height;

        /// <summary>
        /// Location and Size are read-only here, unlike on Rectangle, so change X, Y, Width and
        /// Height one by one.
        /// </summary>
        public PointF Location => new PointF(X, Y);

        public SizeF Size => new SizeF(Width, Height);

        /// <summary>
        /// Any width or height at or below zero counts as empty, whatever the position.
        /// </summary>
        public bool IsEmpty => Width <= 0f || Height <= 0f;

        public bool Contains(float x, float y) => x >= X && x < Right && y >= Y && y < Bottom;

        public bool Contains(PointF point) => Contains(point.X, point.Y);

        public bool IntersectsWith(RectangleF other) => other.X < Right && X < other.Right && other.Y < Bottom && Y < other.Bottom;

        public bool Equals(RectangleF other) => X.Equals(other.X) && Y.Equals(other.Y) && Width.Equals(other.Width) && Height.Equals(other.Height);

        public override bool Equals(object obj) => obj is RectangleF other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(X, Y, Width, Height);

        public static bool operator ==(RectangleF left, RectangleF right) => left.Equals(right);

        public static bool operator !=(RectangleF left, RectangleF right) => !left.Equals(right);

        public override string ToString() => $"{{X={X},Y={Y},Width={Width},Height={Height}}}";
    }

    /// <summary>An ARGB colour.</summary>
    public readonly struct Color : IEquatable<Color>
    {
        /// <summary>
        /// argb holds alpha in the top byte, then red, green and blue, so opaque red is 0xFFFF0000.
        /// </summary>
        private readonly uint argb;
        /// <summary>
        /// known is false only in default(Color). This is how Empty differs from the transparent
        /// black that FromArgb(0) builds.
        /// </summary>
        private readonly bool known;

        private Color(uint argb)
        {
            this.argb = argb;
            known = true;
        }

        public static Color Empty => default;

        /// <summary>
        /// The named colours build a new value on each read. Transparent is white with alpha 0,
        /// that is 0x00FFFFFF.
        /// </summary>
        public static Color Transparent => FromArgb(0, 255, 255, 255);

        public static Color Black => FromArgb(255, 0, 0, 0);

        public static Color White => FromArgb(255, 255, 255, 255);

        public static Color Red => FromArgb(255, 255, 0, 0);

        public static Color Gray => FromArgb(255, 128, 128, 128);

        /// <summary>
        /// Each channel shifts its byte down, and the byte cast drops the higher bits.
        /// </summary>
        public byte A => (byte)(argb >> 24);

        public byte R => (byte)(argb >> 16);

        public byte G => (byte)(argb >> 8);

        public byte B => (byte)argb;

        public bool IsEmpty => !known;

        /// <summary>
        /// The unchecked cast keeps the bit pattern, so -1 becomes 0xFFFFFFFF, opaque white.
        /// </summary>
        public static Color FromArgb(int argb) => new Color(unchecked((uint)argb));

        /// <summary>
        /// Each argument is cast to byte, keeping its low 8 bits in the default unchecked context.
        /// So 256 becomes 0 and -1 becomes 255, rather than being rejected.
        /// </summary>
        public static Color FromArgb(int alpha, int red, int green, int blue) =>
            new Color(((uint)(byte)alpha << 24) | ((uint)(byte)red << 16) | ((uint)(byte)green << 8) | (byte)blue);

        public static Color FromArgb(int red, int green, int blue) => FromArgb(255, red, green, blue);

        /// <summary>
        /// Only alpha is replaced. An Empty base contributes zero channels, and the result is a
        /// known colour.
        /// </summary>
        public static Color FromArgb(int alpha, Color baseColor) => FromArgb(alpha, baseColor.R, baseColor.G, baseColor.B);

        public int ToArgb() => unchecked((int)argb);

        /// <summary>
        /// Equality includes known, so Empty never equals FromArgb(0,0,0,0), although both hold
        /// zero bits.
        /// </summary>
        public bool Equals(Color other) => argb == other.argb && known == other.known;

        public override bool Equals(object obj) => obj is Color other && Equals(other);

        /// <summary>
        /// The hash ignores known, so Empty and transparent black share a hash. That stays
        /// consistent with Equals.
        /// </summary>
        public override int GetHashCode() => (int)argb;

        public static bool operator ==(Color left, Color right) => left.Equals(right);

        public static bool operator !=(Color left, Color right) => !left.Equals(right);

        /// <summary>
        /// X8 prints all eight hex digits in ARGB order, for example #FFFF0000 for Red.
        /// </summary>
        public override string ToString() => IsEmpty ? "Color [Empty]" : $"#{argb:X8}";
    }
}
