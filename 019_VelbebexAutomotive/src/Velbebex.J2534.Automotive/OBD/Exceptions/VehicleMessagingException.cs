using System;

namespace Velbebex.Automotive.OBD;

/// <summary>
/// The base class for all exceptions raised when something goes wrong reading or writing messages to the vehicle.
/// </summary>
public class VehicleMessagingException : Exception
{
    /// <summary>
    /// Initializes a new instance of the <see cref="VehicleMessagingException"/> class.
    /// </summary>
    public VehicleMessagingException()
        : base()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="VehicleMessagingException"/> class.
    /// </summary>
    /// <param name="message">A message describing the exception.</param>
    public VehicleMessagingException(string message)
        : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="VehicleMessagingException"/> class.
    /// </summary>
    /// <param name="message">A message describing the exception.</param>
    /// <param name="innerException">The exception that is the cause of the current exception.</param>
    public VehicleMessagingException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
