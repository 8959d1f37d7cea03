using System;

namespace Velbebex.Automotive.OBD;

/// <summary>
/// An exception raised when a Vehicle is not connected and something is attempted.
/// </summary>
public class ObdiiVehicleNotConnectedException : Exception
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ObdiiVehicleNotConnectedException"/> class.
    /// </summary>
    public ObdiiVehicleNotConnectedException()
        : base("The operation you attempted on the OBDII device failed because the OBDII device is not yet connected.")
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ObdiiVehicleNotConnectedException"/> class.
    /// </summary>
    /// <param name="message">A message describing the exception.</param>
    public ObdiiVehicleNotConnectedException(string message)
        : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ObdiiVehicleNotConnectedException"/> class.
    /// </summary>
    /// <param name="message">A message describing the exception.</param>
    /// <param name="innerException">The exception that is the cause of the current exception.</param>
    public ObdiiVehicleNotConnectedException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
