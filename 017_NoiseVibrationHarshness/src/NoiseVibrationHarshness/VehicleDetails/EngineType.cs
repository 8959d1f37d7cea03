/*
 * Engine fuel kinds, from Petrol (0, the default) through LPG (3).
 */
namespace NoiseVibrationHarshness.VehicleDetails;

public enum EngineType
{
    Petrol,

    Diesel,

    Hybrid,

    LPG
}
