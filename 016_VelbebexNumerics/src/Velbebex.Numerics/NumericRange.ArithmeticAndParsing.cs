using System;
using System.Globalization;

namespace Velbebex.Numerics;

public readonly partial struct NumericRange<T>
{
    /// <summary>
    /// Start and end are not ordered. With start &gt; end, Contains is always false and Length is
    /// negative for signed T.
    /// </summary>
    public NumericRange(T start, T end)
    {
        _start = start;
        _end = end;
    }

    /// <summary>End − Start.</summary>
    public T Length => GenericMath<T>.Subtract(_end, _start);

    /// <summary>True when Start ≤ <paramref name="value"/> ≤ End.</summary>
    public bool Contains(T value)
    {
        // Both bounds are inclusive, so (2, 5) contains 2 and 5.
        return value.CompareTo(_start) >= 0 && value.CompareTo(_end) <= 0;
    }

    public bool Equals(NumericRange<T> other)
    {
        return _start.Equals(other._start) && _end.Equals(other._end);
    }

    public static NumericRange<T> operator +(NumericRange<T> range, T value)
    {
        return new NumericRange<T>(GenericMath<T>.Add(range._start, value), GenericMath<T>.Add(range._end, value));
    }

    public static NumericRange<T> operator -(NumericRange<T> range, T value)
    {
        return new NumericRange<T>(GenericMath<T>.Subtract(range._start, value), GenericMath<T>.Subtract(range._end, value));
    }

    /// <summary>
    /// Both ends are scaled, so a negative factor reverses the order: (1, 3) * -2 gives (-2, -6).
    /// </summary>
    public static NumericRange<T> operator *(NumericRange<T> range, T value)
    {
        return new NumericRange<T>(GenericMath<T>.Multiply(range._start, value), GenericMath<T>.Multiply(range._end, value));
    }

    public static NumericRange<T> operator /(NumericRange<T> range, T value)
    {
        return new NumericRange<T>(GenericMath<T>.Divide(range._start, value), GenericMath<T>.Divide(range._end, value));
    }

    /// <summary>Parses the text <see cref="ToString(string?, IFormatProvider?)"/> writes: "start{list separator} end".</summary>
    public static bool TryParse(string? s, IFormatProvider? provider, out NumericRange<T> result)
    {
        result = default;
        if (s is null)
        {
            return false;
        }

        // A provider that is not a CultureInfo still parses the numbers, but the separator comes
        // from the current culture. The text must split into exactly two parts, and Trim drops the
        // space written after the separator. A number that contains the separator splits into more
        // parts and fails.
        var culture = provider as CultureInfo ?? CultureInfo.CurrentCulture;
        var parts = s.Split(new[] { culture.TextInfo.ListSeparator }, StringSplitOptions.None);
        if (parts.Length != 2
            || !GenericMath<T>.TryParse(parts[0].Trim(), GenericMath<T>.NumberStyle, provider ?? culture, out T start)
            || !GenericMath<T>.TryParse(parts[1].Trim(), GenericMath<T>.NumberStyle, provider ?? culture, out T end))
        {
            return false;
        }

        result = new NumericRange<T>(start, end);
        return true;
    }
}
