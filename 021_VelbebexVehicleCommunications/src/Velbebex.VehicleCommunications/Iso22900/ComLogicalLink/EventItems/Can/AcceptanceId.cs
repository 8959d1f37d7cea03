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
    RoadSpeed,

    // The same acceptance IDs under the names the link manager, the scan sequences and the protocols use.
    Vin = VehicleIdentificationNumber,
    /// <summary>
    /// These aliases only reuse 1, 2 and 3. No name here maps to a new acceptance ID.
    /// </summary>
    EngineRoadSpeed = EngineSpeed,
    VehicleRoadSpeed = RoadSpeed,
    VehicleSpeed = RoadSpeed,
    /// <summary>
    /// ResponseId, ReceiveIdentification0 and EngineRoadSpeed all equal EngineSpeed (2).
    /// </summary>
    ResponseId = EngineSpeed,
    Iso27145RelatedResponseId = RoadSpeed,
    J1939ResponseId = VehicleIdentificationNumber,
    ReceiveIdentification0 = EngineSpeed,
    ReceiveIdentification1 = RoadSpeed,
    ReceiveIdentification2 = VehicleIdentificationNumber
}
