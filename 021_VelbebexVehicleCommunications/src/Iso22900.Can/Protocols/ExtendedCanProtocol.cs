/*
 * Describes one CAN protocol variant for the ISO 22900 layer. It supplies a name, an address size
 * and fixed init and config parameter lists, all built once in the constructor. It also turns a
 * raw four-byte ID into request and response parameters: the request ID is derived from a modified
 * copy, and the response ID is read from the input unchanged.
 */
using Velbebex.VehicleCommunications.Iso22900;
using Velbebex.VehicleCommunications.Iso22900.Can;
using System;
using System.Collections.Generic;

internal sealed class ExtendedCanProtocol : CanProtocolBase2
{
    public override string Name => EncodedStrings.GetString(31497);

    public override CanAddressSize AddressSize => CanAddressSize.Bits11;

    public override IList<ComParameter> InitParameters { get; }

    public override IList<ComParameter> ConfigParameters { get; }

    public ExtendedCanProtocol()
    {
        // Each init and config value is either a literal or a value from ConstantLookup, so both
        // lists are the same on every instance.
        this.InitParameters =
        [
            new ComParameter(EncodedStrings.GetString(31009), 0U),
            new ComParameter(EncodedStrings.GetString(31042), new uint[] { (uint)ConstantLookup.ard(197), (uint)ConstantLookup.ard(198) }),
            new ComParameter(EncodedStrings.GetString(31213), 2U),
            new ComParameter(EncodedStrings.GetString(26142), 5U),
            new ComParameter(EncodedStrings.GetString(26169), (uint)ConstantLookup.ard(199)),
            new ComParameter(EncodedStrings.GetString(26207), 1U),
            new ComParameter(EncodedStrings.GetString(26244), 0U),
            new ComParameter(EncodedStrings.GetString(26274), 1U)
        ];
        this.ConfigParameters =
        [
            new ComParameter(EncodedStrings.GetString(26327), 5U),
            new ComParameter(EncodedStrings.GetString(26367), (uint)ConstantLookup.ard(200)),
            new ComParameter(EncodedStrings.GetString(26416), 5U),
            new ComParameter(EncodedStrings.GetString(26462), (uint)ConstantLookup.ard(201))
        ];
    }

    internal override IEnumerable<ComParameter> ExtractItemDataCore(ReadOnlySpan<byte> data)
    {
        // The ReadOnlySpan cannot be written to, so the bytes are copied into a writable array.
        // The input needs at least four bytes, or the indexing and BitConverter throw.
        Span<byte> requestId = new Span<byte>(data.ToArray());
        requestId[2] = requestId[3] = 0;
        // The byte cast wraps on underflow, so 0x05 becomes 0xFD. For input {0x10,0x20,0x30,0x40},
        // the copy becomes {0x08,0x20,0x00,0x00}.
        requestId[0] = (byte)(requestId[0] - 8);

        // The second value comes from the altered copy and the fourth from the original data.
        // BitConverter reads the first four bytes in the machine's byte order.
        return new ComParameter[]
        {
            new ComParameter(EncodedStrings.GetString(31576), 5u),
            new ComParameter(EncodedStrings.GetString(31697), BitConverter.ToUInt32(requestId)),
            new ComParameter(EncodedStrings.GetString(30790), 5u),
            new ComParameter(EncodedStrings.GetString(30803), BitConverter.ToUInt32(data))
        };
    }
}
