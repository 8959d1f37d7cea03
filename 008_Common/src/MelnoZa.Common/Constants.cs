using System;
using System.Runtime.InteropServices;

namespace MelnoZa.Common
{
    /// <summary>
    /// Defines different types of constant values used by this class library.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The usage stats address id to use in case the new stat server is used
        /// </summary>
        public const string DefaultUsageStatsAddressId = "UA-00000000-0";

        #region Configuration keys

        /// <summary>
        /// The OEM Guid
        /// </summary>
        public const string KeyProgramOemGuid = "program.oemguid";
        /// <summary>
        /// The use sound
        /// </summary>
        public const string KeyProgramUseSound = "program.usesound";
        /// <summary>
        /// The measurement system
        /// </summary>
        public const string KeyProgramMeasurementSystem = "program.measurementsystem";
        /// <summary>
        /// The key vehicle id anti tampering hash
        /// </summary>
        public const string KeyVehicleIdAntiTamperingHash = "program.executionid";

        /// <summary>
        /// The unit temperature
        /// </summary>
        public const string KeyUnitTemperature = "unit.temperature";
        /// <summary>
        /// The unit pressure
        /// </summary>
        public const string KeyUnitPressure = "unit.pressure";
        /// <summary>
        /// The unit road speed
        /// </summary>
        public const string KeyUnitRoadSpeed = "unit.roadspeed";

        /// <summary>
        /// <para>A key for a test dataset member that contains the Vehicle make identification key</para>
        /// </summary>
        public const string KeyVehicleMake = "vehicle.make";
        /// <summary>
        /// <para>A key for a test dataset member that contains the Vehicle model identification key</para>
        /// </summary>
        public const string KeyVehicleModel = "vehicle.model";
        /// <summary>
        /// <para>A key for a test dataset member that contains the Vehicle engine identification key</para>
        /// </summary>
        public const string KeyVehicleEngine = "vehicle.engine";
        /// <summary>
        /// <para>A key for a test dataset member that contains the Vehicle year identification key</para>
        /// </summary>
        public const string KeyVehicleYear = "vehicle.year";
        /// <summary>
        /// The IDvehicle
        /// </summary>
        public const string KeyVehicleId = "vehicle.id";
        /// <summary>
        /// <para>If true, the Id field of the VehicleIdentityLite was initially read over OBD - so it has not been modified by the user.</para>
        /// <para>Default value: True</para>
        /// </summary>
        public const string KeyVehicleVehicleIdCameFromObd = "vehicle.vehicleIdCameFromObd";

        /// <summary>
        /// <para>A key for a test dataset member that contains the Vehicle Engine make identification key</para>
        /// </summary>
        public const string KeyVehicleEngineMake = KeyVehicleEngine + ".make";
        /// <summary>
        /// <para>A key for a test dataset member that contains the Vehicle Engine name identification key</para>
        /// </summary>
        public const string KeyVehicleEngineName = KeyVehicleEngine + ".name";
        /// <summary>
        /// <para>A key for a test dataset member that contains the Vehicle Engine cylinder count identification key</para>
        /// </summary>
        public const string KeyVehicleEngineCylinderCount = KeyVehicleEngine + ".cylindercount";
        /// <summary>
        /// <para>A key for a test dataset member that contains the Vehicle Engine cylinder displacement identification key</para>
        /// </summary>
        public const string KeyVehicleEngineCylinderDisplacement = KeyVehicleEngine + ".cylinderdisplacement";
        /// <summary>
        /// <para>A key for a test dataset member that contains the Vehicle Engine compression ratio identification key</para>
        /// </summary>
        public const string KeyVehicleEngineCompressionRatio = KeyVehicleEngine + ".compressionratio";
        /// <summary>
        /// <para>A key for a test dataset member that contains the user notes with respect to the measurement.</para>
        /// <para>Most recent value: test.notes</para>
        /// </summary>
        public const string KeyTestNotes = "test.notes";

        /// <summary>
        /// <para>A key for the phase offset of balance data.</para>
        /// <para>Most recent value: balance.Phase</para>
        /// </summary>
        public const string KeyPhaseOffset = "balance.Phase";

        /// <summary>
        /// <para>A key for the Start of preferences keys</para>
        /// <para>Value: hellcat.preferences</para>
        /// </summary>
        public const string KeyPreferencesStart = "hellcat.preferences";
        /// <summary>
        /// The Preferences Printing Paper size
        /// </summary>
        public const string KeyPreferencesPrintingPaperSize = "printing.papersize";
        /// <summary>
        /// The Preferences User Unit Measurement convention
        /// </summary>
        public const string KeyPreferencesUserMeasurementSystem = "user.measurementsystem";
        /// <summary>
        /// The Preferences User Language
        /// </summary>
        public const string KeyPreferencesUserLanguage = "user.language";
        /// <summary>
        /// The Preferences User Company
        /// </summary>
        public const string KeyPreferencesUserCompany = "user.company";
        /// <summary>
        /// The Preferences User Name
        /// </summary>
        public const string KeyPreferencesUserName = "user.name";
        /// <summary>
        /// The Preferences User phone number
        /// </summary>
        public const string KeyPreferencesUserTelephone = "user.telephone";
        /// <summary>
        /// The Preferences User address
        /// </summary>
        public const string KeyPreferencesUserAddress = "user.address";
        /// <summary>
        /// The Preferences User Logo
        /// </summary>
        public const string KeyPreferencesUserLogoType = "user.logotype";
        /// <summary>
        /// The Preferences User Save Directory
        /// </summary>
        public const string KeyPreferencesUserSaveDirectory = "user.savedirectory";
        /// <summary>
        /// GUID identifying a user if the usage statistics are enabled.
        /// </summary>
        public const string KeyPreferencesUsageStatsId = "usid";
        /// <summary>
        /// Whether verbose logging is enabled.
        /// </summary>
        public const string KeyPreferencesVerboseLogging = "hellcat.verboselogs";
        /// <summary>
        /// <para>If true, show the warning that after selecting a new test the old data will be lost. (default = true)</para>
        /// </summary>
        public const string KeyPreferencesUserShowSelectingNewTestWarning = "user.showselectingnewtestwarning__dnsad";
        /// <summary>
        /// The do not show NVH key request dialog when the scope is not licensed. default: false.
        /// </summary>
        public const string DoNotShowNvhKeyRequestDialogWhenScopeIsNotLicensed = "plugins.nvh.donotshowKeyrequestdialogwhenscopeisnotlicensed__dnsad";

        /// <summary>
        /// <para>If not <see langword="null" />, the URL to which to upload measured battery data.</para>
        /// </summary>
        public const string KeyPreferencesUserBatteryUploadApiUrl = "user.batteryuploadapiurl";

        #endregion

        #region Caption keys

        /// <summary>
        /// <para>Caption for the OEM Guid data on the <see cref="ScopeConfigurationControl"/></para>
        /// </summary>
        public const string CaptionOemGuid = "OEM Guid";

        #endregion

        #region File filters

        /// <summary>
        /// An open file filter to import all files
        /// </summary>
        public const string AllFilesFileFilter = "All files (*.*)|*.*";

        /// <summary>
        /// An open file filter to import datasets
        /// </summary>
        public const string DataSetFileFilter = "Dataset (*.dsb)|*.dsb";
        /// <summary>
        /// An open file filter to import a signal, both in Dia or HellCat format
        /// </summary>
        public const string SignalFileFilter = "Signal (*.Signal)|*.Signal";
        /// <summary>
        /// An open file filter to import multiple signals, both in Dia or HellCat format
        /// </summary>
        public const string SignalsFileFilter = "Signals (*.Signals)|*.Signals";
        /// <summary>
        /// An open and save file filter to import or export multiple signals
        /// </summary>
        public const string SignalAndSignalsFileFilter = "Signals (*.Signal;*.Signals)|*.Signal;*.Signals";

        /// <summary>
        /// An open file filter to import a file in psd format (is the measurement version on demand of the generic psdata)
        /// </summary>
        public const string GarraRio5DataFileFilter = "GarraRio5 file (*.psd)|*.psd";
        /// <summary>
        /// An open file filter to import or export a file in psdata format
        /// </summary>
        public const string GarraRio6DataFileFilter = "GarraRio6 file (*.psdata)|*.psdata";
        /// <summary>
        /// An open or save file filter to import or export data in comma separated values format
        /// </summary>
        public const string CsvFileFilter = "Comma separated values (*.csv)|*.csv";
        /// <summary>
        /// An open or save file filter to import or export data in a GarraRio export format
        /// </summary>
        public const string GarraRioExportFileFilter = "GarraRio export (*.txt)|*.txt";

        #endregion

	    #region File name constants

	    /// <summary>
        /// <para>Preferences file name</para>
        /// </summary>
        public const string KeyPreferencesFilename = "HellCat.Preferences";
   
        /// <summary>
        /// <para>Vehicle library file name</para>
        /// </summary>
        public const string KeyVehicleLibraryFilename = "HellCat.Vehicles";
        /// <summary>
        /// <para>Vht library file name</para>
        /// </summary>
        public const string KeyVehicleVinLibraryFilename = "HellCat.Vehicles.Vin";

        #endregion

        #region Import filter

        /// <summary>
        /// This filter can be used to import any supported data
        /// </summary>
        public const string ImportDialogFilter = SignalAndSignalsFileFilter + "|"
                               + GarraRio5DataFileFilter + "|"
                               + GarraRio6DataFileFilter + "|"
                               + CsvFileFilter + "|"
                               + GarraRioExportFileFilter + "|"
                               + AllFilesFileFilter + "|"
                               + DataSetFileFilter;

        /// <summary>
        /// A file filter to export a Signal in Dia or HellCat format.
        /// </summary>
        /// <remarks>The default extension of the format is .Signal</remarks>
        public const string ExportDialogFilterOne = SignalFileFilter;

        /// <summary>
        /// A file filter to export multiple signals in Dia or HellCat format.
        /// </summary>
        /// <remarks>The default extension of the format is .Signals</remarks>
        public const string ExportDialogFilter = SignalsFileFilter;

        /// <summary>
        /// A title for the application, always written without spaces
        /// </summary>
        public const string GarraRioTitle = "GarraRio";

        #endregion

        #region Extensions

        /// <summary>
        /// The extension for Dia/HellCat Signal files
        /// </summary>
        public const string SignalFileExtension = ".signal";
        /// <summary>
        /// The extension for Dia/HellCat Signal files
        /// </summary>
        public const string SignalFileExtensionWithoutDot = "signal";
        /// <summary>
        /// The extension for Dia/HellCat Signal files with an initial uppercase letter
        /// </summary>
        public const string SignalFileExtensionWithInitialUppercaseLetter = ".Signal";
        /// <summary>
        /// The extension for Dia/HellCat Signals files
        /// </summary>
        public const string SignalsFileExtension = ".signals";
        /// <summary>
        /// The extension for Dia/HellCat Signals files
        /// </summary>
        public const string SignalsFileExtensionWithoutDot = "Signals";
        /// <summary>
        /// The extension for Dia/HellCat Signals files
        /// </summary>
        public const string SignalsFileExtensionWithInitialUppercaseLetter = ".Signals";
        /// <summary>
        /// The extension for GarraRio 5 Scope Files
        /// </summary>
        public const string PsdFileExtension = ".psd";
        /// <summary>
        /// The extension for GarraRio 6,7 Scope Files
        /// </summary>
        public const string PsdataFileExtension = ".psdata";
        /// <summary>
        /// The extension for Comma Separated Values
        /// </summary>
        public const string CsvFileExtension = ".csv";
        /// <summary>
        /// The extension for HellCat datasets (deprecated format).
        /// </summary>
        public const string PddataFileExtension = ".pddata";
        /// <summary>
        /// A list of all (measurement) file extensions suitable for importing data.
        /// </summary>
        /// <remarks>All extensions are written in lower case to allow for direct comparison.</remarks>
        public static readonly string[] ImportExtensions = new[] {SignalFileExtension,
                                                                  SignalsFileExtension,
                                                                  PsdFileExtension,
                                                                  PsdataFileExtension,
                                                                  CsvFileExtension,
                                                                  ".txt",
                                                                  ".*"};
        #endregion

        /// <summary>
        /// Project identification.
        /// </summary>
        public const string ProjectId = "HellCat";
        /// <summary>
        /// A literal string, not built from ProjectId, so changing ProjectId does not change this
        /// value.
        /// </summary>
        public const string FileValidId = "HellCatFile";
        public const string FileDescription = "Test data";

        /// <summary>
        /// The name of the help file that is targeted when pressing the more info button.
        /// </summary>
        public const string HelpFileNameOld = "PD044.chm";

        /// <summary>
        /// The link to the help file, with the possibility of the language being a parameter.
        /// The file name uses the format pd.{0}.chm, where {0} denotes the two-letter language ID.
        /// </summary>
        public const string HelpFileName = "pd.{0}.chm";

        /// <summary>
        /// The file name to be used when there is no default for a specific language.
        /// </summary>
        public const string HelpFileNameDefault = "pd.en.chm";

        /// <summary>
        /// The least useable tire correction factor in case the preferences file contains a wrong value.
        /// </summary>
        public const double BaseDefaultTireCorrectionFactor = 1.03;
    }
}
