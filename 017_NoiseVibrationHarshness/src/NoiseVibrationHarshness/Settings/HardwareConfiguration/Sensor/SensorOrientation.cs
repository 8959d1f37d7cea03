/*
 * Sensor mounting directions with localized labels. Unspecified is value 0, so an unset field
 * reads as Unspecified. Three of the resource keys share a ThreeAxisNoMathResult prefix.
 */
using System.ComponentModel;
using QuavoRix.Globalization;

namespace NoiseVibrationHarshness.Settings.HardwareConfiguration.Sensor;

[TypeConverter(typeof(NvhEnumLocalizationConverter))]
public enum SensorOrientation
{
    [ResourceName("Enum_SensorOrientation_Unspecified")]
    Unspecified,

    [ResourceName("Enum_SensorOrientation_ThreeAxisNoMathResultForeAft")]
    ForeAft,

    [ResourceName("Enum_SensorOrientation_ThreeAxisNoMathResultVertical")]
    Vertical,

    [ResourceName("Enum_SensorOrientation_ThreeAxisNoMathResultLateral")]
    Lateral
}
