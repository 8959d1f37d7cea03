/*
 * Binds an editing screen to one IPowertrain: each observable property mirrors a model value, and
 * its generated change hook writes edits back to the model, while the model's change events copy
 * values the other way. Make, model, model code, engine code and transmission code form a cascade:
 * choosing one refills the next list from the PowertrainCollection and selects its first entry,
 * which fires the next hook down. Once all five are set, the first matching database powertrain is
 * copied into the model unless it already equals it. Three stage view models are built over the
 * same powertrain and exposed through properties.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using QuavoRix;
using NoiseVibrationHarshness.DataTypes;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.ViewModels.PowertrainEditor.Wizard;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Collections.Generic;
using Velbebex.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using MelnoZa.Common.Interfaces;

namespace NoiseVibrationHarshness.ViewModels.PowertrainEditor;

public partial class AdvancedPowertrainEditorViewModel : ObservableObject
{
    /// <summary>
    /// The powertrain being edited; every write-back hook and every change handler reads or writes
    /// this one instance, and the stage view models are given it too.
    /// </summary>
    private readonly IPowertrain _model;
    private readonly VibrationSettings _settings;

    private readonly AdvancedOptions _advancedOptions;

    /// <summary>
    /// Mutable backing lists for the cascading selectors; only the selection hooks clear and refill
    /// them, while the view binds to the read-only wrappers built in the constructor.
    /// </summary>
    private readonly ObservableCollection<string> _makes = new ObservableCollection<string>();
    private readonly ObservableCollection<string> _models = new ObservableCollection<string>();
    private readonly ObservableCollection<string> _modelCodes = new ObservableCollection<string>();
    private readonly ObservableCollection<string> _engineCodes = new ObservableCollection<string>();
    private readonly ObservableCollection<string> _transmissionCodes = new ObservableCollection<string>();
    /// <summary>
    /// Lets SearchForModelInDatabase skip CopyFrom when the matched database entry already equals
    /// the edited powertrain.
    /// </summary>
    private readonly PowertrainEqualityComparer _changeComparer = new PowertrainEqualityComparer();
    private readonly PowertrainCollection _powertrainDatabase;

    private readonly VehicleInformationStageViewModel vehicleInformationStage;
    private readonly GearingStageViewModel gearingStage;
    private readonly TireStageViewModel tireStage;

    public AdvancedPowertrainEditorViewModel(PowertrainCollection powertrainDatabase, IPowertrain powertrain, VibrationSettings vibrationSettings, AdvancedOptions advancedOptions)
    {
        _powertrainDatabase = powertrainDatabase;

        _model = powertrain;
        _settings = vibrationSettings;
        _advancedOptions = advancedOptions;

        vehicleInformationStage = new VehicleInformationStageViewModel(PowertrainDatabase, _model, _settings);
        // The gearing stage is created with gear count and gear type not editable and its
        // optional-stage warning hidden.
        gearingStage = new GearingStageViewModel(powertrain, vibrationSettings, advancedOptions)
        {
            IsGearCountEditable = false,
            IsTransmissionGearTypeEditable = false,
            OptionalStageWarningVisible = false
        };
        tireStage = new TireStageViewModel(powertrain, new TireEditorViewModel(powertrain, vibrationSettings, false), new TireEditorViewModel(powertrain, vibrationSettings, true));

        Makes = new ReadOnlyObservableCollection<string>(_makes);
        Models = new ReadOnlyObservableCollection<string>(_models);
        ModelCodes = new ReadOnlyObservableCollection<string>(_modelCodes);
        EngineCodes = new ReadOnlyObservableCollection<string>(_engineCodes);
        TransmissionCodes = new ReadOnlyObservableCollection<string>(_transmissionCodes);

        // The handlers are called directly once to seed every mirrored property from the current
        // model before subscribing; the subscriptions below then keep them in step. Seeding
        // through OnModelChanged already assigns SelectedMake, so the selection cascade first runs
        // before the makes list is filled.
        OnTransmissionChanged(this, EventArgs.Empty);
        OnEngineChanged(this, EventArgs.Empty);
        OnTireChanged(this, EventArgs.Empty);
        OnModelChanged(this, EventArgs.Empty);
        OnPulleyValuesChanged(this, EventArgs.Empty);

        _model.Model.ModelChanged += OnModelChanged;
        _model.Engine.EngineChangedLegacy += OnEngineChanged;
        _model.Engine.PulleyValues.PulleyValuesChangedLegacy += OnPulleyValuesChanged;
        _model.Transmission.TransmissionChangedLegacy += OnTransmissionChanged;
        _model.TireChanged += OnTireChanged;

        // Filling the makes and selecting the first one drives the cascade down to the
        // transmission code; generated setters run their hook only when the value differs, so this
        // does nothing further if the model's make is already the first entry.
        _makes.AddRange(PowertrainDatabase.GetMakes());
        SelectedMake = Makes.FirstOrDefault();
    }

    public PowertrainCollection PowertrainDatabase
    {
        get { return _powertrainDatabase; }
    }

    [ObservableProperty]
    private string _selectedTransmissionCode;
    [ObservableProperty]
    private string _selectedEngineCode;
    [ObservableProperty]
    private string _selectedModelCode;
    [ObservableProperty]
    private string _selectedModel;
    [ObservableProperty]
    private string _selectedMake;
    /// <summary>
    /// The initializer sets the field without running OnYearChanged, so this default reaches the
    /// model only once Year is assigned through the property.
    /// </summary>
    [ObservableProperty]
    private int _year = ConstantProvider.ith(248);
    [ObservableProperty]
    private double _crankshaftPulley;
    [ObservableProperty]
    private double _waterPumpPulley;
    [ObservableProperty]
    private double _alternatorPulley;
    [ObservableProperty]
    private double _powerSteeringPumpPulley;
    [ObservableProperty]
    private double _airCompressorPulley;
    [ObservableProperty]
    private int _cylinderCount;
    [ObservableProperty]
    private double _differentialRatio;
    [ObservableProperty]
    private double _transferRatio;
    [ObservableProperty]
    private double _finalDriveRatio1To4;
    [ObservableProperty]
    private double _finalDriveRatio5To6;
    [ObservableProperty]
    private PulleyValuesMeasurementType _pulleyValuesMeasurementType;
    [ObservableProperty]
    private double _gearRatio1;
    [ObservableProperty]
    private double _gearRatio2;
    [ObservableProperty]
    private double _gearRatio3;
    [ObservableProperty]
    private double _gearRatio4;
    [ObservableProperty]
    private double _gearRatio5;
    [ObservableProperty]
    private double _gearRatio6;
    [ObservableProperty]
    private double _gearRatio7;
    [ObservableProperty]
    private double _gearRatio8;
    [ObservableProperty]
    private Tire _frontTire;
    [ObservableProperty]
    private Tire _rearTire;

    [ObservableProperty]
    private bool _selectionEnabled = true;
    /// <summary>
    /// Changing the tach input type also raises PropertyChanged for RoadSpeedWarningVisible,
    /// because that result depends on it.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(RoadSpeedWarningVisible))]
    private TachInputType _tachometerInputType;

    public TireCorrectionFactorsLookup TireCorrectionFactorsLookup
    {
        get { return _settings.TireCorrectionFactorLookup; }
    }

    /// <summary>
    /// True for a manual gearbox whose tach input uses the vehicle communication interface, and for
    /// any hybrid; otherwise true exactly when road speed is not calculated. Example: an automatic
    /// with CalculateRoadSpeed set gives false, with it cleared gives true.
    /// </summary>
    public bool RoadSpeedWarningVisible
    {
        get 
        {
            TransmissionGearType transmissionGearType = _model.Transmission.GearType;

            // The enum is qualified in full because, in an expression inside this class, the
            // simple name would bind to the string property TransmissionGearType.
            if (transmissionGearType == NoiseVibrationHarshness.Vibrations.TransmissionGearType.Manual && TachometerInputType.UsesVehicleCommunicationInterface())
            {
                return true;
            }
            if (transmissionGearType == NoiseVibrationHarshness.Vibrations.TransmissionGearType.Hybrid)
            {
                return true;
            }
            return _advancedOptions.CalculateRoadSpeed ? false : true;
        }
    }

    public VehicleInformationStageViewModel VehicleInformationStageViewModel
    {
        get { return vehicleInformationStage; }
    }

    public GearingStageViewModel GearingStageViewModel
    {
        get { return gearingStage; }
    }

    public TireStageViewModel TireStageViewModel
    {
        get { return tireStage; }
    }

    public ReadOnlyObservableCollection<string> Makes { get; }
    public ReadOnlyObservableCollection<string> Models { get; }
    public ReadOnlyObservableCollection<string> ModelCodes { get; }
    public ReadOnlyObservableCollection<string> EngineCodes { get; }
    public ReadOnlyObservableCollection<string> TransmissionCodes { get; }
    /// <summary>
    /// The ratio write-back hooks check this count, while OnTransmissionChanged loads ratios using
    /// the Count of the ratio list.
    /// </summary>
    public int GearCount { get { return _model.Transmission.GearCount; } }
    public string EngineConfiguration { get { return _model.Engine.Configuration.GetLocalizedString(Properties.Resources.ResourceManager, CultureInfo.CurrentCulture); } }
    public string TransmissionDriveType { get { return _model.Transmission.DriveType.GetLocalizedString(Properties.Resources.ResourceManager, CultureInfo.CurrentCulture); } }
    /// <summary>
    /// Unlike drive type and engine configuration, the gear type is shown as the raw enum name
    /// rather than a localized string.
    /// </summary>
    public string TransmissionGearType { get { return _model.Transmission.GearType.ToString(); } }

    /// <summary>
    /// Assigning SelectedMake here can start the selection cascade and, through it, a database
    /// search.
    /// </summary>
    private void OnModelChanged(object sender, EventArgs e)
    {
        SelectedMake = _model.Model.Make;
        SelectedModel = _model.Model.Name;
        SelectedModelCode = _model.Model.Code;
    }

    private void OnEngineChanged(object sender, EventArgs e)
    {
        // Mirrored setters run their write-back hook only when the value differs, so loading from
        // the model writes back at most the value the model already holds.
        CylinderCount = _model.Engine.CylinderCount;

        // Notify UI.
        OnPropertyChanged(nameof(EngineConfiguration));
    }

    private void OnPulleyValuesChanged(object sender, EventArgs e)
    {
        PulleyValuesMeasurementType = _model.Engine.PulleyValues.PulleyValuesMeasurementType;
        CrankshaftPulley = _model.Engine.PulleyValues.Crankshaft;
        WaterPumpPulley = _model.Engine.PulleyValues.WaterPump;
        AlternatorPulley = _model.Engine.PulleyValues.Alternator;
        PowerSteeringPumpPulley = _model.Engine.PulleyValues.PowerSteering;
        AirCompressorPulley = _model.Engine.PulleyValues.AirCompressor;
    }

    private void OnTransmissionChanged(object sender, EventArgs e)
    {
        // Notify UI.
        OnPropertyChanged(nameof(TransmissionDriveType));
        OnPropertyChanged(nameof(TransmissionGearType));

        // These assignments run the matching ratio hooks, which store the same values back into
        // the transmission.
        TransferRatio = _model.Transmission.TransferRatio;
        DifferentialRatio = _model.Transmission.DifferentialRatio;
        FinalDriveRatio1To4 = _model.Transmission.FinalDriveRatio1to4;
        FinalDriveRatio5To6 = _model.Transmission.FinalDriveRatio5to6;
        var gearRatioCount = _model.Transmission.GearRatios.Count;
        var gearRatios = _model.Transmission.GearRatios;

        // Notify UI.
        OnPropertyChanged(nameof(RoadSpeedWarningVisible));

        // Eight fixed slots are filled from the ratio list, and slots past its Count show 1.
        // Example: a list of six ratios gives GearRatio7 and GearRatio8 the value 1.
        GearRatio1 = gearRatioCount >= 1 ? gearRatios[0] : 1;
        GearRatio2 = gearRatioCount >= 2 ? gearRatios[1] : 1;
        GearRatio3 = gearRatioCount >= 3 ? gearRatios[2] : 1;
        GearRatio4 = gearRatioCount >= 4 ? gearRatios[3] : 1;
        GearRatio5 = gearRatioCount >= 5 ? gearRatios[4] : 1;
        GearRatio6 = gearRatioCount >= 6 ? gearRatios[5] : 1;
        GearRatio7 = gearRatioCount >= 7 ? gearRatios[6] : 1;
        GearRatio8 = gearRatioCount >= 8 ? gearRatios[7] : 1;
    }

    private void OnTireChanged(object sender, EventArgs e)
    {
        FrontTire = _model.FrontTire;
        RearTire = _model.RearTire;
    }

    /// <summary>
    /// Runs only when all five selections are non-empty, takes the first powertrain the database
    /// enumerates that passes IsMatchingVehicle, and copies it into the edited model unless the
    /// comparer finds them equal; with no match the model is left unchanged.
    /// </summary>
    private void SearchForModelInDatabase()
    {
        if (!string.IsNullOrEmpty(SelectedMake) &&
            !string.IsNullOrEmpty(SelectedModel) &&
            !string.IsNullOrEmpty(SelectedModelCode) &&
            !string.IsNullOrEmpty(SelectedEngineCode) &&
            !string.IsNullOrEmpty(SelectedTransmissionCode))
        {
            IPowertrain matchedModel = PowertrainDatabase.FirstOrDefault(IsMatchingVehicle);
            if (matchedModel != null)
            {
                if (!_changeComparer.Equals(_model, matchedModel))
                {
                    _model.CopyFrom(matchedModel);
                }
            }
        }
    }

    /// <summary>
    /// The transmission code is the last level of the cascade, so selecting it only triggers the
    /// search.
    /// </summary>
    partial void OnSelectedTransmissionCodeChanged(string value)
    {
        SearchForModelInDatabase();
    }

    /// <summary>
    /// Selecting the first transmission code runs that hook's search, and the search below repeats
    /// it, or runs on its own when no codes were loaded.
    /// </summary>
    partial void OnSelectedEngineCodeChanged(string value)
    {
        // Cleared first so a null engine or model code leaves an empty list rather than codes from
        // the previous selection.
        _transmissionCodes.Clear();

        if (SelectedEngineCode != null && SelectedModelCode != null)
        {
            _transmissionCodes.AddRange(PowertrainDatabase.GetTransmissionCodes(SelectedEngineCode, SelectedModelCode));
            SelectedTransmissionCode = TransmissionCodes.FirstOrDefault();
        }

        SearchForModelInDatabase();
    }

    /// <summary>
    /// Same pattern one level up: refill engine codes for the model code and model, select the
    /// first, then search.
    /// </summary>
    partial void OnSelectedModelCodeChanged(string value)
    {
        _engineCodes.Clear();

        if (SelectedModelCode != null && SelectedModel != null)
        {
            _engineCodes.AddRange(PowertrainDatabase.GetEngineCodes(SelectedModelCode, SelectedModel));
            SelectedEngineCode = EngineCodes.FirstOrDefault();
        }

        SearchForModelInDatabase();
    }

    partial void OnSelectedModelChanged(string value)
    {
        // The shared options are resolved from the container on each call, and the Model option is
        // written only when that key already exists.
        MelnoZa.Common.Interfaces.ICommonOptions commonOptions = Velbebex.SimpleIoC.Current.Resolve<MelnoZa.Common.Interfaces.ICommonOptions>();
        if (commonOptions.Contains("Model"))
        {
            commonOptions.Option("Model").Value = SelectedModel;
        }

        _modelCodes.Clear();

        // Both make and model are needed to look up model codes; if either is null the list stays
        // empty.
        if (SelectedMake != null &&
            SelectedModel != null)
        {
            _modelCodes.AddRange(PowertrainDatabase.GetModelCodes(SelectedMake, SelectedModel));
            SelectedModelCode = ModelCodes.FirstOrDefault();
        }
        SearchForModelInDatabase();
    }

    /// <summary>
    /// Top of the cascade: after the Make option is updated, models are refilled for the make, and
    /// selecting the first model cascades through model codes, engine codes and transmission codes.
    /// </summary>
    partial void OnSelectedMakeChanged(string value)
    {
        MelnoZa.Common.Interfaces.ICommonOptions commonOptions = Velbebex.SimpleIoC.Current.Resolve<MelnoZa.Common.Interfaces.ICommonOptions>();
        if (commonOptions.Contains("Make"))
        {
            commonOptions.Option("Make").Value = SelectedMake;
        }

        _models.Clear();

        if (SelectedMake != null)
        {
            _models.AddRange(PowertrainDatabase.GetModels(SelectedMake));
            SelectedModel = Models.FirstOrDefault();
        }
        SearchForModelInDatabase();
    }

    /// <summary>
    /// Pushes the year both to the shared Year option, when present, and to the model.
    /// </summary>
    partial void OnYearChanged(int value)
    {
        MelnoZa.Common.Interfaces.ICommonOptions commonOptions = Velbebex.SimpleIoC.Current.Resolve<MelnoZa.Common.Interfaces.ICommonOptions>();
        if (commonOptions.Contains("Year"))
        {
            commonOptions.Option("Year").Value = value;
        }

        _model.Model.Year = value;
    }

    /// <summary>
    /// This hook and the ones after it each write one edited value straight into the matching model
    /// field.
    /// </summary>
    partial void OnCrankshaftPulleyChanged(double value)
    {
        _model.Engine.PulleyValues.Crankshaft = value;
    }

    partial void OnWaterPumpPulleyChanged(double value)
    {
        _model.Engine.PulleyValues.WaterPump = value;
    }

    partial void OnAlternatorPulleyChanged(double value)
    {
        _model.Engine.PulleyValues.Alternator = value;
    }

    partial void OnPowerSteeringPumpPulleyChanged(double value)
    {
        _model.Engine.PulleyValues.PowerSteering = value;
    }

    partial void OnAirCompressorPulleyChanged(double value)
    {
        _model.Engine.PulleyValues.AirCompressor = value;
    }
    partial void OnCylinderCountChanged(int value)
    {
        _model.Engine.CylinderCount = value;
    }

    partial void OnDifferentialRatioChanged(double value)
    {
        _model.Transmission.DifferentialRatio = value;
    }

    partial void OnTransferRatioChanged(double value)
    {
        _model.Transmission.TransferRatio = value;
    }

    partial void OnFinalDriveRatio1To4Changed(double value)
    {
        _model.Transmission.FinalDriveRatio1to4 = value;
    }

    partial void OnFinalDriveRatio5To6Changed(double value)
    {
        _model.Transmission.FinalDriveRatio5to6 = value;
    }

    partial void OnPulleyValuesMeasurementTypeChanged(PulleyValuesMeasurementType value)
    {
        _model.Engine.PulleyValues.PulleyValuesMeasurementType = value;
    }

    /// <summary>
    /// Writes only slots that exist according to GearCount, so the placeholder 1 in unused slots
    /// never reaches the model; the equality check skips writing a ratio the list already holds.
    /// </summary>
    partial void OnGearRatio1Changed(double value)
    {
        if (GearCount >= 1)
        {
            if (_model.Transmission.GearRatios[0] != value)
            {
                _model.Transmission.GearRatios[0] = value;
            }
        }
    }

    partial void OnGearRatio2Changed(double value)
    {
        if (GearCount >= 2)
        {
            if (_model.Transmission.GearRatios[1] != value)
            {
                _model.Transmission.GearRatios[1] = value;
            }
        }
    }

    partial void OnGearRatio3Changed(double value)
    {
        if (GearCount >= 3)
        {
            if (_model.Transmission.GearRatios[2] != value)
            {
                _model.Transmission.GearRatios[2] = value;
            }
        }
    }

    partial void OnGearRatio4Changed(double value)
    {
        if (GearCount >= 4)
        {
            if (_model.Transmission.GearRatios[3] != value)
            {
                _model.Transmission.GearRatios[3] = value;
            }
        }
    }

    partial void OnGearRatio5Changed(double value)
    {
        if (GearCount >= 5)
        {
            if (_model.Transmission.GearRatios[4] != value)
            {
                _model.Transmission.GearRatios[4] = value;
            }
        }
    }

    partial void OnGearRatio6Changed(double value)
    {
        if (GearCount >= 6)
        {
            if (_model.Transmission.GearRatios[5] != value)
            {
                _model.Transmission.GearRatios[5] = value;
            }
        }
    }

    partial void OnGearRatio7Changed(double value)
    {
        if (GearCount >= 7)
        {
            if (_model.Transmission.GearRatios[6] != value)
            {
                _model.Transmission.GearRatios[6] = value;
            }
        }
    }

    partial void OnGearRatio8Changed(double value)
    {
        if (GearCount >= 8)
        {
            if (_model.Transmission.GearRatios[7] != value)
            {
                _model.Transmission.GearRatios[7] = value;
            }
        }
    }

    /// <summary>
    /// After the new tire is stored on the model, the whole powertrain is passed to
    /// PowertrainCollection.WriteFrontTireSize.
    /// </summary>
    partial void OnFrontTireChanged(Tire value)
    {
        _model.FrontTire = value;

        PowertrainCollection.WriteFrontTireSize(_model);
    }

    /// <summary>
    /// Mirrors the front-tire hook for the rear tire, using WriteRearTireSize.
    /// </summary>
    partial void OnRearTireChanged(Tire value)
    {
        _model.RearTire = value;

        PowertrainCollection.WriteRearTireSize(_model);
    }

    /// <summary>
    /// Matches on make, model code, engine code and transmission code; the model name takes no part
    /// here and is only required to be non-empty by the search guard.
    /// </summary>
    private bool IsMatchingVehicle(IPowertrain vehicle)
    {
        return vehicle.Model.Make == SelectedMake &&
               vehicle.Model.Code == SelectedModelCode &&
               vehicle.Engine.Code == SelectedEngineCode &&
               vehicle.Transmission.Code == SelectedTransmissionCode;
    }
}
