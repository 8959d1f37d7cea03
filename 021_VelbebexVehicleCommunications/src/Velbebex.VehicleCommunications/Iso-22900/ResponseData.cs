using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Velbebex.VehicleCommunications.Iso22900;

/// <summary>
/// Represents a <see cref="PduMessageBuffer"/> structure.
/// </summary>
[SuppressMessage("Style", "IDE0032:Use auto property", Justification = "Readability")]
public sealed class ResponseData
{
    private readonly ResponseType responseType;
    private readonly IList<byte> maskData;
    private readonly IList<byte> patternData;
    private readonly IEnumerable<uint> uniqueResponseIds;

    /// <summary>
    /// Gets <see cref="ResponseType"/>.
    /// </summary>
    public required ResponseType ResponseType { get => this.responseType; init => this.responseType = value; }

    /// <summary>
    /// Gets <see cref="IList{T}"/> of <see cref="byte"/>, where only the bits in that are one, qualifies for comparison.
    /// </summary>
    public required IList<byte> MaskData { get => this.maskData; init => this.maskData = value; }

    /// <summary>
    /// Gets <see cref="IList{T}"/> of <see cref="byte"/> to compare with.
    /// </summary>
    public required IList<byte> PatternData { get => this.patternData; init => this.patternData = value; }

    /// <summary>
    /// Gets <see cref="IEnumerable{T}"/> of <see cref="uint"/>, also known as unique response identifiers, or 29 bit identifiers.
    /// </summary>
    public required IEnumerable<uint> UniqueResponseIds { get => this.uniqueResponseIds; init => this.uniqueResponseIds = value; }

    /// <summary>
    /// Builds the native buffer for one response entry. The index is passed in as the flags value,
    /// and each list is copied to a fresh array, so later edits to the lists do not change the
    /// returned buffer.
    /// </summary>
    internal PduMessageBuffer ToNative(uint index)
    {
        // Starts from a zeroed struct, so any field no setter touches stays zero.
        var result = default(PduMessageBuffer);
        result.SetResponseType(this.ResponseType);
        result.SetFlags(index);
        result.SetMaskBuffer(this.PatternData.ToArray());
        result.SetDataBuffer(this.MaskData.ToArray());
        result.SetIdentifiers(this.UniqueResponseIds.ToArray());
        return result;
    }
}
