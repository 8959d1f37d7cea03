namespace Velbebex.VehicleCommunications.Rp1210.J1939Messages.Received;

/// <summary>
/// A received J1939 message that carries a vehicle speed.
/// </summary>
public interface IPreferredSpeedMessage
{
    float PreferredVehicleSpeedInKph { get; }

    float PreferredVehicleSpeedInMph { get; }
}
