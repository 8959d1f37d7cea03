using Velbebex.Automotive.OBD.J2534;
using System;

namespace Velbebex.Automotive.OBD;

/// <summary>
/// An exception raised when a given message at least partially failed due to buffers being full.
/// </summary>
public class J2534BufferFullException : J2534VehicleMessagingException
{
    /// <summary>
    /// Initializes a new instance of the <see cref="J2534BufferFullException"/> class.
    /// </summary>
    public J2534BufferFullException()
        : base()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="J2534BufferFullException"/> class.
    /// </summary>
    /// <param name="message">A message describing the exception.</param>
    public J2534BufferFullException(string message)
        : base(message, PassThruError.ERR_BUFFER_FULL)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="J2534BufferFullException"/> class.
    /// </summary>
    /// <param name="message">A message describing the exception.</param>
    /// <param name="innerException">The exception that is the cause of the current exception.</param>
    public J2534BufferFullException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
