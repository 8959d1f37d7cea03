namespace Velbebex.VehicleCommunications.VciCommon;

/// <summary>
/// The <see cref="CustomVehicleInterfaceType"/> values under the names the tachometer configuration uses.
/// </summary>
public static class VciCustomVehicleTypes
{
    /// <summary>Vehicle types defined for OBD over J2534.</summary>
    public const CustomVehicleInterfaceType ObdDynamic = CustomVehicleInterfaceType.J2534;

    /// <summary>Vehicles of the vehicle PDU definitions file, over the D-PDU API (ISO 22900).</summary>
    public const CustomVehicleInterfaceType VehiclePduDefinitonsFile = CustomVehicleInterfaceType.ISO22900;
}
