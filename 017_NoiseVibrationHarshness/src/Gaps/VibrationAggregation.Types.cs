using NoiseVibrationHarshness.Vibrations;

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Panels.Diagram;

public partial class VibrationAggregation
{
    /// <summary>
    /// Whether the vehicle diagram has a table for vibrations of <paramref name="type"/> (the tables the
    /// diagram's view model holds: engine, wheels, front wheels, propshaft and alternator pulley).
    /// </summary>
    internal static bool IsSupportedType(VibrationType type) => type
        is VibrationType.EngineSpeed
        or VibrationType.WheelVibration
        or VibrationType.FrontWheelVibration
        or VibrationType.PropshaftVibration
        or VibrationType.AlternatorPully;
}
