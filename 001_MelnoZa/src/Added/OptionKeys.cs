namespace MelnoZa
{
    /// <summary>
    /// The keys of the common options (<see cref="CommonOptions"/>); the plug-ins and the preferences read
    /// the same options under these names.
    /// </summary>
    public static class OptionConstants
    {
        public static class Diagnostics
        {
            public const string TraceToDebugOutput = "TraceToDebugOutput";
        }

        public static class MeasuredValues
        {
            public const string MeasurementSystem = "MeasurementSystem";
            public const string RoadSpeedUnit = "RoadSpeedUnit";
            public const string TemperatureUnit = "TemperatureUnit";
            public const string PressureUnit = "PressureUnit";
        }

        public static class MSPickupOffset
        {
            public const string LFA = "PickupOffsetLFA";
            public const string LFO = "PickupOffsetLFO";
        }

        public static class Temporary
        {
            public const string SelectedTab = "SelectedTab";
        }

        public static class DataAcquisition
        {
            public const string RoadChannels = "RoadChannels";
            public const string MSSampleLength = "SampleLength";
        }

        public static class MetaData
        {
            /// <summary>The vehicle's make.</summary>
            public const string CarMake = "Make";

            /// <summary>The vehicle's model.</summary>
            public const string CarModel = "Model";

            /// <summary>The vehicle's model year.</summary>
            public const string VTR = "Year";

            /// <summary>The notes on the test.</summary>
            public const string VTJ = "Notes";

            /// <summary>The vehicle identification number.</summary>
            public const string VIN = "VehicleId";

            /// <summary>The anti-tampering hash of the vehicle id.</summary>
            public const string CFH = "VehicleIdHash";

            /// <summary>True when the vehicle id was read from the vehicle (OBD).</summary>
            public const string PhoneticVIN = "VehicleIdCameFromObd";

            /// <summary>The OEM classification of the test (the folder it is saved in).</summary>
            public const string FileNumberFormat = "Classification";
        }
    }

    /// <summary>
    /// The keys of the user's preferences the preferences form edits; the unit keys are those of the common options.
    /// </summary>
    public static class UserPreferenceKeywords
    {
        public const string DiagLogDirectory = "DiagLogDirectory";
        public const string DiagLogFilePattern = "DiagLogFilePattern";
        public const string TraxClient = "TraxClient";
        public const string VerboseLogging = "VerboseLogging";
        public const string NetworkInterface = "NetworkInterface";
        public const string ReadTestInterval = "ReadTestInterval";
        public const string MeasurementSystem = OptionConstants.MeasuredValues.MeasurementSystem;
        public const string AppTemperatureUnits = OptionConstants.MeasuredValues.TemperatureUnit;
        public const string AppPressureUnits = OptionConstants.MeasuredValues.PressureUnit;
        public const string AppSpeedUnits = OptionConstants.MeasuredValues.RoadSpeedUnit;
    }

    /// <summary>The names under which the main window reads and writes the vehicle details and saves files.</summary>
    public partial class CommonOptions
    {
        public const string VehicleMake = OptionConstants.MetaData.CarMake;
        public const string VehicleModel = OptionConstants.MetaData.CarModel;
        public const string VehicleYear = OptionConstants.MetaData.VTR;
        public const string VehicleId = OptionConstants.MetaData.VIN;
        public const string VehicleIdCameFromObd = OptionConstants.MetaData.PhoneticVIN;

        /// <summary>The flag read as "the vehicle id came from OBD".</summary>
        public const string Female = OptionConstants.MetaData.PhoneticVIN;

        /// <summary>The vehicle id's anti-tampering hash.</summary>
        public const string ShowCommandsText = OptionConstants.MetaData.CFH;

        public const string Notes = OptionConstants.MetaData.VTJ;
        public const string Key_PlugIn_Classification = OptionConstants.MetaData.FileNumberFormat;

        /// <summary>The date and time at the start of a saved file's name.</summary>
        public const string VehicleIdentifierDateTimeFormat = "yyyy-MM-dd HH-mm-ss";

        public const string ExportDefaultFileExtension = "pddata";
        public const string ExportFileDialogFilter = "Test data (*.pddata)|*.pddata";
    }

    /// <summary>
    /// The interfaces the main window accepts (<c>IsSupportedDevice</c>): the letter at index 1 of a product
    /// type names its family; the serial numbers of the white-label lists are written without the W&amp;D digit.
    /// </summary>
    internal static class WelleAndDienerConstants
    {
        public const char SmFirstCharConst = 'S';
        public const char GtcFirstCharConst = 'G';
        public const char XsmFirstCharConst = 'X';
        public const char CfFirstCharConst = 'C';
        public const string WdDigit = "WD";
        public const string GtcIndex = "GTC";
    }
}
