namespace NoiseVibrationHarshness;

public enum VehicleTypeDefinitionsLoadedState
{
    NotYetLoaded,
    NoVehicleTypeDefinitionsPresent,
    Loaded,
    LastLoadFailed
}
