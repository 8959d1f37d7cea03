/*
 * Four tab pages, Sensor through RecordAnalyse with values 0 to 3, plus fifteen other names that
 * each equal one of them. Because aliases share a value, Enum.Parse of an alias yields its page,
 * while ToString of a page value may return any of that page's names. Each alias repeats its
 * page's ResourceName, so the localized label is the same either way.
 */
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

    // the names the wizard stages and the tab labels use for the same four tabs (in the order of the tab pages)
    [ResourceName("Enum_NVHTab_SensorSetup")] WelcomeStage = Sensor,
    [ResourceName("Enum_NVHTab_SensorSetup")] Setup = Sensor,
    [ResourceName("Enum_NVHTab_SensorSetup")] Recordings = Sensor,
    /// <summary>
    /// RecordAndAnalyze equals Sensor, not RecordAnalyse. Only VibrationViewer equals
    /// RecordAnalyse.
    /// </summary>
    [ResourceName("Enum_NVHTab_SensorSetup")] RecordAndAnalyze = Sensor,
    [ResourceName("Enum_NVHTab_TachometerSetup")] Comparisons = Tachometer,
    [ResourceName("Enum_NVHTab_TachometerSetup")] VersusOrder = Tachometer,
    [ResourceName("Enum_NVHTab_TachometerSetup")] ECUConfigurationWizard = Tachometer,
    [ResourceName("Enum_NVHTab_TachometerSetup")] TachometerStatus = Tachometer,
    [ResourceName("Enum_NVHTab_TachometerSetup")] Settings = Tachometer,
    /// <summary>
    /// SETUP and Setup are distinct names: SETUP is VehicleInfo, while Setup is Sensor.
    /// </summary>
    [ResourceName("Enum_NVHTab_VehicleInformation")] SETUP = VehicleInfo,
    [ResourceName("Enum_NVHTab_VehicleInformation")] PowertrainEditor = VehicleInfo,
    [ResourceName("Enum_NVHTab_VehicleInformation")] Record = VehicleInfo,
    [ResourceName("Enum_NVHTab_VehicleInformation")] EngineDefinition = VehicleInfo,
    [ResourceName("Enum_NVHTab_VehicleInformation")] TestHistory = VehicleInfo,
    [ResourceName("Enum_NVHTab_RecordAndAnalyze")] VibrationViewer = RecordAnalyse,
}
