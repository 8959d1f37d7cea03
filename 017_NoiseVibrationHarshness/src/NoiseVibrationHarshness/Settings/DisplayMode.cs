/*
 * How axes are shown: one axis, vector sum, average or peak. Each mode carries a resource key for
 * its localized label.
 */
using System.ComponentModel;
using QuavoRix.Globalization;

namespace NoiseVibrationHarshness.Settings;

[TypeConverter(typeof(NvhEnumLocalizationConverter))]
public enum DisplayMode
{
    [ResourceName("Enum_DisplayMode_Single")]
    SingleAxis,

    [ResourceName("Enum_DisplayMode_VectorSum")]
    VectorSum,

    [ResourceName("Enum_DisplayMode_Average")]
    Average,

    [ResourceName("Enum_DisplayMode_Peak")]
    Peak
}
