using System;

namespace Velbebex.VehicleCommunications.Iso22900.Can;

/// <summary>
/// The ISO-15765-4 acceptance IDs.
/// </summary>
[Serializable]
public enum AcceptanceId : uint
{
    /// <summary>
    /// No acceptance ID.
    /// </summary>
    None = 0,

    /// <summary>
    /// Vehicle Identification Number.
    /// </summary>
    VehicleIdentificationNumber,

    /// <summary>
    /// Engine speed.
    /// </summary>
    EngineSpeed,
        
    /// <summary>
    /// Road speed.
    /// </summary>
    RoadSpeed
}
