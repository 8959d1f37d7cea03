namespace NoiseVibrationHarshness.VehicleDetails;

public enum PowertrainType
{
    Standard,

    CVT,

    Hybrid
}
