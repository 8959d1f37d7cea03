using System;
using AtfxTools.AtfxEnums;

namespace AtfxTools;

/// <summary>
/// A sparse summary of the ODS unit definitions.
/// </summary>
public class UnitsDescription : IEquatable<UnitsDescription>
{
    public UnitsDescription(UnitType unitType,
                            string unitsSymbol,
                            int obdiiPid = 0)
    {
        // A PID is only kept for UNIT, so other unit types with the same symbol compare equal
        // whatever PID was passed.
        if (unitType != UnitType.UNIT)
            obdiiPid = 0;

        UnitType = unitType;
        ObdiiPid = obdiiPid;
        UnitsSymbol = unitsSymbol;
    }

    public UnitType UnitType { get; }

    /// <summary>
    /// Returns the On-Board Diagnostics II PID index, if one has been
    /// specified by the user.
    /// A value of 0 means no value was specified.
    /// </summary>
    public int ObdiiPid { get; }

    public string UnitsSymbol { get; }

    /// <summary>
    /// The static object.Equals handles null operands, so two nulls compare equal.
    /// </summary>
    public static bool operator ==(UnitsDescription left, UnitsDescription right) => Equals(left, right);
    public static bool operator !=(UnitsDescription left, UnitsDescription right) => !Equals(left, right);

    public bool Equals(UnitsDescription? other)
    {
        if (other is null)
            return false;

        if (ReferenceEquals(this, other))
            return true;
        return UnitType == other.UnitType && ObdiiPid == other.ObdiiPid && UnitsSymbol == other.UnitsSymbol;
    }

    public override bool Equals(object? obj)
    {
        if (obj is null)
            return false;
        if (ReferenceEquals(this, obj))
            return true;
        if (obj.GetType() != GetType())
            return false;
        return Equals((UnitsDescription)obj);
    }

    /// <summary>
    /// UnitsSymbol is left out of the hash, so descriptions differing only in symbol collide but
    /// still compare unequal.
    /// </summary>
    public override int GetHashCode()
    {
        unchecked
        {
            int hashCode = (int)UnitType * 397;
            hashCode ^= ObdiiPid;
            return hashCode;
        }
    }
}
