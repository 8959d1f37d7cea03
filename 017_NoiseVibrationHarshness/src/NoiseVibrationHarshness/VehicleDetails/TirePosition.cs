/*
 * Front (0, the default) or rear tyre position.
 */
namespace NoiseVibrationHarshness.VehicleDetails;

public enum TirePosition
{
    Front,

    Rear
}
