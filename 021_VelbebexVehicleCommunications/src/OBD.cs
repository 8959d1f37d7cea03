/*
 * Abstract base for the CAN protocols of the IIso22900Protocol contract. Subclasses supply the
 * name, address size, com-parameter lists and filter derivation. The constructor builds a fixed
 * expected-response table and a parameter-identifier dictionary that every call on the instance
 * shares. GetExpectedResponsesForService instead builds a new positive/negative pair for any
 * service byte on each call.
 */
using System;
using System.Collections.Generic;
using Velbebex.VehicleCommunications.Iso22900;
using Velbebex.VehicleCommunications.Iso22900.Can;
using Velbebex.VehicleCommunications.Iso22900.Can.ParameterIdentifiers;
using Velbebex.VehicleCommunications.Iso22900.Can.Protocols;

internal abstract class CanProtocolBase : IIso22900Protocol
{
    private const string TranslatedLinearFormulaPart1 = "((256 * a) + b) / 4";

    public abstract string Name { get; }

    public abstract CanAddressSize AddressSize { get; }

    private readonly IEnumerable<ResponseData> _expectedResponses;
    private readonly IDictionary<AcceptanceId, IParameterIdentifier> _parameterIdentifiers;

    public abstract IList<ComParameter> InitComParameters { get; }

    public abstract IList<ComParameter> TimingComParameters { get; }

    /// <summary>
    /// Implemented by subclasses and called with at least four bytes of data.
    /// </summary>
    internal abstract IEnumerable<ComParameter> GetFilterComParameters(ReadOnlySpan<byte> data);

    protected CanProtocolBase()
    {
        // Four entries share one mask byte and one response id. The two positive entries match a
        // single leading byte. The two negative entries match a two-byte prefix. The negative
        // entries have the same shape GetExpectedResponsesForService produces for service bytes
        // 0x01 and ConstantLookup.GetValue(27), which are the first arguments of the identifiers
        // below.
        _expectedResponses = new ReadOnlyArrayList<ResponseData>(new[]
        {
            new ResponseData
            {
                ResponseType = ResponseType.Positive,
                PatternData = new List<byte>(1) { (byte)ConstantLookup.GetValue(160) },
                MaskData = new List<byte>(1) { (byte)ConstantLookup.GetValue(42) },
                UniqueResponseIds = new SingleItemList<uint>((uint)ConstantLookup.GetValue(110)),
            },
            new ResponseData
            {
                ResponseType = ResponseType.Positive,
                PatternData = new List<byte>(1) { (byte)ConstantLookup.GetValue(161) },
                MaskData = new List<byte>(1) { (byte)ConstantLookup.GetValue(42) },
                UniqueResponseIds = new SingleItemList<uint>((uint)ConstantLookup.GetValue(110)),
            },
            new ResponseData
            {
                ResponseType = ResponseType.Negative,
                PatternData = new List<byte> { (byte)ConstantLookup.GetValue(16), 0x01 },
                MaskData = new List<byte> { (byte)ConstantLookup.GetValue(42), (byte)ConstantLookup.GetValue(42) },
                UniqueResponseIds = new SingleItemList<uint>((uint)ConstantLookup.GetValue(110)),
            },
            new ResponseData
            {
                ResponseType = ResponseType.Negative,
                PatternData = new List<byte> { (byte)ConstantLookup.GetValue(16), (byte)ConstantLookup.GetValue(27) },
                MaskData = new List<byte> { (byte)ConstantLookup.GetValue(42), (byte)ConstantLookup.GetValue(42) },
                UniqueResponseIds = new SingleItemList<uint>((uint)ConstantLookup.GetValue(110)),
            },
        });

        // Holds three entries: engine and vehicle speed as numeric identifiers sharing service
        // byte 0x01, and the VIN as an ASCII identifier.
        _parameterIdentifiers = new Dictionary<AcceptanceId, IParameterIdentifier>
        {
            {
                AcceptanceId.EngineSpeed,
                new NumericParameterIdentifier(
                    0x01,
                    ConstantLookup.GetValue(143),
                    0x01,
                    0x02,
                    ConstantLookup.GetValue(194),
                    EncodedStrings.GetString(31290))
            },
            {
                AcceptanceId.VehicleSpeed,
                new NumericParameterIdentifier(
                    0x01,
                    ConstantLookup.GetValue(24),
                    0x01,
                    0x01,
                    ConstantLookup.GetValue(195),
                    "")
            },
            {
                AcceptanceId.Vin,
                new AsciiParameterIdentifier(
                    (byte)ConstantLookup.GetValue(27),
                    0x02,
                    0x01,
                    ConstantLookup.GetValue(29),
                    ConstantLookup.GetValue(196))
            },
        };
    }

    /// <summary>
    /// Returns the same read-only table instance on every call, not a copy.
    /// </summary>
    public IEnumerable<ResponseData> GetExpectedResponses()
    {
        return _expectedResponses;
    }

    /// <summary>
    /// Exposes the mutable dictionary itself, so an added or removed entry changes the lookups
    /// every caller sees.
    /// </summary>
    public IDictionary<AcceptanceId, IParameterIdentifier> ParameterIdentifiers
    {
        get { return _parameterIdentifiers; }
    }

    /// <summary>
    /// Builds a fresh two-entry array per call, so callers never share state through it. Both
    /// entries carry the responseIds argument as their unique response ids.
    /// </summary>
    public IEnumerable<ResponseData> GetExpectedResponsesForService(byte requestServiceId, uint[] responseIds)
    {
        ResponseData[] expectedResponses =
        {
            new ResponseData
            {
                // The positive pattern byte is requestServiceId plus ConstantLookup.GetValue(38),
                // cast to byte, so a sum above 255 wraps modulo 256. The negative pattern is
                // ConstantLookup.GetValue(16) followed by the request service id, each compared
                // under the same full mask byte.
                ResponseType = ResponseType.Positive,
                PatternData = new List<byte>(1) { (byte)(requestServiceId + ConstantLookup.GetValue(38)) },
                MaskData = new List<byte>(1) { (byte)ConstantLookup.GetValue(42) },
                UniqueResponseIds = responseIds,
            },
            new ResponseData
            {
                ResponseType = ResponseType.Negative,
                PatternData = new List<byte> { (byte)ConstantLookup.GetValue(16), requestServiceId },
                MaskData = new List<byte> { (byte)ConstantLookup.GetValue(42), (byte)ConstantLookup.GetValue(42) },
                UniqueResponseIds = responseIds,
            },
        };

        return expectedResponses;
    }
}
