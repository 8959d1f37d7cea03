namespace NoiseVibrationHarshness.VehicleDetails;

/// <summary>
/// Standard is zero, so Undefined is not the default.
/// </summary>
public enum PowertrainType
{
    Standard,

    CVT,

    Hybrid,

    // a powertrain of no particular kind (the base class)
    Undefined
}
