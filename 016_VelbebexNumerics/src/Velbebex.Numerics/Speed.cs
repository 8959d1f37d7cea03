using System;
using System.Numerics;

namespace Velbebex.Numerics;

/// <summary>
/// Holds picometers per clock tick in a double. The value is never negative: factories reject
/// values below 0, addition of two non-negatives stays non-negative, and subtraction throws below
/// 0. That is why MinValue is 0.
/// </summary>
[Serializable]
public readonly struct Speed 
: IComparable, IComparable<Speed>, IEquatable<Speed>, IEqualityOperators<Speed, Speed, bool>, IAdditionOperators<Speed, Speed, Speed>, ISubtractionOperators<Speed, Speed, Speed>, IMinMaxValue<Speed>, IComparisonOperators<Speed, Speed, bool>
{

    private readonly double _value;

    private Speed(double value)
    {
        _value = value;
    }

    private static readonly Speed _maxValue = new Speed(double.MaxValue);

    private static readonly Speed _minValue = new Speed(0d);

    public static Speed MaxValue
    {
        get
        {
            return _maxValue;
        }
    }

    public static Speed MinValue
    {
        get
        {
            return _minValue;
        }
    }

    public double FeetPerSecond
    {

        get
        {
            // Each getter scales picometers to the target unit and multiplies by ticks per second.
            // 1 pm is 3.280839895013123e-12 ft.
            return PicometersPerTick * 0.000000000003280839895013123 * Clock.TickTimer.TicksInOneSecondDecimal;
        }
    }

    public double MetersPerSecond
    {

        get
        {
            // 1 pm is 1e-12 m, so 1e12 pm per second reads as 1 m/s.
            return PicometersPerTick * 0.000000000001 * Clock.TickTimer.TicksInOneSecondDecimal;
        }
    }

    public double KilometersPerHour
    {

        get
        {
            // 1 pm is 1e-15 km, and the factor 3600 turns per second into per hour.
            return PicometersPerTick * 0.000000000000001 * Clock.TickTimer.TicksInOneSecondDecimal * 3600.0;
        }
    }

    public double MilesPerHour
    {

        get
        {
            // 1e-15 km times 0.621371192 miles per km gives the 6.21371192e-16 factor.
            return PicometersPerTick * 0.000000000000000621371192 * Clock.TickTimer.TicksInOneSecondDecimal * 3600.0;
        }
    }

    public double PicometersPerTick
    {

        get
        {
            return _value;
        }
    }

    public static bool operator ==(Speed left, Speed right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(Speed left, Speed right)
    {
        return (left == right) == false;
    }

    public static bool operator <(Speed left, Speed right)
    {
        return left.CompareTo(right) < 0;
    }

    public static bool operator <=(Speed left, Speed right)
    {
        // Written as "not greater", which gives the same result as CompareTo <= 0.
        return (left.CompareTo(right) > 0) == false;
    }

    public static bool operator >(Speed left, Speed right)
    {
        return left.CompareTo(right) > 0;
    }

    public static bool operator >=(Speed left, Speed right)
    {
        return (left.CompareTo(right) < 0) == false;
    }

    public static Speed operator +(Speed left, Speed right)
    {
        return new Speed(left.PicometersPerTick + right.PicometersPerTick);
    }

    public static Speed operator -(Speed left, Speed right)
    {
        // Subtracting equal speeds gives zero. A larger right side throws rather than producing a
        // negative speed.
        double newValue = left.PicometersPerTick - right.PicometersPerTick;

        if (newValue < 0.0)
        {
            throw new ArgumentOutOfRangeException("value", "Rate of progression cannot be negative.");
        }

        return new Speed(newValue);

    }

    /// <summary>
    /// Creates a new instance using a speed measured in kilometers per hour.
    /// </summary>
    /// <param name="value">The kilometers per hour used to calculate the rate of progression.</param>
    /// <returns>The new rate instance.</returns>
    /// <exception cref="ArgumentOutOfRangeException">Thrown when the provided value is not a number or less than zero.</exception>
    public static Speed FromKilometersPerHour(double value)
    {
        // NaN has to be rejected here, because ThrowIfLessThan does not throw for NaN: NaN
        // compares false against 0. Infinity is rejected as well.
        if (value.IsNaN() || double.IsInfinity(value))
        {
            throw new ArgumentOutOfRangeException(nameof(value), "Value cannot be Nan or infinity.");
        }

        // Zero passes and yields MinValue. For example, 36 km/h is 3.6e16 pm per hour, 1e13 pm per
        // second after dividing by 3600, and is then divided by ticks per second.
        ArgumentOutOfRangeException.ThrowIfLessThan(value, 0.0, nameof(value));

        // 1 kilometer is 1,000 meters. 1 meter is 1,000 millimeters. 1 millimeter is equal to 1,000,000,000 picometers.
        return new Speed((value / 0.000000000000001) / 3600.0 / Clock.TickTimer.TicksInOneSecondDecimal);
    }

    /// <summary>
    /// Creates a new instance using a speed measured in miles per hour.
    /// </summary>
    /// <param name="value">The miles per hour used to calculate the rate of progression.</param>
    /// <returns>The new rate instance.</returns>
    /// <exception cref="ArgumentOutOfRangeException">Thrown when the provided value is not a number or less than zero.</exception>
    public static Speed FromMilesPerHour(double value)
    {
        // NaN and infinity checks come first for the same reason as in FromKilometersPerHour.
        if (value.IsNaN() || double.IsInfinity(value))
        {
            throw new ArgumentOutOfRangeException(nameof(value), "Value cannot be Nan or infinity.");
        }

        // Dividing by 6.21371192e-16 turns miles into picometers. The result then goes from per
        // hour to per second to per tick.
        ArgumentOutOfRangeException.ThrowIfLessThan(value, 0.0, nameof(value));
                
        // 1 mile is 1.609344 kilometer, 1 meter is 1,000 millimeters. 1 millimeter is equal to 1,000,000,000 picometers.
        return new Speed((value / 0.000000000000000621371192) / 3600.0 / Clock.TickTimer.TicksInOneSecondDecimal);
    }

    /// <summary>
    /// 1 m/s becomes 1e12 pm per second before the division by ticks per second.
    /// </summary>
    public static Speed FromMetersPerSecond(double value)
    {
        if (value.IsNaN() || double.IsInfinity(value))
        {
            throw new ArgumentOutOfRangeException(nameof(value), "Value cannot be Nan or infinity.");
        }

        ArgumentOutOfRangeException.ThrowIfLessThan(value, 0.0, nameof(value));

        // 1 meter is 1,000 millimeters. 1 millimeter is equal to 1,000,000,000 picometers.
        return new Speed((value / 0.000000000001) / Clock.TickTimer.TicksInOneSecondDecimal);
    }

    /// <summary>
    /// 1 ft/s becomes about 3.048e11 pm per second before the division by ticks per second.
    /// </summary>
    public static Speed FromFeetPerSecond(double value)
    {
        if (value.IsNaN() || double.IsInfinity(value))
        {
            throw new ArgumentOutOfRangeException(nameof(value), "Value cannot be Nan or infinity.");
        }

        ArgumentOutOfRangeException.ThrowIfLessThan(value, 0.0, nameof(value));

        // 1 meter is 1,000 millimeters. 1 millimeter is equal to 1,000,000,000 picometers.
        return new Speed((value / 0.000000000003280839895013123) / Clock.TickTimer.TicksInOneSecondDecimal);
    }

    public int CompareTo(object? obj)
    {
        // This returns 1 for null and non-Speed objects, so they sort before any Speed.
        if (obj is not Speed)
        {
            return 1;
        }

        Speed speedValue = (Speed)obj;
        return CompareTo(speedValue);
    }

    public int CompareTo(Speed other)
    {
        return PicometersPerTick.CompareTo(other.PicometersPerTick);
    }

    public bool Equals(Speed other)
    {
        return PicometersPerTick.Equals(other.PicometersPerTick);
    }

    public override bool Equals(object? obj)
    {
        if (obj is Speed == false)
        {
            return false;
        }

        Speed speedValue = (Speed)obj;
        return Equals(speedValue);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(PicometersPerTick);
    }
}
