namespace Velbebex.VehicleCommunications.Rp1210.J1939Messages.Received;

/// <summary>
/// The J1939 parameter group numbers that are requested or let through the message filter.
/// </summary>
public enum PGNs
{
    /// <summary>EEC1, engine speed.</summary>
    EngineSpeedAndTorque = ParameterGroupNumbers.ElectronicEngineController1,

    /// <summary>EEC2.</summary>
    Ecm1 = 0xF003,

    /// <summary>CCVS, wheel-based vehicle speed.</summary>
    CruiseControlAndVehicleSpeed = ParameterGroupNumbers.CruiseControlAndVehicleSpeed,

    /// <summary>TRF1.</summary>
    TransmissionFluidsTemperature1 = 0xFEF8,

    /// <summary>TRF2.</summary>
    TransmissionFluidsTemperature2 = 0xFD95,

    /// <summary>VI, vehicle identification.</summary>
    Vin = ParameterGroupNumbers.VehicleIdentificationNumber,

    /// <summary>Product identification number.</summary>
    Pin = ParameterGroupNumbers.ProductIdentificationNumber,

    /// <summary>Request PGN.</summary>
    Request = ParameterGroupNumbers.Request,
}
