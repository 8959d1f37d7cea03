using Velbebex.Automotive.OBD.J2534;
using System;

namespace Velbebex.Automotive.OBD;

/// <summary>
/// An exception raised when messaging the vehicle through a J2534 interface fails.
/// </summary>
public class J2534VehicleMessagingException : VehicleMessagingException
{
    /// <summary>
    /// Gets the j2534 error code.
    /// </summary>
    private readonly PassThruError j2534ErrorCode;

    /// <summary>
    /// Initializes a new instance of the <see cref="J2534VehicleMessagingException"/> class.
    /// </summary>
    public J2534VehicleMessagingException()
        : base()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="J2534VehicleMessagingException"/> class.
    /// </summary>
    /// <param name="message">A message describing the exception.</param>
    public J2534VehicleMessagingException(string message)
        : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="J2534VehicleMessagingException"/> class.
    /// </summary>
    /// <param name="message">A message describing the exception.</param>
    /// <param name="innerException">The exception that is the cause of the current exception.</param>
    public J2534VehicleMessagingException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="J2534VehicleMessagingException"/> class.
    /// </summary>
    /// <param name="message">A message describing the exception.</param>
    /// <param name="j2534ErrorCode">A <see cref="PassThruError"/> value indicating the error number returned from the J2534 interface.</param>
    public J2534VehicleMessagingException(string message, PassThruError j2534ErrorCode)
        : base(message)
    {
        // Only this constructor stores a code. The others leave J2534ErrorCode at the enum's
        // default value.
        this.j2534ErrorCode = j2534ErrorCode;
    }

    /// <summary>
    /// Gets a <see cref="PassThruError"/> value indicating the error number returned from the J2534 interface.
    /// </summary>
    public PassThruError J2534ErrorCode => this.j2534ErrorCode;

    /// <summary>
    /// Creates a new appropriate exception class for the given error code based on the information provided.
    /// </summary>
    /// <param name="errorCode">The error code received from the device.</param>
    /// <param name="message">The message to include in the exception.</param>
    /// <returns>A J2534VehicleMessagingException containing the given information.</returns>
    internal static J2534VehicleMessagingException CreateException(PassThruError errorCode, string message)
    {
        // A full buffer maps to its own subclass so callers can catch it separately. That subclass
        // passes ERR_BUFFER_FULL to the base, so J2534ErrorCode still reports it. Every other code
        // keeps the base type.
        return errorCode switch
        {
            PassThruError.ERR_BUFFER_FULL => new J2534BufferFullException(message),
            _ => new J2534VehicleMessagingException(message, errorCode),
        };
    }
}
