/*
 * Collects vehicle, powertrain and analyser data and writes it out through AtfxFileWriter.
 * AtfxExportContext resolves the powertrain once from the service provider at construction and
 * captures its drive type. ExportAtfxWithFeedback then builds a Vehicle from common options plus
 * that powertrain, and runs consolidation and saving. When data logging is on, this runs inline
 * with no cancellation. Otherwise it runs as a long-running operation with user feedback, and the
 * output files are deleted if saving started but the operation did not complete successfully.
 * Custom pulleys 0 to 2 fill the Vehicle's channel 4 to 6 pulley fields.
 */
using System.Reflection;
using System.Windows.Forms;
using AtfxTools;
using AtfxTools.AtfxEnums;
using AtfxTools.WriterInput;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness;
using NoiseVibrationHarshness.AtfxExport;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Vibrations;
using Velbebex;
using Velbebex.Common;
using static Velbebex.Common.VehicleLibrary;

internal sealed class AtfxExportContext
{
    private readonly IServiceProvider _serviceProvider;
    private readonly VibrationAnalyser _vibrationAnalyser;
    private readonly bool _shouldLogData;
    /// <summary>
    /// GetFilePath returns this path: it is the first AtfxFilenames argument, and its file name is
    /// recorded as the source in the metadata.
    /// </summary>
    private readonly string _sdsFilename;
    private readonly string _aftxFilename;
    private readonly TransmissionDriveType _transmissionDriveType;
    private readonly IPowertrain _powertrain;

    public AtfxExportContext(IServiceProvider serviceProvider, bool shouldLogData, VibrationAnalyser vibrationAnalyser, string sdsFilename, string aftxFilename)
    {
        _serviceProvider = serviceProvider;
        // This must be assigned before the next line, because GetPowertrain reads this field.
        _powertrain = _serviceProvider.GetRequiredService<IPowertrain>();
        _transmissionDriveType = GetPowertrain().Transmission.DriveType;
        _vibrationAnalyser = vibrationAnalyser;
        _shouldLogData = shouldLogData;
        _sdsFilename = sdsFilename;
        _aftxFilename = aftxFilename;
    }

    public bool GetShouldLogData()
    {
        return _shouldLogData;
    }

    public string GetFilePath()
    {
        return _sdsFilename;
    }

    public string GetBaseFileName()
    {
        return _aftxFilename;
    }

    public TransmissionDriveType GetDriveType()
    {
        return _transmissionDriveType;
    }

    public IPowertrain GetPowertrain()
    {
        return _powertrain;
    }

    public static string? GetCurrentUserDisplayName()
    {
        // Returns null if reading the user name throws, and the export substitutes an empty
        // string.
        string? currentUser = null;
        try
        {
            currentUser = Environment.UserName; // the directory display name needs System.DirectoryServices, which Mono does not carry
        }
        catch (Exception)
        {
        }

        return currentUser;
    }

    public void ExportAtfxWithFeedback()
    {
        Vehicle vehicle = BuildAtfxVehicle();
        // The property is read and its value discarded, so whatever its getter does runs before
        // the export work starts.
        _ = _vibrationAnalyser.SignalHistory;
        AtfxFilenames filenames = new AtfxFilenames(GetFilePath(), GetBaseFileName());
        string operationMessage = AppResources.GetString(StringLookup.itb(79447), false, false);
        // Captured by the action and set just before Save, so cleanup runs only if a failure
        // happens once writing may have begun, not during consolidation.
        bool shouldSave = false;

        Action<CancellationToken> action = token =>
        {
            string radatFilename = Path.GetFileName(GetFilePath());
            string? user = GetCurrentUserDisplayName();
            if (user == null)
                user = string.Empty;
            string toolname = GetAssemblyProduct();
            string version = GetVersion();
            string atvalueUnit = _vibrationAnalyser.TachControllerName;
            NvhData nvhData =
                AtfxNvhDataConsolidator.GetNvhData(_serviceProvider, vehicle, atvalueUnit, token);
            // The metadata comment is always empty.
            string comment = string.Empty;

            AtfxFileMetaData atfxFileMetaData = new AtfxFileMetaData
                (user, toolname, version, radatFilename, comment);

            shouldSave = true;
            AtfxFileWriter.Save(filenames, nvhData, atfxFileMetaData);
        };

        // In logging mode, the action runs synchronously with no feedback, cancellation, cleanup
        // or message box, and exceptions reach the caller.
        if (GetShouldLogData())
        {
            action(CancellationToken.None);
            return;
        }

        var longRunningOperation =
            new LongRunningOperationWithFeedbackToUser(_vibrationAnalyser.ParentForm,
                operationMessage,
                action,
                _vibrationAnalyser).Start();
        // Start returns only after the operation ends, so its outcome flags are final here.
        if (!longRunningOperation.CompletedSuccessFully && shouldSave)
        {
            DeleteAtfxFiles(filenames);
        }

        if (longRunningOperation.ExceptionOccurred)
        {
            Tracer.WriteException(longRunningOperation.Exception, true);
            MessageBox.Show(AppResources.GetString(StringLookup.itb(79429), false, false), string.Empty, MessageBoxButtons.OK,
                MessageBoxIcon.Error);
        }

        if (longRunningOperation.UserCancelled)
            return;

        Tracer.WriteInfo("Successfully saved ATFX file.", "", true, false);
    }

    public ReadOnlyCustomPulley? GetCustomPulley(int index)
    {
        ReadOnlyCustomPulley? customPulley = null;
        // An index at or past the list's count yields null. For example, with two custom pulleys,
        // index 2 gives null, so the channel-6 ratio is null and its names are empty.
        if (index < GetPowertrain().Engine.PulleyValues.CustomPulleys.Count)
            customPulley = GetPowertrain().Engine.PulleyValues.CustomPulleys[index];

        return customPulley;
    }

    public double? GetCustomPulleyValue(int channelNumber)
    {
        ReadOnlyCustomPulley? customPulley = GetCustomPulley(channelNumber);
        // Null rather than zero when no pulley exists at that index, so a missing pulley stays
        // distinguishable.
        return customPulley == null ? default(double?) : customPulley.Value;
    }

    public string GetCustomPulleyName(int channelNumber)
    {
        ReadOnlyCustomPulley? customPulley = GetCustomPulley(channelNumber);
        return customPulley?.Name ?? string.Empty;
    }

    public string GetCustomPulleyShortName(int channelNumber)
    {
        ReadOnlyCustomPulley? customPulley = GetCustomPulley(channelNumber);
        return customPulley?.ShortName ?? string.Empty;
    }

    public Vehicle BuildAtfxVehicle()
    {
        ICommonOptions commonOptions = SimpleIoC.Current.Resolve<ICommonOptions>();
        Make? make = commonOptions.GetOptionValueOrDefaultValue<Make>("configMakeActive", null);
        VehicleLibrary.Model? model = commonOptions.GetOptionValueOrDefaultValue<VehicleLibrary.Model>("configModelActive", null);
        string modelYearText = commonOptions.GetOptionValueOrDefaultValue<string>("configModelYearActive", string.Empty);
        string engineDescription = commonOptions.GetOptionValueOrDefaultValue<string>("configModelEngineDescriptionActive", string.Empty);

        string makeName = make?.Name ?? string.Empty;
        string modelName = model?.Name ?? string.Empty;
        // Empty or non-numeric year text leaves modelYear at 0, which is then passed as a short.
        int.TryParse(modelYearText, out var modelYear);
        AtfxTools.AtfxEnums.EngineConfiguration? engineConfiguration = AtfxValueConversion.Convert(GetPowertrain().Engine.Configuration);
        TransmissionType transmissionType = AtfxValueConversion.Convert(GetPowertrain().Transmission.GearType);
        // The Vehicle constructor takes the cylinder count as a short.
        short cylinders = (short)GetPowertrain().Engine.CylinderCount;
        double differentialRatio = GetPowertrain().Transmission.DifferentialRatio;
        string frontTire = GetPowertrain().FrontTire.ToString();
        string rearTire = GetPowertrain().RearTire.ToString();
        double frontTireCorrection = GetPowertrain().FrontTire.TireCorrection;
        double gearRatio1to4 = GetPowertrain().Transmission.FinalDriveRatio1to4;
        double gearRatio5to6 = GetPowertrain().Transmission.FinalDriveRatio5to6;
        double transmissionRatio = GetPowertrain().Transmission.TransferRatio;
        double crankshaft = GetPowertrain().Engine.PulleyValues.Crankshaft;
        double wpump = GetPowertrain().Engine.PulleyValues.WaterPump;
        double alt = GetPowertrain().Engine.PulleyValues.Alternator;
        double ps = GetPowertrain().Engine.PulleyValues.PowerSteering;
        double ac = GetPowertrain().Engine.PulleyValues.AirCompressor;
        // Custom pulley indexes 0, 1 and 2 map to channels 4, 5 and 6 respectively.
        double? channel4PulleyRatio = GetCustomPulleyValue(0);
        string channel4PulleyName = GetCustomPulleyName(0);
        string channel4PulleyShortName = GetCustomPulleyShortName(0);
        double? channel5PulleyRatio = GetCustomPulleyValue(1);
        string channel5PulleyName = GetCustomPulleyName(1);
        string channel5PulleyShortName = GetCustomPulleyShortName(1);
        double? channel6PulleyRatio = GetCustomPulleyValue(2);
        string channel6PulleyName = GetCustomPulleyName(2);
        string channel6PulleyShortName = GetCustomPulleyShortName(2);
        PulleyRatioType pulleyRatioType = AtfxValueConversion.Convert(GetPowertrain().Engine.PulleyValues.PulleyValuesMeasurementType);

        IEnumerable<double> gearRatios = GetPowertrain().Transmission.GearRatios;
        DriveTrainType? driveTrainType = AtfxValueConversion.Convert(GetPowertrain().Transmission.DriveType);

        Vehicle vehicle = new Vehicle
        (
            makeName,
            modelName,
            (short)modelYear,
            engineDescription,
            transmissionType,
            driveTrainType,
            engineConfiguration,
            cylinders,
            differentialRatio,
            frontTire,
            rearTire,
            frontTireCorrection,
            gearRatio1to4,
            gearRatio5to6,
            transmissionRatio,
            crankshaft,
            wpump,
            alt,
            ps,
            ac,
            channel4PulleyRatio,
            channel4PulleyName,
            channel4PulleyShortName,
            channel5PulleyRatio,
            channel5PulleyName,
            channel5PulleyShortName,
            channel6PulleyRatio,
            channel6PulleyName,
            channel6PulleyShortName,
            pulleyRatioType,
            gearRatios
        );
        return vehicle;
    }

    /// <summary>
    /// Both the supplemental data file and the main ATFX file are removed, each attempt independent
    /// of the other.
    /// </summary>
    private static void DeleteAtfxFiles(AtfxFilenames atfxFilenames)
    {
        DeleteFile(atfxFilenames.SupplementalDataFilename);
        DeleteFile(atfxFilenames.AftxFilename);
    }

    private static void DeleteFile(string filename)
    {
        // Errors are logged and swallowed, so a failed first delete does not stop the second, and
        // cleanup never throws into the export path.
        try
        {
            File.Delete(filename);
        }
        catch (Exception ex)
        {
            Tracer.WriteError("Could not delete the following ATFX file " + filename, "", true);
            Tracer.WriteException(ex, true);
        }
    }

    private static string GetAssemblyProduct()
    {
        object[] customAttributes =
            Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
        // Uses the first product attribute if present, else an empty tool name.
        return customAttributes.Length != 0 ? ((AssemblyProductAttribute)customAttributes[0]).Product : string.Empty;
    }

    private static string GetVersion()
    {
        Version? version = Assembly.GetExecutingAssembly().GetName().Version;
        return $"{version?.ToString(3)} r{version?.Revision}";
    }
}
