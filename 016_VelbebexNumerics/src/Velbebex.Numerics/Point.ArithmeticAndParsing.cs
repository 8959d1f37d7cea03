using System;
using System.Globalization;

namespace Velbebex.Numerics;

public readonly partial struct Point<T>
{
    /// <summary>
    /// Each component is compared exactly with Equals.
    /// </summary>
    public bool Equals(Point<T> other)
    {
        return _x.Equals(other._x) && _y.Equals(other._y);
    }

    /// <summary>
    /// The scalar operators apply the same value to x and y, so (1, 2) + 3 gives (4, 5).
    /// </summary>
    public static Point<T> operator +(Point<T> point, T value)
    {
        return new Point<T>(GenericMath<T>.Add(point._x, value), GenericMath<T>.Add(point._y, value));
    }

    public static Point<T> operator -(Point<T> point, T value)
    {
        return new Point<T>(GenericMath<T>.Subtract(point._x, value), GenericMath<T>.Subtract(point._y, value));
    }

    public static Point<T> operator *(Point<T> point, T value)
    {
        return new Point<T>(GenericMath<T>.Multiply(point._x, value), GenericMath<T>.Multiply(point._y, value));
    }

    public static Point<T> operator /(Point<T> point, T value)
    {
        return new Point<T>(GenericMath<T>.Divide(point._x, value), GenericMath<T>.Divide(point._y, value));
    }

    /// <summary>Parses the text <see cref="ToString(string, IFormatProvider)"/> writes: "x{list separator} y".</summary>
    public static bool TryParse(string? s, IFormatProvider? provider, out Point<T> result)
    {
        result = default;
        if (s is null)
        {
            return false;
        }

        // This follows NumericRange parsing: the separator comes from the culture, there must be
        // exactly two trimmed parts, and a non-CultureInfo provider still parses the numbers.
        var culture = provider as CultureInfo ?? CultureInfo.CurrentCulture;
        var parts = s.Split(new[] { culture.TextInfo.ListSeparator }, StringSplitOptions.None);
        if (parts.Length != 2
            || !GenericMath<T>.TryParse(parts[0].Trim(), GenericMath<T>.NumberStyle, provider ?? culture, out T x)
            || !GenericMath<T>.TryParse(parts[1].Trim(), GenericMath<T>.NumberStyle, provider ?? culture, out T y))
        {
            return false;
        }

        result = new Point<T>(x, y);
        return true;
    }
}
