namespace NoiseVibrationHarshness;

public enum VehicleTypeDefinitionsLoadedState
{
    /// <summary>
    /// NotYetLoaded is zero, the state before any load.
    /// </summary>
    NotYetLoaded,
    NoVehicleTypeDefinitionsPresent,
    Loaded,
    LastLoadFailed,

    // the other names the callers give the same states
    NotLoaded = NotYetLoaded,
    FailedToLoad = LastLoadFailed,
    Corrupted = LastLoadFailed
}
