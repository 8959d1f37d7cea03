namespace Velbebex.VehicleCommunications.Rp1210;

/// <summary>
/// Definitions of the different Parameter Group Numbers (PGN) for use in RP1210 applications.
/// </summary>
public static class ParameterGroupNumbers
{
    /// <summary>
    /// Electronic engine controller #1
    /// </summary>
    public const int ElectronicEngineController1 = 0xF004;

    /// <summary>
    /// Cruise control and vehicle speed
    /// </summary>
    public const int CruiseControlAndVehicleSpeed = 0xFEF1;

    /// <summary>
    /// Tachograph
    /// </summary>
    public const int Tachograph = 0xFE6C;

    /// <summary>
    /// Vehicle direction and speed
    /// </summary>
    public const int VehicleDirectionAndSpeedPgn = 0xFEE8;

    /// <summary>
    /// Wheel speed information
    /// </summary>
    public const int WheelSpeedInformation = 0xFEBF;

    /// <summary>
    /// High resolution wheel speed
    /// </summary>
    public const int HighResolutionWheelSpeed = 0xFE6E;

    /// <summary>
    /// Vehicle Identification Number
    /// </summary>
    public const int VehicleIdentificationNumber = 0xFEEC;
    
    /// <summary>
    /// Product Identification Number
    /// </summary>
    public const int ProductIdentificationNumber = 0xFF16;

    /// <summary>
    /// Request PGN message
    /// </summary>
    public const int Request = 0xEA00;
}
