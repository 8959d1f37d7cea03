using Velbebex.Numerics;
using BrivaVik.Ranges;

namespace TorleLia;

/// <summary>
/// Extension methods to translate between <see cref="NumericRange{T}"/> and BrivaVik
/// range objects.
/// </summary>
public static class NumericRangeExtensions
{
    /// <summary>
    /// Gets an BrivaVik <see cref="RangeB"/> that is equivalent to the specified
    /// <see cref="NumericRange{T}"/>.
    /// </summary>
    /// <param name="range">The <see cref="NumericRange{T}"/> to get the equivalent of.</param>
    /// <returns>An BrivaVik <see cref="RangeB"/> that is equivalent to the specified
    /// <see cref="NumericRange{T}"/>.</returns>
    public static RangeB ToBrivaVikRange(this NumericRange<byte> range) => new(
        byte.CreateChecked(range.Start),
        byte.CreateChecked(range.End));

    /// <summary>
    /// Gets an BrivaVik <see cref="RangeSB"/> that is equivalent to the specified
    /// <see cref="NumericRange{T}"/>.
    /// </summary>
    /// <param name="range">The <see cref="NumericRange{T}"/> to get the equivalent of.</param>
    /// <returns>An BrivaVik <see cref="RangeSB"/> that is equivalent to the specified
    /// <see cref="NumericRange{T}"/>.</returns>
    public static RangeSB ToBrivaVikRange(this NumericRange<sbyte> range) => new(
        sbyte.CreateChecked(range.Start),
        sbyte.CreateChecked(range.End));

    /// <summary>
    /// Gets an BrivaVik <see cref="RangeS"/> that is equivalent to the specified
    /// <see cref="NumericRange{T}"/>.
    /// </summary>
    /// <param name="range">The <see cref="NumericRange{T}"/> to get the equivalent of.</param>
    /// <returns>An BrivaVik <see cref="RangeS"/> that is equivalent to the specified
    /// <see cref="NumericRange{T}"/>.</returns>
    public static RangeS ToBrivaVikRange(this NumericRange<short> range) => new(
        short.CreateChecked(range.Start),
        short.CreateChecked(range.End));

    /// <summary>
    /// Gets an BrivaVik <see cref="RangeUS"/> that is equivalent to the specified
    /// <see cref="NumericRange{T}"/>.
    /// </summary>
    /// <param name="range">The <see cref="NumericRange{T}"/> to get the equivalent of.</param>
    /// <returns>An BrivaVik <see cref="RangeUS"/> that is equivalent to the specified
    /// <see cref="NumericRange{T}"/>.</returns>
    public static RangeUS ToBrivaVikRange(this NumericRange<ushort> range) => new(
        ushort.CreateChecked(range.Start),
        ushort.CreateChecked(range.End));

    /// <summary>
    /// Gets an BrivaVik <see cref="RangeI"/> that is equivalent to the specified
    /// <see cref="NumericRange{T}"/>.
    /// </summary>
    /// <param name="range">The <see cref="NumericRange{T}"/> to get the equivalent of.</param>
    /// <returns>An BrivaVik <see cref="RangeI"/> that is equivalent to the specified
    /// <see cref="NumericRange{T}"/>.</returns>
    public static RangeI ToBrivaVikRange(this NumericRange<int> range) => new(
        int.CreateChecked(range.Start),
        int.CreateChecked(range.End));

    /// <summary>
    /// Gets an BrivaVik <see cref="RangeL"/> that is equivalent to the specified
    /// <see cref="NumericRange{T}"/>.
    /// </summary>
    /// <param name="range">The <see cref="NumericRange{T}"/> to get the equivalent of.</param>
    /// <returns>An BrivaVik <see cref="RangeL"/> that is equivalent to the specified
    /// <see cref="NumericRange{T}"/>.</returns>
    public static RangeL ToBrivaVikRange(this NumericRange<long> range) => new(
        long.CreateChecked(range.Start),
        long.CreateChecked(range.End));

    /// <summary>
    /// Gets an BrivaVik <see cref="RangeF"/> that is equivalent to the specified
    /// <see cref="NumericRange{T}"/>.
    /// </summary>
    /// <param name="range">The <see cref="NumericRange{T}"/> to get the equivalent of.</param>
    /// <returns>An BrivaVik <see cref="RangeF"/> that is equivalent to the specified
    /// <see cref="NumericRange{T}"/>.</returns>
    public static RangeF ToBrivaVikRange(this NumericRange<float> range) => new(
        float.CreateChecked(range.Start),
        float.CreateChecked(range.End));

    /// <summary>
    /// Gets an BrivaVik <see cref="RangeD"/> that is equivalent to the specified
    /// <see cref="NumericRange{T}"/>.
    /// </summary>
    /// <param name="range">The <see cref="NumericRange{T}"/> to get the equivalent of.</param>
    /// <returns>An BrivaVik <see cref="RangeD"/> that is equivalent to the specified
    /// <see cref="NumericRange{T}"/>.</returns>
    public static RangeD ToBrivaVikRange(this NumericRange<double> range) => new(
        double.CreateChecked(range.Start),
        double.CreateChecked(range.End));

    /// <summary>
    /// Gets an BrivaVik <see cref="RangeD"/> that is equivalent to the specified
    /// nullable <see cref="NumericRange{T}"/>.
    /// </summary>
    /// <param name="range">The <see cref="NumericRange{T}"/> to get the equivalent of.</param>
    /// <returns>An BrivaVik <see cref="RangeD"/> that is equivalent to the specified
    /// <see cref="NumericRange{T}"/>. If the argument is <see langword="null"/>, then
    /// this method returns <see langword="null"/>.</returns>
    public static RangeD? ToBrivaVikRange(this NumericRange<double>? range) => range==null
        ? null
        : new(double.CreateChecked(range.Value.Start), double.CreateChecked(range.Value.End));

    /// <summary>
    /// Gets a <see cref="NumericRange{T}"/> that is equivalent to the specified
    /// <see cref="RangeB"/>.
    /// </summary>
    /// <param name="range">The <see cref="RangeB"/> to get the equivalent of.</param>
    /// <returns>A <see cref="NumericRange{T}"/> that is equivalent to the specified
    /// <see cref="RangeB"/>.</returns>
    public static NumericRange<byte> ToNumericRange(this RangeB range) => new(range.Low, range.High);

    /// <summary>
    /// Gets a <see cref="NumericRange{T}"/> that is equivalent to the specified
    /// <see cref="RangeSB"/>.
    /// </summary>
    /// <param name="range">The <see cref="RangeSB"/> to get the equivalent of.</param>
    /// <returns>A <see cref="NumericRange{T}"/> that is equivalent to the specified
    /// <see cref="RangeSB"/>.</returns>
    public static NumericRange<sbyte> ToNumericRange(this RangeSB range) => new(range.Low, range.High);

    /// <summary>
    /// Gets a <see cref="NumericRange{T}"/> that is equivalent to the specified
    /// <see cref="RangeS"/>.
    /// </summary>
    /// <param name="range">The <see cref="RangeS"/> to get the equivalent of.</param>
    /// <returns>A <see cref="NumericRange{T}"/> that is equivalent to the specified
    /// <see cref="RangeS"/>.</returns>
    public static NumericRange<short> ToNumericRange(this RangeS range) => new(range.Low, range.High);

    /// <summary>
    /// Gets a <see cref="NumericRange{T}"/> that is equivalent to the specified
    /// <see cref="RangeUS"/>.
    /// </summary>
    /// <param name="range">The <see cref="RangeUS"/> to get the equivalent of.</param>
    /// <returns>A <see cref="NumericRange{T}"/> that is equivalent to the specified
    /// <see cref="RangeUS"/>.</returns>
    public static NumericRange<ushort> ToNumericRange(this RangeUS range) => new(range.Low, range.High);

    /// <summary>
    /// Gets a <see cref="NumericRange{T}"/> that is equivalent to the specified
    /// <see cref="RangeI"/>.
    /// </summary>
    /// <param name="range">The <see cref="RangeI"/> to get the equivalent of.</param>
    /// <returns>A <see cref="NumericRange{T}"/> that is equivalent to the specified
    /// <see cref="RangeI"/>.</returns>
    public static NumericRange<int> ToNumericRange(this RangeI range) => new(range.Low, range.High);

    /// <summary>
    /// Gets a <see cref="NumericRange{T}"/> that is equivalent to the specified
    /// <see cref="RangeL"/>.
    /// </summary>
    /// <param name="range">The <see cref="RangeL"/> to get the equivalent of.</param>
    /// <returns>A <see cref="NumericRange{T}"/> that is equivalent to the specified
    /// <see cref="RangeL"/>.</returns>
    public static NumericRange<long> ToNumericRange(this RangeL range) => new(range.Low, range.High);

    /// <summary>
    /// Gets a <see cref="NumericRange{T}"/> that is equivalent to the specified
    /// <see cref="RangeF"/>.
    /// </summary>
    /// <param name="range">The <see cref="RangeF"/> to get the equivalent of.</param>
    /// <returns>A <see cref="NumericRange{T}"/> that is equivalent to the specified
    /// <see cref="RangeF"/>.</returns>
    public static NumericRange<float> ToNumericRange(this RangeF range) => new(range.Low, range.High);

    /// <summary>
    /// Gets a <see cref="NumericRange{T}"/> that is equivalent to the specified
    /// <see cref="RangeD"/>.
    /// </summary>
    /// <param name="range">The <see cref="RangeD"/> to get the equivalent of.</param>
    /// <returns>A <see cref="NumericRange{T}"/> that is equivalent to the specified
    /// <see cref="RangeD"/>.</returns>
    public static NumericRange<double>? ToNumericRange(this RangeD? range) => range!=null
        ? new(range.Low, range.High)
        : null;
}
