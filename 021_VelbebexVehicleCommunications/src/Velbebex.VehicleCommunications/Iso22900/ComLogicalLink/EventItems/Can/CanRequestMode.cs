namespace Velbebex.VehicleCommunications.Iso22900.Can;

/// <summary>
/// The different ways to send a request.
/// </summary>
public enum CanRequestMode : uint
{
    /// <summary>
    /// Sent to one ECU.
    /// </summary>
    Physical = 0x01,
        
    /// <summary>
    /// Sent to many ECUs.
    /// </summary>
    Functional = 0x02
}
