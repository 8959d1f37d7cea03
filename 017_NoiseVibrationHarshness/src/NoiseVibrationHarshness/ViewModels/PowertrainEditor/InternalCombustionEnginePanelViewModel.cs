/*
 * Exposes one engine's configuration, cylinder count, position and pulley values as bindable
 * properties for a powertrain editor panel, and keeps them in two-way sync with the model's Engine
 * and PulleyValues objects. Generated On…Changed hooks push panel edits into the model, and the
 * SettingChanged handlers pull model changes back; because generated setters skip equal values, a
 * round trip stops after one pass. Custom pulleys are copied into a fixed set of six slots on load
 * and written back only when SaveCustomPulleys is called. Dispose unhooks both model events and
 * drops the references.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using QuavoRix.Globalization;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Vibrations;
using NoiseVibrationHarshness.Vibrations.EngineSpeed;

namespace NoiseVibrationHarshness.ViewModels.PowertrainEditor;

public sealed partial class InternalCombustionEnginePanelViewModel : ObservableObject, IDisposable
{
    //
    // Static fields
    //

    private static readonly EnumLocalizationTypeConverter engineConfigurationConverter
        = GlobalizationHelper.GetEnumLocalizationConverter(typeof(EngineConfiguration));

    /// <summary>
    /// Pairs each distinct configuration found across all known engines with its localized display
    /// name, falling back to an empty name when no converter exists or the conversion yields no
    /// string; repeats are removed by EnumMember equality.
    /// </summary>
    private static readonly IEnumerable<EnumMember> engineConfigurations
        =
        [
            .. EngineManager.Current.Engines.Values
                .Select(static e => new EnumMember(
                    e.EngineConfiguration,
                    engineConfigurationConverter?
                            .ConvertTo(e.EngineConfiguration, typeof(string))
                        as string ?? string.Empty))
                .Distinct()
        ];

    //
    // Static properties
    //

    public static IEnumerable<EnumMember> AvailableEngineConfigurations => engineConfigurations;

    //
    // Fields set in the constructor
    //

    private readonly bool databaseEntry;

    //
    // Notified properties
    //

    [ObservableProperty, NotifyPropertyChangedFor(nameof(AvailableCylinderCounts))]
    public partial EngineConfiguration Configuration { get; set; }

    //
    // Properties
    //

    public bool DatabaseEntry => databaseEntry;

    /// <summary>
    /// Recomputed on every read: the invariant-culture cylinder counts of engines with the current
    /// configuration, e.g. engines of one configuration with 6 and 8 cylinders give "6" and "8".
    /// </summary>
    public IEnumerable<string> AvailableCylinderCounts =>
        EngineManager.Current.Engines.Values
            .Where(e => e.EngineConfiguration == Configuration)
            .Select(e => e.CylinderCount.ToString(CultureInfo.InvariantCulture))
            .Distinct();

    /// <summary>
    /// String form for binding to the UI; CylinderCount parses and formats it, so a change here
    /// also raises a notification for CylinderCount.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(CylinderCount))]
    public partial string CylinderCountAsString { get; set; } = "6";

    public int CylinderCount
    {
        // Throws if the string is not an invariant-culture integer, e.g. after a UI entry that is
        // not a number.
        get => int.Parse(CylinderCountAsString, CultureInfo.InvariantCulture);
        set => CylinderCountAsString = value.ToString(CultureInfo.InvariantCulture);
    }

    [ObservableProperty]
    public partial EnginePosition Position { get; set; }

    [ObservableProperty]
    public partial PulleyValuesMeasurementType PulleyMeasurementType { get; set; }

    [ObservableProperty]
    public partial double CrankshaftPulley { get; set; }

    [ObservableProperty]
    public partial double WaterPumpPulley { get; set; }

    [ObservableProperty]
    public partial double AlternatorPulley { get; set; }

    [ObservableProperty]
    public partial double PowerSteeringPulley { get; set; }

    [ObservableProperty]
    public partial double AirCompressorPulley { get; set; }

    /// <summary>
    /// The number of custom pulley slots is fixed regardless of how many the model holds.
    /// </summary>
    public int CustomPulleyCount => 6;

    public ObservableCollection<CustomPulley> CustomPulleys { get; } = [];

    //
    // Instance fields
    //

    private Engine? engine;
    private PulleyValues? pulleyValues;

    private bool disposed;

    //
    // Constructor
    //

    public InternalCombustionEnginePanelViewModel(
        IPowertrain powertrain,
        IOemFeatures oemFeatures)
    {
        engine = powertrain.Engine;
        pulleyValues = engine.PulleyValues;

        // Setting Configuration first triggers OnPropertyChanged, which replaces the cylinder
        // count with the first available one; the next line must follow it so that the engine's
        // real count wins.
        Configuration = engine.Configuration;
        CylinderCount = engine.CylinderCount;
        Position = engine.Position;

        PulleyMeasurementType = pulleyValues.PulleyValuesMeasurementType;
        CrankshaftPulley = pulleyValues.Crankshaft;
        WaterPumpPulley = pulleyValues.WaterPump;
        AlternatorPulley = pulleyValues.Alternator;
        PowerSteeringPulley = pulleyValues.PowerSteering;
        AirCompressorPulley = pulleyValues.AirCompressor;

        // Slots are filled before the event handlers are attached.
        LoadCustomPulleys();

        databaseEntry = oemFeatures.UseAdvancedPowertrainEditor;

        // Both subscriptions are released in Dispose(bool).
        engine.SettingChanged += EngineSettingChanged;
        pulleyValues.SettingChanged += PulleyValuesSettingChanged;
    }

    //
    // Methods
    //

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);

        // A configuration change selects the first cylinder count valid for it; First throws if no
        // engine has that configuration.
        if (e.PropertyName == nameof(Configuration))
            CylinderCountAsString = AvailableCylinderCounts.First();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    public void LoadCustomPulleys()
    {
        CustomPulleys.Clear();

        for (int i = 0; i < CustomPulleyCount; ++i)
        {
            // Model entries are copied into the matching slots and the rest get blank entries with
            // value 1. A model with 2 pulleys fills slots 0 and 1 and leaves slots 2 to 5 blank;
            // entries past the sixth are not loaded.
            if (i < pulleyValues!.CustomPulleys.Count)
                CustomPulleys.Add(new CustomPulley(
                    i,
                    pulleyValues.CustomPulleys[i].Name,
                    pulleyValues.CustomPulleys[i].ShortName,
                    pulleyValues.CustomPulleys[i].Value));
            else
                CustomPulleys.Add(new CustomPulley(i, "", "", 1));
        }
    }

    public void SaveCustomPulleys()
    {
        // Replaces the model's whole list with all six slots, blank ones included.
        pulleyValues!.CustomPulleys.Clear();

        foreach (var customPulley in CustomPulleys)
            pulleyValues.CustomPulleys.Add(customPulley.AsReadOnly());
    }

    partial void OnConfigurationChanged(EngineConfiguration value)
    {
        // Runs only when the value actually changed, so the engine event this may raise finds
        // Configuration already equal and does not echo back.
        engine!.Configuration = value;
    }

    partial void OnPositionChanged(EnginePosition value)
    {
        engine!.Position = value;
    }

    partial void OnPulleyMeasurementTypeChanged(PulleyValuesMeasurementType value)
    {
        pulleyValues!.PulleyValuesMeasurementType = value;
    }

    partial void OnCrankshaftPulleyChanged(double value)
    {
        pulleyValues!.Crankshaft = value;
    }

    partial void OnWaterPumpPulleyChanged(double value)
    {
        pulleyValues!.WaterPump = value;
    }

    partial void OnAlternatorPulleyChanged(double value)
    {
        pulleyValues!.Alternator = value;
    }

    partial void OnPowerSteeringPulleyChanged(double value)
    {
        pulleyValues!.PowerSteering = value;
    }

    partial void OnAirCompressorPulleyChanged(double value)
    {
        pulleyValues!.AirCompressor = value;
    }

    //
    // Event handlers
    //

    private void EngineSettingChanged(
        object? sender,
        MelnoZa.Common.Settings.SettingChangedEventArgs e)
    {
        // Reads from the sender rather than the field, and ignores events from anything that is
        // not an Engine.
        if (sender is not Engine engine)
            return;

        switch (e.SettingName)
        {
            case nameof(VehicleDetails.Engine.Configuration): Configuration = engine.Configuration; break;
            // Goes through the CylinderCount setter so that the bound string and its notification
            // are updated.
            case nameof(VehicleDetails.Engine.CylinderCount): CylinderCount = engine.CylinderCount; break;
            case nameof(VehicleDetails.Engine.Position): Position = engine.Position; break;
        }
    }

    private void PulleyValuesSettingChanged(
        object? sender,
        MelnoZa.Common.Settings.SettingChangedEventArgs e)
    {
        if (sender is not PulleyValues pulleyValues)
            return;

        switch (e.SettingName)
        {
            // Unlisted setting names fall through with no effect.
            case nameof(PulleyValues.PulleyValuesMeasurementType): PulleyMeasurementType = pulleyValues.PulleyValuesMeasurementType; break;
            case nameof(PulleyValues.Crankshaft): CrankshaftPulley = pulleyValues.Crankshaft; break;
            case nameof(PulleyValues.WaterPump): WaterPumpPulley = pulleyValues.WaterPump; break;
            case nameof(PulleyValues.Alternator): AlternatorPulley = pulleyValues.Alternator; break;
            case nameof(PulleyValues.PowerSteering): PowerSteeringPulley = pulleyValues.PowerSteering; break;
            case nameof(PulleyValues.AirCompressor): AirCompressorPulley = pulleyValues.AirCompressor; break;
        }
    }

    private void Dispose(bool disposing)
    {
        // Repeated calls do nothing after the first.
        if (disposed)
            return;

        if (disposing)
        {
            // Both fields become null, so Load, Save and the change hooks must not be used after
            // disposal.
            engine!.SettingChanged -= EngineSettingChanged;
            engine = null;

            pulleyValues!.SettingChanged -= PulleyValuesSettingChanged;
            pulleyValues = null;
        }

        disposed = true;
    }
}
