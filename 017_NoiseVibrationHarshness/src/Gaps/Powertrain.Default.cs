using NoiseVibrationHarshness.DataTypes;
using NoiseVibrationHarshness.Vibrations;

namespace NoiseVibrationHarshness.VehicleDetails;

public partial class Powertrain
{
    /// <summary>
    /// A new vehicle to fill in: no make or model yet, a four-cylinder inline petrol engine, a five-speed
    /// manual gearbox with rear-wheel-drive ratios, and the default tyre on both axles.
    /// </summary>
    public Powertrain(TireCorrectionFactorsLookup tireCorrectionFactorsLookup)
        : this(
            new Model(),
            new Engine(string.Empty, EngineType.Petrol, 4, EngineConfiguration.Inline),
            new Transmission([3.58, 2.02, 1.35, 1.0, 0.81], new EndGearRatios(3.73, 3.73, 1.0, 1.0), string.Empty, TransmissionGearType.Manual),
            new Tire(tireCorrectionFactorsLookup),
            new Tire(tireCorrectionFactorsLookup))
    {
    }
}
