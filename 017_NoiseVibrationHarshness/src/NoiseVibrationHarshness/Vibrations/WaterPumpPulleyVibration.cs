using NoiseVibrationHarshness.Vibrations.EngineSpeed;

namespace NoiseVibrationHarshness.Vibrations;

/// <summary>
///     Represents an engine-mounted water pump that is driven by the serpentine belt.
/// </summary>
public class WaterPumpPulleyVibration(VibrationController vibrationController)
    : PulleyVibration(vibrationController)
{
    /// <inheritdoc />
    public override string DisplayName => Properties.Resources.VibrationType_WaterPump;

    /// <inheritdoc />
    public override VibrationType Type => VibrationType.WaterPumpPulley;

    /// <inheritdoc />
    public override double? PulleyValue => VibrationController?.Powertrain.Engine.PulleyValues.WaterPump;

    /// <inheritdoc />
    public override string Tag => "AncillaryWater";
}
