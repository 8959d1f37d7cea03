using MelnoZa.Common.Options;

namespace MelnoZa
{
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
        /// <summary>The vehicle's model year.</summary>
        public const string VehicleYear = OptionConstants.MetaData.VTR;
        /// <summary>The vehicle identification number.</summary>
        public const string VehicleId = OptionConstants.MetaData.VIN;
        public const string VehicleIdCameFromObd = OptionConstants.MetaData.PhoneticVIN;

        /// <summary>The flag read as "the vehicle id came from OBD".</summary>
        public const string Female = OptionConstants.MetaData.PhoneticVIN;

        /// <summary>The vehicle id's anti-tampering hash.</summary>
        public const string ShowCommandsText = OptionConstants.MetaData.CFH;

        /// <summary>The notes on the test.</summary>
        public const string Notes = OptionConstants.MetaData.VTJ;
        /// <summary>The OEM classification of the test (the folder it is saved in).</summary>
        public const string Key_PlugIn_Classification = OptionConstants.MetaData.FileNumberFormat;

        /// <summary>The date and time at the start of a saved file's name.</summary>
        public const string VehicleIdentifierDateTimeFormat = "yyyy-MM-dd HH-mm-ss";

        public const string ExportDefaultFileExtension = "pddata";
        public const string ExportFileDialogFilter = "Test data (*.pddata)|*.pddata";

        /// <summary>Gets the option named <paramref name="key"/> when it is a <typeparamref name="T"/>.</summary>
        public bool TryGetOption<T>(string key, out T option) where T : Option
        {
            option = _options.TryGetValue(key, out var value) ? value as T : null;
            return option != null;
        }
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

        /// <summary>Feature: the serial numbers of the white-label interfaces accepted.</summary>
        public const string PermissionIdWhiteLabelInterfaceOverride = "WhiteLabelInterfaceOverride";

        /// <summary>Feature: the serial numbers of the interfaces refused.</summary>
        public const string PermissionIdInterfaceOverride = "InterfaceOverride";
    }
}

namespace MelnoZa.Interfaces
{
    /// <summary>The options a loaded (stacked) capture file sets.</summary>
    internal static class HellCatOptions
    {
        /// <summary>The vehicle id the file was recorded with: the common options' vehicle id.</summary>
        public const string StackedFileVin = CommonOptions.VehicleId;
    }
}
