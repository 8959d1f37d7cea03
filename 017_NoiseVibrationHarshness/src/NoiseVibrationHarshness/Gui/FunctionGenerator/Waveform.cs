/*
 * The two function generator waveforms, each with a resource key for its localized name.
 */
using System.ComponentModel;

using QuavoRix.Globalization;

namespace NoiseVibrationHarshness.Gui.FunctionGenerator;

[TypeConverter("NvhEnumLocalizationConverter")]
public enum Waveform
{
    [ResourceName("Enum_WaveForm_Sine")]
    Sine,

    [ResourceName("Enum_WaveForm_Square")]
    Square,
}
