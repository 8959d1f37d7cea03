using System.ComponentModel;
using QuavoRix.Globalization;

namespace NoiseVibrationHarshness.Gui;

[TypeConverter("NvhEnumLocalizationConverter")]
public enum NVHTab
{
    [ResourceName("Enum_NVHTab_SensorSetup")]
    Sensor,

    [ResourceName("Enum_NVHTab_TachometerSetup")]
    Tachometer,

    [ResourceName("Enum_NVHTab_VehicleInformation")]
    VehicleInfo,

    [ResourceName("Enum_NVHTab_RecordAndAnalyze")]
    RecordAnalyse,
}
