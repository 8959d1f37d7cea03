/*
 * Binds one shared powertrain object to an editor screen: the constructor builds the engine, tyre
 * and stage sub-view-models over that same powertrain, then mirrors engine position and several
 * transmission values into observable properties. Values flow both ways: engine and transmission
 * change events copy model values into the properties, and the generated property-changed hooks
 * write differential ratio, final drive ratio and drive type back to the transmission. Visibility
 * flags and the tyre correction factor are computed from the mirrored values. The settings,
 * transmission and engine subscriptions made in the constructor are removed only in Dispose.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using MelnoZa.Common.Settings;
using NoiseVibrationHarshness.DataTypes;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.ViewModels.PowertrainEditor.Wizard;
using NoiseVibrationHarshness.Vibrations;
using System;
using SettingChangedEventArgs = MelnoZa.Common.Settings.SettingChangedEventArgs;

namespace NoiseVibrationHarshness.ViewModels.PowertrainEditor;

public sealed partial class PowertrainEditorViewModel : ObservableObject, IDisposable
{
    private readonly VibrationSettings _settings;
    private readonly AdvancedOptions _advancedOptions;

    public PowertrainEditorViewModel(
        IOemFeatures oemFeatures,
        IPowertrain powertrain,
        VibrationSettings vibrationSettings,
        AdvancedOptions advancedOptions)
    {
        ActivePowertrain = powertrain;
        _settings = vibrationSettings;
        _advancedOptions = advancedOptions;
        EngineEditorViewModel = new EngineEditorViewModel(oemFeatures, ActivePowertrain);

        // the tyre editors first: the tyre stage works on them
        FrontTireEditorViewModel = new TireEditorViewModel(ActivePowertrain, _settings, isRear: false);
        RearTireEditorViewModel = new TireEditorViewModel(ActivePowertrain, _settings, isRear: true);

        TireStageViewModel = new TireStageViewModel(ActivePowertrain, FrontTireEditorViewModel, RearTireEditorViewModel);
        DrivetrainStageViewModel = new DrivetrainInformationStageViewModel(ActivePowertrain);
        GearingStageViewModel = new GearingStageViewModel(ActivePowertrain, _settings, _advancedOptions);

        // Only the tyre correction lookup setting is acted on; see AnalysisSettingsSettingChanged.
        _settings.SettingChanged += AnalysisSettingsSettingChanged;

        powertrain.Transmission.TransmissionChangedLegacy += OnTransmissionChanged;

        DifferentialStageViewModel = new DifferentialStageViewModel(ActivePowertrain, _settings, _advancedOptions);

        powertrain.Engine.EngineChangedLegacy += OnEngineChanged;

        // The handlers only fire on later model changes, so they are called once here to seed
        // EnginePosition, TransmissionDriveType and both ratios from the current powertrain.
        OnEngineChanged(this, EventArgs.Empty);
        OnTransmissionChanged(this, EventArgs.Empty);
    }

    public IPowertrain ActivePowertrain { get; }

    [ObservableProperty]
    public partial double DifferentialRatio { get; set; }

    [ObservableProperty]
    public partial double FinalDriveRatio { get; set; }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(TireCorrectionFactor))]
    [NotifyPropertyChangedFor(nameof(RearDifferentialRatioVisible))]
    [NotifyPropertyChangedFor(nameof(FinalDriveRatio))]
    [NotifyPropertyChangedFor(nameof(FinalDriveRatioVisible))]
    public partial TransmissionDriveType TransmissionDriveType { get; set; }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(FinalDriveRatio))]
    [NotifyPropertyChangedFor(nameof(FinalDriveRatioVisible))]
    public partial TachInputType TachometerInputType { get; set; }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(RearDifferentialRatioVisible))]
    public partial EnginePosition EnginePosition { get; set; }

    public EngineEditorViewModel EngineEditorViewModel { get; }

    public TireStageViewModel TireStageViewModel { get; }

    public TireEditorViewModel FrontTireEditorViewModel { get; }

    public TireEditorViewModel RearTireEditorViewModel { get; }

    public DrivetrainInformationStageViewModel DrivetrainStageViewModel { get; }

    public DifferentialStageViewModel DifferentialStageViewModel { get; }

    public GearingStageViewModel GearingStageViewModel { get; }

    public TireCorrectionFactorsLookup TireCorrectionFactorsLookup => _settings.TireCorrectionFactorLookup;

    /// <summary>
    /// Shown only when rear wheels are driven and either the tach input avoids the vehicle
    /// communication interface or road speed calculation is on; e.g. rear-driven with interface
    /// tach and CalculateRoadSpeed false gives false.
    /// </summary>
    public bool FinalDriveRatioVisible =>
        TransmissionDriveType.RearWheelsAreDriven() &&
        (TachometerInputType.DoesNotUseVehicleCommunicationInterface() || _advancedOptions.CalculateRoadSpeed);

    /// <summary>
    /// False only for a front engine with all-wheel drive; a front engine driving the rear wheels,
    /// or a non-front engine with all-wheel drive, gives true.
    /// </summary>
    public bool RearDifferentialRatioVisible =>
        EnginePosition != EnginePosition.Front ||
        TransmissionDriveType != TransmissionDriveType.AllWheelDrive;

    /// <summary>
    /// Reads and writes the rear tyre when rear wheels are driven, otherwise the front tyre,
    /// converting between the model's double and decimal; a drive type change re-notifies this
    /// property because its source tyre may switch.
    /// </summary>
    public decimal TireCorrectionFactor
    {
        get => TransmissionDriveType.RearWheelsAreDriven()
            ? (decimal)ActivePowertrain.RearTire.TireCorrection
            : (decimal)ActivePowertrain.FrontTire.TireCorrection;
        set
        {
            if (TransmissionDriveType.RearWheelsAreDriven())
            {
                // The tyre is written only when the value differs, but the change notification
                // below is raised on every set.
                if (ActivePowertrain.RearTire.TireCorrection != (double)value)
                {
                    ActivePowertrain.RearTire.TireCorrection = (double)value;
                }
            }
            else
            {
                if (ActivePowertrain.FrontTire.TireCorrection != (double)value)
                {
                    ActivePowertrain.FrontTire.TireCorrection = (double)value;
                }
            }

            OnPropertyChanged(nameof(TireCorrectionFactor));
        }
    }

    /// <summary>
    /// Must be called to detach the handlers from the settings and from the transmission and engine
    /// instances held in ActivePowertrain.
    /// </summary>
    public void Dispose()
    {
        _settings.SettingChanged -= AnalysisSettingsSettingChanged;
        ActivePowertrain.Transmission.TransmissionChangedLegacy -= OnTransmissionChanged;
        ActivePowertrain.Engine.EngineChangedLegacy -= OnEngineChanged;
    }

    /// <summary>
    /// ActivePowertrain has no setter, so the new powertrain is copied into the existing instance
    /// that every sub-view-model and event subscription holds.
    /// </summary>
    public void LoadPowertrain(IPowertrain newPowertrain)
    {
        ActivePowertrain.CopyFrom(newPowertrain);
    }

    private void OnEngineChanged(object? sender, EventArgs e)
    {
        EnginePosition = ActivePowertrain.Engine.Position;
    }

    private void OnTransmissionChanged(object? sender, EventArgs e)
    {
        TransmissionDriveType = ActivePowertrain.Transmission.DriveType;
        DifferentialRatio = ActivePowertrain.Transmission.DifferentialRatio;
        FinalDriveRatio = ActivePowertrain.Transmission.FinalDriveRatio1to4;
    }

    private void AnalysisSettingsSettingChanged(object? sender, SettingChangedEventArgs e)
    {
        // A new lookup table is announced as a change of FrontTireEditorViewModel so that bindings
        // through that property re-read it.
        if (e.SettingName is nameof(VibrationSettings.TireCorrectionFactorLookup))
        {
            OnPropertyChanged(nameof(FrontTireEditorViewModel));
        }
    }

    /// <summary>
    /// The generated hooks run after a setter stores a changed value, pushing edits from the view
    /// back into the transmission.
    /// </summary>
    partial void OnDifferentialRatioChanged(double value)
    {
        ActivePowertrain.Transmission.DifferentialRatio = value;
    }

    partial void OnFinalDriveRatioChanged(double value)
    {
        ActivePowertrain.Transmission.FinalDriveRatio1to4 = value;
    }

    partial void OnTransmissionDriveTypeChanged(TransmissionDriveType value)
    {
        ActivePowertrain.Transmission.DriveType = value;
    }
}
