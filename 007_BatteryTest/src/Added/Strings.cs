namespace BatteryTest
{
    /// <summary>
    /// Names of the options, resources and files the battery test reads.
    /// </summary>
    internal static class Strings
    {
        /// <summary>The common option of the system voltage.</summary>
        public const string IniFile_Voltage = "System voltage";

        /// <summary>The common option of the temperature unit (as <see cref="TemperatureUnitUserPreference"/> reads it).</summary>
        public const string IniFile_TemperatureUnit = MelnoZa.Common.Options.OptionConstants.MeasuredValues.TemperatureUnit;

        /// <summary>The common option of the measurement and marker unit.</summary>
        public const string IniFile_MeasurementAndMarkerUnit = "Unit used for measurements and markers";

        /// <summary>The application resource holding the reference CCA to start with.</summary>
        public const string Reg_PreheatMaxRetries = "BatteryTestReferenceCCA";

        /// <summary>The library beside the program that enables the import of raw battery data.</summary>
        public const string TestDataDll = "BatteryTestData.dll";

        /// <summary>Extension of a raw battery data file (gzip-compressed test data).</summary>
        public const string TestDataFileExt = ".btraw";
    }
}
