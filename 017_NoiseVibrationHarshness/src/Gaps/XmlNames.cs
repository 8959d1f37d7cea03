namespace NoiseVibrationHarshness.Settings
{
    /// <summary>
    /// The XML element names of the voltage ranges (written and read under the same name).
    /// </summary>
    internal static class XmlStrings
    {
        public const string LocationWithinVehicleElementName = "LocationWithinVehicle";
    }
}

namespace NoiseVibrationHarshness.Settings.HardwareConfiguration
{
    /// <summary>
    /// The XML element names of the hardware configuration (as <see cref="NvhBoxConfiguration.SaveAsXml"/> writes them).
    /// </summary>
    internal static class NvhConstants
    {
        public const string NvhHardwareConfiguration = "NvhBoxConfiguration";
        public const string CalibrationValue = "CalibrationValue";
        public const string PhysicalChannelIndex = "PhysicalChannelIndex";
    }
}

namespace NoiseVibrationHarshness.VehicleDetails
{
    /// <summary>
    /// The XML names of a custom pulley: the element, and its name and short name attributes (written and read
    /// under the same names).
    /// </summary>
    internal static class NvhMeasurementXmlNodeName
    {
        public const string CustomPulley = "CustomPulley";
        public const string Name = "name";
        public const string ShortName = "shortName";
        public const string CustomPulleyDerivedName = Name;
        public const string CustomPulleyDerivedShortName = ShortName;
    }
}
