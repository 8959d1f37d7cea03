/*
 * Describes a second CAN protocol variant with its own name, address size and fixed init and
 * config parameter lists. Its request ID is derived from the input by swapping the first two bytes
 * of a copy, and its response ID is the input read as is.
 */
using Velbebex.VehicleCommunications.Iso22900;
using Velbebex.VehicleCommunications.Iso22900.Can;
using System;
using System.Collections.Generic;

internal sealed class StandardCanProtocol : CanProtocolBase2
{
    public override string Name => EncodedStrings.GetString(26508);

    public override CanAddressSize AddressSize => CanAddressSize.Bits29;

    public override IList<ComParameter> InitParameters { get; }

    public override IList<ComParameter> ConfigParameters { get; }

    public StandardCanProtocol()
    {
        // Same layout as the other variant, but with different parameter names, the literal 7
        // instead of 5, and different ConstantLookup entries.
        this.InitParameters =
        [
            new ComParameter(EncodedStrings.GetString(25907), 0U),
            new ComParameter(EncodedStrings.GetString(25931), new uint[] { (uint)ConstantLookup.ard(197), (uint)ConstantLookup.ard(198) }),
            new ComParameter(EncodedStrings.GetString(26060), 2U),
            new ComParameter(EncodedStrings.GetString(25106), 7U),
            new ComParameter(EncodedStrings.GetString(25179), (uint)ConstantLookup.ard(202)),
            new ComParameter(EncodedStrings.GetString(25340), 1U),
            new ComParameter(EncodedStrings.GetString(25381), 0U),
            new ComParameter(EncodedStrings.GetString(25410), 1U)
        ];
        this.ConfigParameters =
        [
            new ComParameter(EncodedStrings.GetString(25456), 7U),
            new ComParameter(EncodedStrings.GetString(25509), (uint)ConstantLookup.ard(203)),
            new ComParameter(EncodedStrings.GetString(25525), 7U),
            new ComParameter(EncodedStrings.GetString(25538), (uint)ConstantLookup.ard(204))
        ];
    }

    internal override IEnumerable<ComParameter> ExtractItemDataCore(ReadOnlySpan<byte> data)
    {
        // The input is copied so the byte swap does not alter the caller's data, which is still
        // read unchanged for the response ID. Fewer than four bytes makes BitConverter throw.
        Span<byte> requestId = new Span<byte>(data.ToArray());
        // For example, {0x12,0x34,0x56,0x78} becomes {0x34,0x12,0x56,0x78}, which a little-endian
        // machine reads as 0x78561234.
        requestId.Slice(0, 2).Reverse();
        return new ComParameter[]
        {
            new ComParameter(EncodedStrings.GetString(26538), 7u),
            new ComParameter(EncodedStrings.GetString(26590), BitConverter.ToUInt32(requestId)),
            new ComParameter(EncodedStrings.GetString(25607), 7u),
            new ComParameter(EncodedStrings.GetString(25844), BitConverter.ToUInt32(data))
        };
    }
}
