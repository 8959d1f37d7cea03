using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using BrivaVik.Units;

namespace TorleLia.BrivaVik.Core.Units;

/// <summary>
/// Provides useful static road speed units.
/// </summary>
public static class RoadSpeedUnits
{
    /// <summary>
    /// Miles per hour unit.
    /// </summary>
    public static readonly UnitBase Mph = new RoadSpeedMphBase();

    /// <summary>
    /// Kilometres per hour unit.
    /// </summary>
    public static readonly UnitBase Kph = new RoadSpeedKphBase();

    public const string MphName = RoadSpeedMph.Name;

    public const string KphName = RoadSpeedKph.Name;
}

/// <summary>
/// Represents miles per hour.
/// </summary>
[Serializable]
public class RoadSpeedMphBase : UnitBase
{
    /// <summary>
    /// Only code in this assembly can create instances; others use the shared RoadSpeedUnits.Mph.
    /// </summary>
    internal RoadSpeedMphBase()
        : base(RoadSpeedMph.Symbol, RoadSpeedMph.Name, RoadSpeedMph.NameSingular, RoadSpeedMph.Name)
    {
    }

    /// <inheritdoc/>
    public override Unit Create()
    {
        return new RoadSpeedMph();
    }

    /// <inheritdoc/>
    public override Unit Create(double value)
    {
        return new RoadSpeedMph(value);
    }
}

/// <summary>
/// Encapsulates a value in miles per hour and takes care of belonging unit conversion.
/// </summary>
public partial class RoadSpeedMph : RoadSpeedBase
{
    /// <summary>
    /// Returns the shared static instance, so every RoadSpeedMph refers to the same unit object.
    /// </summary>
    protected override UnitBase UnitBase => RoadSpeedUnits.Mph;

    public RoadSpeedMph()
        : base()
    {
    }

    public RoadSpeedMph(double value)
        : base(value)
    {
    }
}

/// <summary>
/// Represents kilometres per hour.
/// </summary>
[Serializable]
public class RoadSpeedKphBase : UnitBase
{
    internal RoadSpeedKphBase()
        : base(RoadSpeedKph.Symbol, RoadSpeedKph.Name, RoadSpeedKph.NameSingular, RoadSpeedKph.Name)
    {
    }

    /// <inheritdoc/>
    public override Unit Create()
    {
        return new RoadSpeedKph();
    }

    /// <inheritdoc/>
    public override Unit Create(double value)
    {
        return new RoadSpeedKph(value);
    }
}

/// <summary>
/// Encapsulates a value in kilometres per hour and takes care of belonging unit conversion.
/// </summary>
public partial class RoadSpeedKph : RoadSpeedBase
{
    protected override UnitBase UnitBase => RoadSpeedUnits.Kph;

    public RoadSpeedKph()
        : base()
    {
    }

    public RoadSpeedKph(double value)
        : base(value)
    {
    }
}

/// <summary>
/// Serves as a common base for all road speed units.
/// </summary>
public abstract class RoadSpeedBase : Unit, ISupportsLegacyFormat
{
    protected RoadSpeedBase(double value)
        : base(value)
    {
    }

    protected RoadSpeedBase()
        : base()
    {
    }

    /// <inheritdoc/>
    public string FormatIfRequired(string optionValue)
    {
        return optionValue.Replace(RoadSpeedMph.Symbol, RoadSpeedKph.Symbol);
    }
}

public static partial class UnitTools
{
    /// <summary>
    /// Group 1 is an optional signed number that may use '.' or ',' as its separator. Group 2 is
    /// the run of non-digits after it, taken as the symbol. For example, "-12,5 km/h" gives "-12,5"
    /// and " km/h".
    /// </summary>
    private static readonly Regex unitRegex = new(@"([+-]?(?:\d*[.,])?\d+)?(\D+)");
    private static Regex UnitRegex() => unitRegex;

    /// <summary>
    /// Attempts to parse the specified input string value into a unit object.
    /// </summary>
    /// <param name="input">The input <see cref="string"/>.</param>
    /// <param name="output">The output object; or <see langword="null"/>, if
    /// an appropriate unit object could not be found.</param>
    /// <returns>Whether a unit object could be found or not.</returns>
    public static bool FastParse(string input, out Unit? output)
    {
        // Only the last match is used. For "3 to 5 mph", the matches are ("3", " to ") and ("5", "
        // mph"), so the result is 5 with symbol "mph". Null, empty or whitespace input fails.
        if (string.IsNullOrWhiteSpace(input)||
            UnitRegex().Matches(input).Cast<Match>().LastOrDefault() is not { } m||
            !m.Success)
        {
            output=null;
            return false;
        }
        var s=m.Groups[1].ValueSpan;
        string symbol=m.Groups[2].Value.Trim();
        // The comma is mapped to a dot and the invariant culture is used, so "12,5" and "12.5"
        // both give 12.5. Input with no number, such as "mph", leaves group 1 empty and fails
        // here.
        if (!double.TryParse(s.ToString().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
        {
            output=null;
            return false;
        }
        // The first unit in StaticUnits.Units whose symbol, name or singular name equals the
        // trimmed symbol wins. With no match, a plain Unit carries just the number.
        UnitBase? unitBase=StaticUnits.Units.Where(q => Matches(q, symbol)).FirstOrDefault();
        output=unitBase==null
            ? new Unit(value)
            : unitBase.Create(value);
        return true;
    }

    private static bool Matches(UnitBase unitBase, string symbol)
    {
        // string.Equals is ordinal and case-sensitive, so "MPH" does not match "mph".
        if (unitBase.Symbol!=null&&symbol.Equals(unitBase.Symbol))
        {
            return true;
        }
        if (unitBase.Name!=null&&symbol.Equals(unitBase.Name))
        {
            return true;
        }
        if (unitBase.NameSingular!=null&&symbol.Equals(unitBase.NameSingular))
        {
            return true;
        }
        return false;
    }
}
