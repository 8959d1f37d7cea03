using NoiseVibrationHarshness.Gui.RecordAndAnalyze;
using NoiseVibrationHarshness.Vibrations.EngineSpeed;

namespace NoiseVibrationHarshness.Vibrations;

/// <summary>
///     Represents some help text about vibration types that can then be shown where relevant.
/// </summary>
public class VibrationHelp
{
    /// <summary>
    ///     Gets the help text for a given vibration type.
    /// </summary>
    /// <param name="vibrationType">The vibration type to get the help text for.</param>
    /// <returns>The help text string, or <see cref="string.Empty" /> if not available.</returns>
    public static string GetInformationForVibrationType(VibrationType vibrationType)
    {
        // Only engine speed, wheel and propshaft vibrations have help text. Every other type gets
        // an empty string.
        if (vibrationType == VibrationType.EngineSpeed)
        {
            return
                Properties.Resources
                    .EngineSpeedVibration_EngineSpeedDefault_An_engine_speed_related_vibration_would_usually_always_occur_at_the_same_engine_RPM_speed_regardless_of_vehicle_speed__This_type_of_vibration_can_usually_be_detected_with_the_vehicle_stopped__although_sometimes_it_may_only_show_up_under_a_load__;
        }

        if (vibrationType is VibrationType.WheelVibration or VibrationType.WheelVibration)
        {
            return Properties.Resources
                .WheelVibration_ToolTipTextUndecorated_Tire_speed_related_vibrations_are_caused_by_a_component_rotating_the_same_speed_as_the_tires_that_is_out_of_round_or_out_of_balance_;
        }

        if (vibrationType == VibrationType.PropshaftVibration)
        {
            return Properties.Resources
                .PropshaftVibration_ToolTipTextUndecorated_Propshaft_speed_related_vibrations_are_generally_caused_by_a_component_rotating_the_same_speed_as_the_propshaft_;
        }

        return string.Empty;
    }
}
