/*
 * Represents a mutable CAN address as an identifier size plus a numeric address, with value
 * equality over those two values. The == operator carries the comparison, Equals(object) defers to
 * it, and GetHashCode combines the same two values, so equal addresses hash alike. Instances can
 * be built empty, from explicit values or from a FunctionalRequestAddress, copied with DeepClone,
 * or filled from a JsonSerializable.CanAddress.
 */
using System;
using System.Text;
using Velbebex.Automotive.Configuration.Iso15765.JsonSerializable;
using Velbebex.Automotive.VehicleTypeDefinitions.PassThru;

namespace Velbebex.Automotive.Configuration.Iso15765;

public class CanAddress
{
    private CanIdSize _idSize;
    private Int32 _address;

    public CanAddress()
    {
    }

    public CanAddress(CanIdSize idSize, Int32 address)
    {
        IdSize = idSize;
        Address = address;
    }

    public CanAddress(FunctionalRequestAddress functionalRequestAddress)
        : this(functionalRequestAddress.CanIdSize, functionalRequestAddress.Address)
    {
    }

    public CanIdSize IdSize
    {
        get { return _idSize; }
        set { _idSize = value; }
    }

    public Int32 Address
    {
        get { return _address; }
        set { _address = value; }
    }

    /// <summary>
    /// Two null references are equal and a null never equals a non-null; otherwise both Address and
    /// IdSize must match.
    /// </summary>
    public static bool operator ==(CanAddress a, CanAddress b)
    {
        if ((a is null && b is null))
        {
            return true;
        }

        if (a is null || b is null)
        {
            return false;
        }

        return a.Address == b.Address && a.IdSize == b.IdSize;
    }

    public static bool operator !=(CanAddress a, CanAddress b)
    {
        return !(a == b);
    }

    /// <summary>
    /// Overwrites both properties of an existing destination instead of creating one, converting
    /// the text fields of source through ConfigurationValueConversion.
    /// </summary>
    public static void SetPropertiesFromSerializableObject(JsonSerializable.CanAddress source, global::Velbebex.Automotive.Configuration.Iso15765.CanAddress destination)
    {
        destination.IdSize = ConfigurationValueConversion.ParseCanIdSize(source.IdSize);
        destination.Address = ConfigurationValueConversion.ParseHexOrDecimal(source.Address);
    }

    public global::Velbebex.Automotive.Configuration.Iso15765.CanAddress DeepClone()
    {
        return new global::Velbebex.Automotive.Configuration.Iso15765.CanAddress(IdSize, Address);
    }

    public override string ToString()
    {
        StringBuilder builder = new(255);
        builder.Append($"{nameof(CanAddress)}");
        builder.Append("{");
        builder.Append($"{nameof(this.IdSize)} = {IdSize}, ");
        builder.Append($"{nameof(this.Address)} = 0x{Address:X}");
        builder.Append("}");
        return builder.ToString();
    }

    public override bool Equals(Object? obj)
    {
        if (obj is not CanAddress other)
        {
            return false;
        }
        return this == other;
    }

    /// <summary>
    /// Uses the same two values as the equality test; because both are settable, changing either
    /// while the instance is a dictionary key or set member leaves it filed under its old hash.
    /// </summary>
    public override int GetHashCode()
    {
        return HashCode.Combine(IdSize, Address);
    }

    protected bool Equals(CanAddress other)
    {
        return IdSize == other.IdSize && Address == other.Address;
    }
}
