/*
 * Describes a CAN protocol with 29-bit addresses, shaped like the 11-bit variant. The constructor
 * fills init and timing com-parameter lists once, and the properties return those instances.
 * GetFilterComParameters turns a byte span into four filter parameters. Where the 11-bit variant
 * subtracts a constant and zeroes bytes, this one swaps the first two bytes.
 */
using System;
using System.Collections.Generic;
using Velbebex.VehicleCommunications.Iso22900;
using Velbebex.VehicleCommunications.Iso22900.Can;

internal sealed class CanExtendedProtocol : CanProtocolBase
{
    private readonly IList<ComParameter> _initComParameters;
    private readonly IList<ComParameter> _timingComParameters;

    public override string Name { get { return EncodedStrings.GetString(26482); } }
    public override CanAddressSize AddressSize { get { return CanAddressSize.Can29Bit; } }
    public override IList<ComParameter> InitComParameters { get { return _initComParameters; } }
    public override IList<ComParameter> TimingComParameters { get { return _timingComParameters; } }

    /// <summary>
    /// Requires at least four bytes, or the Slice or BitConverter.ToUInt32 throws. Only the copy
    /// has bytes 0 and 1 swapped, and bytes 2–3 are untouched. For {0x12, 0x34, 0x56, 0x78} the
    /// copy is {0x34, 0x12, 0x56, 0x78}. On little-endian hardware that reads as 0x78561234 for the
    /// second parameter, while the fourth reads the original as 0x78563412.
    /// </summary>
    internal override IEnumerable<ComParameter> GetFilterComParameters(ReadOnlySpan<byte> data)
    {
        var reversedData = new Span<byte>(data.ToArray());
        reversedData.Slice(0, 2).Reverse();

        ComParameter[] commands =
        {
            new ComParameter(EncodedStrings.GetString(26526), (uint)ConstantLookup.GetValue(8)),
            new ComParameter(EncodedStrings.GetString(26574), BitConverter.ToUInt32(reversedData)),
            new ComParameter(EncodedStrings.GetString(26602), (uint)ConstantLookup.GetValue(8)),
            new ComParameter(EncodedStrings.GetString(25686), BitConverter.ToUInt32(data)),
        };

        return commands;
    }

    public CanExtendedProtocol()
    {
        // Built once per instance, and the same mutable list is returned to every caller, so edits
        // persist.
        _initComParameters = new List<ComParameter>
        {
            new ComParameter(EncodedStrings.GetString(25809), (uint)0),
            new ComParameter(EncodedStrings.GetString(25861), new[] { (uint)ConstantLookup.GetValue(197), (uint)ConstantLookup.GetValue(198) }),
            new ComParameter(EncodedStrings.GetString(25888), (uint)2),
            new ComParameter(EncodedStrings.GetString(25967), (uint)ConstantLookup.GetValue(8)),
            new ComParameter(EncodedStrings.GetString(25303), (uint)ConstantLookup.GetValue(202)),
            new ComParameter(EncodedStrings.GetString(25319), (uint)1),
        };

        _timingComParameters = new List<ComParameter>
        {
            new ComParameter(EncodedStrings.GetString(25353), (uint)ConstantLookup.GetValue(8)),
            new ComParameter(EncodedStrings.GetString(25398), (uint)ConstantLookup.GetValue(203)),
            new ComParameter(EncodedStrings.GetString(25435), (uint)ConstantLookup.GetValue(8)),
            new ComParameter(EncodedStrings.GetString(25492), (uint)ConstantLookup.GetValue(204)),
        };
    }
}
