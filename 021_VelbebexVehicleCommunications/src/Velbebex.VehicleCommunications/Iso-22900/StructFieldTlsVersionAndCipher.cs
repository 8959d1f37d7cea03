using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Velbebex.VehicleCommunications.Iso22900;

/// <summary>
/// Represents a <see cref="SESSION_FIELD_TLS_VERSION_CIPHER"/> structure.
/// </summary>
[SuppressMessage("Performance", "CA1815:Override equals and operator equals on values", Justification = "Not supported")]
public readonly struct StructFieldTlsVersionAndCipher : ITimingData
{
    /// <summary>
    /// CipherList hands out this same array without copying it. Callers can overwrite entries, but
    /// Add and Remove throw NotSupportedException because arrays are fixed-size. On a default
    /// instance this field is null.
    /// </summary>
    private readonly ushort[] cipherList;

    /// <summary>
    /// Main version to support (mandatory). (1 => TLS 1.1 or DTLS 1.0)
    /// </summary>
    public byte MajorVersion { get; }

    /// <summary>
    /// Minor version to support (optional, could be 0).(1 => TLS 1.1 or DTLS 1.0)
    /// </summary>
    public byte MinorVersion { get; }

    /// <summary>
    /// Number of bytes / 2 in the list of the cipher suites (at least 1 !),
    /// <br/>&gt; only SECURITY connections, 1
    /// <br/>&lt; 6 = (8 - 2) cipher to avoid buffer overflow by defining nr of cipher &gt;= 8
    /// </summary>
    public byte CipherActEntries { get; }

    /// <summary>
    /// Cipher suites list.
    /// </summary>
    public IList<ushort> CipherList => this.cipherList;
}
