/*
 * Element names used when channel options, sensor controls and advanced options go to and from
 * XML. The constants are public const, so their text is compiled into every assembly that uses
 * them, and a change means rebuilding those assemblies too. Changing any text also stops existing
 * files from matching the new name.
 */
namespace NoiseVibrationHarshness.Gui;

public static class UiXmlTags
{
    // ChannelOptions Tags
    public const string ChannelOptionsRootXmlElement = "ChannelOptions";
    public const string ChannelOptionsPrimaryVoltageRangeXmlElement = "PrimaryVoltageRange";
    /// <summary>
    /// The element text is "TriggerSignalIndex", not the constant's name, and readers match on the
    /// text.
    /// </summary>
    public const string ChannelOptionsTriggerTypeXmlElement = "TriggerSignalIndex";

    public const string ChannelOptionsPpmXmlElement = "PPM";

    public const string ChannelOptionsStaticRpmXmlElement = "StaticRpm";

    // Sensor Controls Tags
    public const string SensorModeXmlElement = "SensorSetup";

    public const string NumberOfBoxesXmlElement = "SensorNoOfBoxes";

    public const string InterfaceXmlElement = "Interface";
    public const string InterfaceNameXmlElement = "InterfaceName";

    public const string InterfaceOutputOutputConfigXmlElement = "InterfaceOutputConfig";

    public const string SensorNumberXmlElement = "SensorNumber";
    public const string SensorNameXmlElement = "SensorName";
    public const string SensorOrientationXmlElement = "SensorOrientation";
    public const string SensorNotesXmlElement = "SensorNotes";

    public const string NvhBoxConfigXmlElement = "NVHBox";
    public const string NvhBoxCalibrationXmlElement = "NVHBoxCalibration";

    /// <summary>
    /// The element is written as "SensorLocation", whatever the constant is called.
    /// </summary>
    public const string NvhBoxVoltageRangeXmlElement = "SensorLocation";

    public const string PhysicalChannelIndexXmlElement = "PhysicalChannelIndex";
    public const string NvhBoxModeXmlElement = "NVHBoxMode";

    // Advanced Options Tags
    public const string AdvancedOptionsFrequencyUnitsXmlElement = "FrequencyUnits";

    /// <summary>
    /// The element is written as "UserRulers".
    /// </summary>
    public const string AdvancedOptionsUserRulesXmlElement = "UserRulers";

    public const string AdvancedOptionsShortTimeFftTimeXmlElement = "ShortTimeFFT_Time";
    public const string AdvancedOptionsMaxSignalHistorySizeXmlElement = "MaxSignalHistorySize";
}
