using System;
using System.Globalization;
using Velbebex.Numerics;
using Velbebex.Numerics.RollingWindow;
using Xunit;

// One CI run under Mono failed every case with "Method has zero rva" as the classes first reached the library together
// (not seen again here): as in the other test projects, the cases run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Velbebex.Numerics.Tests;

public class NumericRangeTests
{
    [Fact]
    public void Range_ParsesWhatItWrites_AndShiftsScalesAndContains()
    {
        var culture = CultureInfo.InvariantCulture;
        var range = new NumericRange<double>(1.5, 4.0);

        // The text written in a culture must parse back to an equal range in that culture.
        var parsed = NumericRange<double>.Parse(range.ToString(null, culture), culture);

        Assert.Equal(range, parsed);
        // 4.0 - 1.5 = 2.5.
        Assert.Equal(2.5, range.Length);
        Assert.Equal(new NumericRange<double>(3.5, 6.0), range + 2.0);
        // Both ends are scaled: 1.5 * 2 = 3 and 4 * 2 = 8.
        Assert.Equal(new NumericRange<double>(3.0, 8.0), range * 2.0);
        Assert.True(range.Contains(4.0));
        // The end is inclusive: 4.0 is contained and 4.01 is not.
        Assert.False(range.Contains(4.01));
        Assert.True(range.Intersects(new NumericRange<double>(3.9, 9.0)));
    }

    [Fact]
    public void Range_OfNarrowIntegers_WrapsLikeTheType_AndParseRejectsBadText()
    {
        // Byte arithmetic wraps: 250 + 10 = 260 becomes 4, and 255 + 10 = 265 becomes 9.
        var bytes = new NumericRange<byte>(250, 255) + (byte)10;

        Assert.Equal(new NumericRange<byte>(4, 9), bytes);
        // 4 - (-3) = 7.
        Assert.Equal(7, new NumericRange<int>(-3, 4).Length);
        // Three parts are refused, as is a part that is not a number. Parse throws
        // ArgumentException on empty text.
        Assert.False(NumericRange<int>.TryParse("1; 2; 3", CultureInfo.InvariantCulture, out _));
        Assert.False(NumericRange<int>.TryParse("1; x", CultureInfo.InvariantCulture, out _));
        Assert.Throws<ArgumentException>(() => NumericRange<int>.Parse("", CultureInfo.InvariantCulture));
    }

    [Fact]
    public void Range_IntersectsARangeThatEnclosesIt()
    {
        var range = new NumericRange<double>(1.5, 4.0);

        // A range that encloses this one counts as intersecting; one starting at 4.5, past the end
        // at 4.0, does not.
        Assert.True(range.Intersects(new NumericRange<double>(0.0, 9.0)));
        Assert.False(range.Intersects(new NumericRange<double>(4.5, 9.0)));
    }

    [Fact]
    public void Comparers_OrderByStartEndAndLength()
    {
        var a = new NumericRange<int>(0, 10);
        var b = new NumericRange<int>(2, 5);

        // a starts earlier (0 before 2), ends later (10 after 5) and is longer (10 against 3).
        Assert.True(new NumericRangeStartComparer<int>().Compare(a, b) < 0);
        Assert.True(new NumericRangeEndComparer<int>().Compare(a, b) > 0);
        Assert.True(new NumericRangeLengthComparer<int>().Compare(a, b) > 0);
    }

    [Fact]
    public void Point_ParsesWhatItWrites_AndDoesArithmetic()
    {
        // de-DE uses a decimal comma, so the round trip must parse in the same culture it wrote
        // in.
        var culture = CultureInfo.GetCultureInfo("de-DE");
        var point = new Point<float>(1.25f, -2f);

        Assert.Equal(point, Point<float>.Parse(point.ToString(null, culture), culture));
        Assert.Equal(new Point<float>(2.5f, -4f), point * 2f);
        // The scalar is taken from both coordinates.
        Assert.Equal(new Point<float>(0.25f, -3f), point - 1f);
        Assert.True(new PointYComparer<float>().Compare(point, new Point<float>(0f, 0f)) < 0);
    }
}

public class BitHelperTests
{
    [Fact]
    public void ByteArrayBits_AreNumberedByTheChosenOrder()
    {
        var bytes = new byte[] { 0x01, 0x80 };

        // With Bit0IsLowBitOfIndex0, bit 0 is the low bit of 0x01 and bit 15 the high bit of 0x80.
        Assert.True(bytes.BitIsSet(0, BitOrder.Bit0IsLowBitOfIndex0));
        Assert.True(bytes.BitIsSet(15, BitOrder.Bit0IsLowBitOfIndex0));
        // With Bit0IsHighBitOfIndex0, bit 7 is the low bit of the first byte and bit 8 the high
        // bit of the second.
        Assert.True(bytes.BitIsSet(7, BitOrder.Bit0IsHighBitOfIndex0));
        Assert.True(bytes.BitIsSet(8, BitOrder.Bit0IsHighBitOfIndex0));
        // With Bit0IsLowBitOfLastIndex, bits 0 to 7 lie in the last byte, so bit 8 is the low bit
        // of the first byte.
        Assert.True(bytes.BitIsSet(8, BitOrder.Bit0IsLowBitOfLastIndex));
        Assert.True(bytes.BitIsNotSet(0, BitOrder.BigEndian));
        // Two bytes hold bits 0 to 15 only.
        Assert.Throws<ArgumentOutOfRangeException>(() => bytes.BitIsSet(16, BitOrder.LittleEndian));
    }

    [Fact]
    public void IntegerBits_AreSetAndCleared_AndTextParsesAsHexOrDecimal()
    {
        // Setting bit 7 of 0x01 gives 0x81.
        Assert.Equal((byte)0x81, ((byte)0x01).SetBitValue(7, true));
        // -1 has every bit set; clearing bit 0 gives -2.
        Assert.Equal((short)-2, ((short)-1).SetBitValue(0, false));
        Assert.True(((sbyte)-128).BitIsSet(7));
        Assert.True(((ushort)0x0100).BitIsNotSet(0));
        Assert.Equal(255, "0xFF".ParseHexOrDecimalOrDefault(0));
        Assert.Equal(42L, " 42 ".ParseHexOrDecimalOrDefault(0L));
        // 300 does not fit a byte, so the default 7 is returned.
        Assert.Equal((byte)7, "300".ParseHexOrDecimalOrDefault((byte)7));
        Assert.Equal((ushort)0x12, ((ushort)0x1234).HighByte());
        // One ushort gives bit indexes 0 to 15.
        Assert.Equal(15, new ushort[] { 1 }.HighestValidBitIndex());
    }
}

public class UnitValueTests
{
    [Fact]
    public void Speed_ConvertsBetweenUnits()
    {
        var speed = Speed.FromKilometersPerHour(36);

        // 36 km/h = 10 m/s, which is about 22.369 mph and 32.808 ft/s.
        Assert.Equal(10.0, speed.MetersPerSecond, 9);
        Assert.Equal(22.3694, speed.MilesPerHour, 3);
        Assert.Equal(32.8084, speed.FeetPerSecond, 3);
        Assert.Equal(100.0, Speed.FromMilesPerHour(100).MilesPerHour, 9);
        // A speed below zero, or NaN, is refused.
        Assert.Throws<ArgumentOutOfRangeException>(() => Speed.FromMetersPerSecond(1) - Speed.FromMetersPerSecond(2));
        Assert.Throws<ArgumentOutOfRangeException>(() => Speed.FromFeetPerSecond(double.NaN));
    }

    [Fact]
    public void Temperature_ConvertsFahrenheitToKelvin()
    {
        // 212 °F = 100 °C = 373.15 K.
        Assert.Equal(Temperature.FromDegreesKelvin(373.15), Temperature.FromDegreesFahrenheit(212));
        Assert.True(Temperature.FromDegreesCelsius(0) < Temperature.FromDegreesCelsius(1));
        Assert.Throws<ArgumentOutOfRangeException>(() => Temperature.FromDegreesCelsius(double.PositiveInfinity));
    }
}

public class RollingWindowTests
{
    [Fact]
    public void Windows_FollowTheLastValues()
    {
        // Windows of three values. A size of 2 is refused, as asserted below.
        var maximum = new RollingWindowMaximum<int>(3);
        var minimum = new RollingWindowMinimum<int>(3);
        var average = new RollingWindowAverage<double>(3) { ZeroIfNotMature = true };
        var maxima = new int?[6];
        var minima = new int?[6];
        var averages = new double[6];
        var values = new[] { 5, 1, 4, 2, 3, 9 };

        for (int i = 0; i < values.Length; i++)
        {
            maximum.Push(values[i]);
            minimum.Push(values[i]);
            average.Push(values[i]);
            maxima[i] = maximum.Current;
            minima[i] = minimum.Current;
            averages[i] = average.Current;
        }

        // The last-three windows are [5], [5,1], [5,1,4], [1,4,2], [4,2,3] and [2,3,9].
        Assert.Equal(new int?[] { 5, 5, 5, 4, 4, 9 }, maxima);
        Assert.Equal(new int?[] { 5, 1, 1, 1, 2, 2 }, minima);
        // With ZeroIfNotMature the average is 0 until three values are in. After that: (5+1+4)/3 =
        // 10/3, (1+4+2)/3 = 7/3, (4+2+3)/3 = 3 and (2+3+9)/3 = 14/3.
        Assert.Equal(new[] { 0, 0, 10 / 3.0, 7 / 3.0, 3, 14 / 3.0 }, averages, new ToleranceComparer());
        Assert.Throws<ArgumentOutOfRangeException>(() => new RollingWindowMaximum<int>(2));
    }

    private sealed class ToleranceComparer : System.Collections.Generic.IEqualityComparer<double>
    {
        public bool Equals(double x, double y) => Math.Abs(x - y) < 1e-9;

        /// <summary>
        /// A constant hash keeps values that are equal within the tolerance from ever hashing
        /// apart.
        /// </summary>
        public int GetHashCode(double obj) => 0;
    }
}
