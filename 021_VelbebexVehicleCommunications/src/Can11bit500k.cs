/*
 * Describes a CAN protocol with 11-bit addresses. The constructor builds the init and timing
 * com-parameter lists once, and the overridden properties hand back those same list instances on
 * every read. The shared expected-response table and parameter identifiers come from
 * CanProtocolBase. GetFilterComParameters derives four filter parameters from a caller's byte
 * span.
 */
using System;
using System.Collections.Generic;
using Velbebex.VehicleCommunications.Iso22900;
using Velbebex.VehicleCommunications.Iso22900.Can;

internal sealed class CanStandardProtocol : CanProtocolBase
{
    private readonly IList<ComParameter> _initComParameters;
    private readonly IList<ComParameter> _timingComParameters;

    public override string Name { get { return EncodedStrings.GetString(31403); } }
    public override CanAddressSize AddressSize { get { return CanAddressSize.Can11Bit; } }
    public override IList<ComParameter> InitComParameters { get { return _initComParameters; } }
    public override IList<ComParameter> TimingComParameters { get { return _timingComParameters; } }

    /// <summary>
    /// Needs at least four bytes: fewer makes the index writes or BitConverter.ToUInt32 throw. Only
    /// a copy is changed, so the caller's span stays intact. Given bytes {a, b, c, d}, the copy
    /// becomes {a − ConstantLookup.GetValue(6), b, 0, 0}, wrapping modulo 256 if a is smaller. The
    /// second parameter reads that copy, and the fourth reads the unmodified data. Both read as
    /// UInt32 in machine byte order: on little-endian, {a', b, 0, 0} gives a' + 256·b.
    /// </summary>
    internal override IEnumerable<ComParameter> GetFilterComParameters(ReadOnlySpan<byte> data)
    {
        var filterData = new Span<byte>(data.ToArray());
        filterData[0] = (byte)(filterData[0] - ConstantLookup.GetValue(6));
        filterData[2] = filterData[3] = 0;

        ComParameter[] commands =
        {
            new ComParameter(EncodedStrings.GetString(31475), (uint)5),
            new ComParameter(EncodedStrings.GetString(31515), BitConverter.ToUInt32(filterData)),
            new ComParameter(EncodedStrings.GetString(31555), (uint)5),
            new ComParameter(EncodedStrings.GetString(30744), BitConverter.ToUInt32(data)),
        };

        return commands;
    }

    public CanStandardProtocol()
    {
        // These lists are mutable and shared through the properties, so any edit a caller makes is
        // seen by every later reader of this instance.
        _initComParameters = new List<ComParameter>
        {
            new ComParameter(EncodedStrings.GetString(30988), (uint)0),
            new ComParameter(EncodedStrings.GetString(31029), new[] { (uint)ConstantLookup.GetValue(197), (uint)ConstantLookup.GetValue(198) }),
            new ComParameter(EncodedStrings.GetString(31107), (uint)2),
            new ComParameter(EncodedStrings.GetString(31139), (uint)5),
            new ComParameter(EncodedStrings.GetString(26228), (uint)ConstantLookup.GetValue(199)),
            new ComParameter(EncodedStrings.GetString(26261), (uint)1),
        };

        _timingComParameters = new List<ComParameter>
        {
            new ComParameter(EncodedStrings.GetString(26299), (uint)5),
            new ComParameter(EncodedStrings.GetString(26351), (uint)ConstantLookup.GetValue(200)),
            new ComParameter(EncodedStrings.GetString(26395), (uint)5),
            new ComParameter(EncodedStrings.GetString(26445), (uint)ConstantLookup.GetValue(201)),
        };
    }
}
