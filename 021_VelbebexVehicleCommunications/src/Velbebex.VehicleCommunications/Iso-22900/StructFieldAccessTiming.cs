using System.Diagnostics.CodeAnalysis;

namespace Velbebex.VehicleCommunications.Iso22900;

/// <summary>
/// Represents a <see cref="SESSION_FIELD_ACCESS_TIMING"/> structure.
/// </summary>
[SuppressMessage("Performance", "CA1815:Override equals and operator equals on values", Justification = "Not supported")]
public readonly struct StructFieldAccessTiming : ITimingData
{
    /// <summary>
    /// Gets minimum time in milliseconds that the DLL waits before it starts sending a request.
    /// </summary>
    public byte P2Min { get; }

    /// <summary>
    /// Gets maximum time in milliseconds that the DLL waits for a response for a request.
    /// </summary>
    public byte P2Max { get; }

    /// <summary>
    /// Gets minimum time in milliseconds that the DLL waits between requests.
    /// </summary>
    public byte P3Min { get; }

    /// <summary>
    /// Gets maximum time in milliseconds that the DLL waits between responses.
    /// </summary>
    public byte P3Max { get; }

    /// <summary>
    /// Gets minimum time in milliseconds that the DLL waits between sent request and received response.
    /// </summary>
    public byte P4Min { get; }

    /// <summary>
    /// Gets value, that the DLL understand as a set of all timing values concerning this session.
    /// </summary>
    public byte TimingSet { get; }
}
