using System.Diagnostics.CodeAnalysis;

namespace Velbebex.VehicleCommunications.Iso22900;

/// <summary>
/// Represents a <see cref="SESSION_FIELD_SESSION_TIMING"/> structure.
/// </summary>
[SuppressMessage("Performance", "CA1815:Override equals and operator equals on values", Justification = "Not supported")]
public readonly struct StructFieldSessionTiming : ITimingData
{
    /// <summary>
    /// Gets session code, that the DLL understand as a set of all timing values concerning this session.
    /// </summary>
    public ushort Session { get; }

    /// <summary>
    /// Gets maximum time in milliseconds that the client waits for a response for a request.
    /// </summary>
    public byte P2MaxHigh { get; }

    /// <summary>
    /// Gets maximum time in milliseconds that the client waits for a response for a request.
    /// </summary>
    public byte P2MaxLow { get; }

    /// <summary>
    /// Gets maximum time in milliseconds that the client waits for next response when a server send a negative response
    /// that the request was correct but the server is busy.
    /// </summary>
    public byte P2StarHigh { get; }

    /// <summary>
    /// Gets maximum time in milliseconds that the client waits for next response when a server send a negative response
    /// that the request was correct but the server is busy.
    /// </summary>
    public byte P2StarLow { get; }
}
