/*
 * Maps each vibration type to the colour used to draw it, with each colour built once as a static
 * field from three components passed to Color.FromArgb.
 */
using System.Drawing;
using NoiseVibrationHarshness.Vibrations;


internal static class VibrationColors
{
    internal static readonly Color EngineSpeedColor = Color.FromArgb(ConstantProvider.ith(121), ConstantProvider.ith(31), ConstantProvider.ith(173));
    internal static readonly Color WheelColor = Color.FromArgb(ConstantProvider.ith(468), ConstantProvider.ith(335), ConstantProvider.ith(33));
    internal static readonly Color PropshaftColor = Color.FromArgb(ConstantProvider.ith(443), ConstantProvider.ith(304), ConstantProvider.ith(4));
    internal static readonly Color RearWheelColor = Color.FromArgb(ConstantProvider.ith(506), ConstantProvider.ith(168), ConstantProvider.ith(507));

    internal static Color GetVibrationColor(VibrationType vibrationType)
    {
        // Wheel and front-wheel vibrations share one colour, and any type not listed falls back to
        // the system control colour.
        switch (vibrationType)
        {
            case VibrationType.EngineSpeed:
                return EngineSpeedColor;
            case VibrationType.WheelVibration:
            case VibrationType.FrontWheelVibration:
                return WheelColor;
            case VibrationType.RearWheelVibration:
                return RearWheelColor;
            case VibrationType.PropshaftVibration:
                return PropshaftColor;
            default:
                return SystemColors.Control;
        }
    }
}
