/*
 * Holds the shared behaviour of the CAN protocol variants. The constructor builds a fixed pair of
 * expected response patterns and a map of parameter identifiers. Subclasses supply the name,
 * address size, parameter lists and the conversion of raw ID bytes. GetExpectedResponsesForService
 * builds service-specific patterns on demand, separate from the fixed pair.
 */
using Velbebex.VehicleCommunications.Iso22900;
using Velbebex.VehicleCommunications.Iso22900.Can;
using Velbebex.VehicleCommunications.Iso22900.Can.ParameterIdentifiers;
using Velbebex.VehicleCommunications.Iso22900.Can.Protocols;
using System;
using System.Collections.Generic;

internal abstract class CanProtocolBase2 : IIso22900Protocol
{
    private readonly IEnumerable<ResponseData> expectedResponses;

    private readonly IDictionary<AcceptanceId, IParameterIdentifier> parameterIdentifiers;

    public abstract string Name { get; }

    public abstract CanAddressSize AddressSize { get; }

    public abstract IList<ComParameter> ConfigParameters { get; }

    public abstract IList<ComParameter> InitParameters { get; }

    private const string canIdFormula = "((256 * a) + b) / 4";

    protected CanProtocolBase2()
    {
        // The positive response matches one masked byte, and the flow control response matches two
        // masked bytes. Both accept only a single response ID.
        this.expectedResponses = new ReadOnlyArrayList<ResponseData>(new ResponseData[]
        {
            new()
            {
                ResponseType = ResponseType.PositiveResponse,
                PatternData = [(byte)ConstantLookup.ard(177)],
                MaskData = [(byte)ConstantLookup.ard(42)],
                UniqueResponseIds = new SingleItemList<uint>((uint)ConstantLookup.ard(110))
            },
            new()
            {
                ResponseType = ResponseType.FlowControl,
                PatternData = [(byte)ConstantLookup.ard(16), (byte)ConstantLookup.ard(119)],
                MaskData = [(byte)ConstantLookup.ard(42), (byte)ConstantLookup.ard(42)],
                UniqueResponseIds = new SingleItemList<uint>((uint)ConstantLookup.ard(110))
            }
        });

        // Keys 1 to 3 map to two numeric identifiers and one ASCII identifier. Their arguments
        // come from ConstantLookup, except the literal widths and one text field.
        parameterIdentifiers = new Dictionary<AcceptanceId, IParameterIdentifier>()
        {
            {
                (AcceptanceId)2u,
                new NumericParameterIdentifier((byte)ConstantLookup.ard(119), ConstantLookup.ard(205), 2, 2, ConstantLookup.ard(194), EncodedStrings.GetString(25555))
            },
            {
                (AcceptanceId)3u,
                new NumericParameterIdentifier((byte)ConstantLookup.ard(119), ConstantLookup.ard(206), 2, 1, ConstantLookup.ard(195), string.Empty)
            },
            {
                (AcceptanceId)1u,
                new AsciiParameterIdentifier((byte)ConstantLookup.ard(119), ConstantLookup.ard(207), 2, ConstantLookup.ard(29), ConstantLookup.ard(196))
            }
        };
    }

    /// <summary>
    /// Every call returns the same list instance built in the constructor.
    /// </summary>
    public IEnumerable<ResponseData> GetResponses()
    {
        return this.expectedResponses;
    }

    public IDictionary<AcceptanceId, IParameterIdentifier> ParameterIdentifiers
        => this.parameterIdentifiers;

    /// <summary>
    /// A new array is built on each call. The responseId array is stored by reference, so later
    /// changes by the caller show up in both entries.
    /// </summary>
    public IEnumerable<ResponseData> GetExpectedResponsesForService(byte service, uint[] responseId)
    {
        return new ResponseData[]
        {
            new()
            {
                ResponseType = ResponseType.PositiveResponse,
                PatternData = [(byte)(service + ConstantLookup.ard(38))],
                MaskData = [(byte)ConstantLookup.ard(42)],
                UniqueResponseIds = responseId
            },
            new()
            {
                ResponseType = ResponseType.FlowControl,
                PatternData = [(byte)ConstantLookup.ard(16), service],
                MaskData = [(byte)ConstantLookup.ard(42), (byte)ConstantLookup.ard(42)],
                UniqueResponseIds = responseId
            }
        };
    }

    /// <summary>
    /// Each subclass turns raw ID bytes into its request and response ComParameters here.
    /// </summary>
    internal abstract IEnumerable<ComParameter> ExtractItemDataCore(ReadOnlySpan<byte> data);
}
