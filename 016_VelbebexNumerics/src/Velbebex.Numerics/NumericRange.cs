using System;
using System.Collections.Generic;
using System.Globalization;
using System.Numerics;

namespace Velbebex.Numerics;

[Serializable]
public readonly partial struct NumericRange<T> 
: IEquatable<NumericRange<T>>,
IEqualityOperators<NumericRange<T>, NumericRange<T>, bool>, IAdditionOperators<NumericRange<T>, T, NumericRange<T>>,
ISubtractionOperators<NumericRange<T>, T, NumericRange<T>>, IDivisionOperators<NumericRange<T>, T, NumericRange<T>>,
IMultiplyOperators<NumericRange<T>, T, NumericRange<T>>, IParsable<NumericRange<T>>, IFormattable
where T : struct, IComparable<T>, IEquatable<T>, IFormattable, IConvertible
{
    private readonly T _start;
    private readonly T _end;

    public T Start
    {
        get
        {
            return _start;
        }
    }

    public T End
    {
        get
        {
            return _end;
        }
    }

    public static bool operator ==(NumericRange<T> range1, NumericRange<T> range2)
    {
        return range1.Equals(range2);
    }

    public static bool operator !=(NumericRange<T> range1, NumericRange<T> range2)
    {
        return !range1.Equals(range2);
    }

    /// <summary>
    /// Throws ArgumentException quoting the input whenever TryParse fails. A null provider is
    /// passed on to TryParse as it is.
    /// </summary>
    public static NumericRange<T> Parse(string s, IFormatProvider? provider = null)
    {
        if(TryParse(s, provider, out NumericRange<T> range))
        {
            return range;
        }

        throw new ArgumentException($".TryParse(\"{s}\") failed to convert input into a {typeof(T).Name} range.", nameof(s));
    }

    public override bool Equals(object? obj)
    {
        // Null, other types and ranges of another T are never equal to this range.
        if (obj is NumericRange<T> otherRange)
        {
            return Equals(otherRange);
        }

        return false;
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(Start, End);
    }

    /// <summary>
    /// Determines whether the specified range intersects with the current instance.
    /// </summary>
    /// <remarks>This method uses the <see cref="Contains(T)"/> method internally to determine
    /// whether the start or the end of the specified range lies within the current instance,
    /// or the start of the current instance lies within the specified range.</remarks>
    /// <param name="range">The range to check for intersection.</param>
    /// <returns> <see langword="true"/> if the specified range intersects with the current instance;  otherwise, <see
    /// langword="false"/>.</returns>
    public bool Intersects(NumericRange<T> range)
    {
        // The third check catches a range that wholly encloses this one. [5, 10] contains neither
        // end of [0, 20], but 5 lies inside [0, 20].
        return Contains(range.Start) || Contains(range.End) || range.Contains(Start);
    }

    public override string ToString()
    {
        return ToString(null, null);
    }

    public string ToString(string? format, IFormatProvider? formatProvider)
    {
        // The separator follows the current culture unless formatProvider is itself a CultureInfo.
        // A NumberFormatInfo still formats the numbers but leaves the separator to the current
        // culture. With ',' as separator, a range from 1 to 5 prints "1, 5".
        string listSeparator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
        if(formatProvider is CultureInfo ci)
        {
            listSeparator = ci.TextInfo.ListSeparator;
        }

        return $"{Start.ToString(format, formatProvider)}{listSeparator} {End.ToString(format, formatProvider)}";
    }


}

/// <summary>
/// Orders by End alone. Ranges sharing an End compare as 0 whatever their starts, so their relative
/// order after a sort is not fixed here.
/// </summary>
public class NumericRangeEndComparer<T> : IComparer<NumericRange<T>>
where T : struct, IComparable<T>, IEquatable<T>, IFormattable, IConvertible
{
    public int Compare(NumericRange<T> left, NumericRange<T> right)
    {
        return left.End.CompareTo(right.End);
    }
}

/// <summary>
/// Relies on Length alone, so ranges of equal length compare as 0 even when they lie apart.
/// </summary>
public class NumericRangeLengthComparer<T> : IComparer<NumericRange<T>>
where T : struct, IComparable<T>, IEquatable<T>, IFormattable, IConvertible
{
    public int Compare(NumericRange<T> left, NumericRange<T> right)
    {
        return left.Length.CompareTo(right.Length);
    }
}

/// <summary>
/// Orders by Start alone, and ties on Start compare as 0 whatever the ends.
/// </summary>
public class NumericRangeStartComparer<T> : IComparer<NumericRange<T>>
where T : struct, IComparable<T>, IEquatable<T>, IFormattable, IConvertible
{
    public int Compare(NumericRange<T> left, NumericRange<T> right)
    {
        return left.Start.CompareTo(right.Start);
    }
}
