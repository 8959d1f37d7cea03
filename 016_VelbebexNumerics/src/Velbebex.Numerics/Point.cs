using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Numerics;
using System.Runtime.Versioning;

namespace Velbebex.Numerics;

[Serializable]
public readonly partial struct Point<T> 
: IEquatable<Point<T>>,
IEqualityOperators<Point<T>, Point<T>, bool>, IAdditionOperators<Point<T>, T, Point<T>>, ISubtractionOperators<Point<T>, T, Point<T>>,
IDivisionOperators<Point<T>, T, Point<T>>, IMultiplyOperators<Point<T>, T, Point<T>>, IParsable<Point<T>>, IFormattable
where T : struct, IComparable<T>, IEquatable<T>, IFormattable, IConvertible
{
    private readonly T _x;
    private readonly T _y;

    /// <summary>
    /// Both coordinates are stored as given, and no ordering rule links X and Y.
    /// </summary>
    [SetsRequiredMembers]
    public Point(T x, T y)
    {
        _x = x;
        _y = y;
    }

    /// <summary>
    /// Copies both coordinates, so the new point equals the given one field for field.
    /// </summary>
    [SetsRequiredMembers]
    public Point(Point<T> point)
    {
        _x = point.X;
        _y = point.Y;
    }

    public T X
    {
        get
        {
            return _x;
        }
    }

    public T Y
    {
        get
        {
            return _y;
        }
    }

    /// <summary>
    /// Evaluates whether the points describe the same location.
    /// </summary>
    /// <param name="left">The left side of the comparison, normally on the left side of the equal sign.</param>
    /// <param name="right">The right side of the comparison, normally on the right side of the equal sign.</param>
    /// <returns><c>True</c> if both are the same point; <c>false</c> otherwise.</returns>
    public static bool operator ==(Point<T> left, Point<T> right)
    {
        return left.Equals(right);
    }

    /// <summary>
    /// Evaluates whether the points do NOT describe the same location.
    /// </summary>
    /// <param name="left">The left side of the comparison, normally on the left side of the equal sign.</param>
    /// <param name="right">The right side of the comparison, normally on the right side of the equal sign.</param>
    /// <returns><c>True</c> if the points differ; <c>false</c> otherwise.</returns>
    public static bool operator !=(Point<T> left, Point<T> right)
    {
        return left.Equals(right) == false;
    }

    /// <summary>
    /// Parses the string to create a new <see cref="Point{T}"/>.
    /// </summary>
    /// <param name="s">The string to parse.</param>
    /// <param name="provider">A provider for parsing.</param>
    /// <returns>The new instance, if the parsing succeeds.</returns>
    /// <exception cref="ArgumentException">Thrown when the provided string cannot be parsed.</exception>
    public static Point<T> Parse(string s, IFormatProvider provider)
    {
        // On failure this throws ArgumentException naming T and quoting s, rather than returning a
        // default point.
        if (TryParse(s, provider, out Point<T> point))
        {
            return point;
        }

        throw new ArgumentException($"{typeof(T).Name}.TryParse(\"{s}\") failed to convert input into a {nameof(Point<T>)} instance.", nameof(s));
    }

    public override bool Equals(object? obj)
    {
        // Null, other types and points of another T are never equal to this point.
        if (obj is Point<T> otherPoint)
        {
            return Equals(otherPoint);
        }

        return false;
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(X, Y);
    }

    public override string ToString()
    {
        return ToString(null, null);
    }

    /// <summary>
    /// Separator rule as in NumericRange: the current culture unless formatProvider is a
    /// CultureInfo. With ',' as separator, (3, 4) prints "3, 4".
    /// </summary>
    public string ToString(string format, IFormatProvider formatProvider)
    {
        string listSeparator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
        if (formatProvider is CultureInfo ci)
        {
            listSeparator = ci.TextInfo.ListSeparator;
        }

        return $"{X.ToString(format, formatProvider)}{listSeparator} {Y.ToString(format, formatProvider)}";
    }
}

/// <summary>
/// Compares X only. Points sharing X compare as 0 regardless of Y, so a sort by this comparer
/// leaves their Y order unspecified.
/// </summary>
public class PointXComparer<T> : IComparer<Point<T>>
where T:struct, IComparable<T>, IEquatable<T>, IFormattable, IConvertible
{
    public int Compare(Point<T> left, Point<T> right)
    { 
        return left.X.CompareTo(right.X);
    }
}
/// <summary>
/// Compares Y only, and ties on Y compare as 0 regardless of X.
/// </summary>
public class PointYComparer<T> : IComparer<Point<T>>
where T : struct, IComparable<T>, IEquatable<T>, IFormattable, IConvertible
{
    public int Compare(Point<T> left, Point<T> right)
    {
        return left.Y.CompareTo(right.Y);
    }
}
