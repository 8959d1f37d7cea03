/*
 * Holds the state of a powertrain editor panel. The constructor resolves three panel views from
 * the service provider, binds each view's Advanced dependency property two-way to this view
 * model's Advanced, and wraps the views in Panels. EnginePosition and DriveType mirror the shared
 * IPowertrain's engine and transmission through their SettingChanged events. Advanced and
 * ShowVehicleDiagram stay in sync with AdvancedOptions in both directions: option changes set the
 * properties, and property changes write back to the options. Dispose detaches the engine and
 * transmission handlers.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using CommunityToolkit.Mvvm.ComponentModel;
using MelnoZa.Common.Settings;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Vibrations;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Views.PowertrainEditor;
using SettingChangedEventArgs = MelnoZa.Common.Settings.SettingChangedEventArgs;
using Binding = System.Windows.Data.Binding;

namespace NoiseVibrationHarshness.ViewModels.PowertrainEditor;

public sealed partial class PanelPowertrainEditorViewModel : ObservableObject, IDisposable
{
    private bool disposed;
    private readonly IServiceProvider serviceProvider;
    private readonly bool databaseEntry;

    public PanelPowertrainEditorViewModel(IServiceProvider serviceProvider)
    {
        this.serviceProvider = serviceProvider;

        var oemFeatures = serviceProvider.GetRequiredService<IOemFeatures>();
        // The OEM feature flag is read once here; DatabaseEntry never changes afterward.
        databaseEntry = oemFeatures.UseAdvancedPowertrainEditor;

        // The three views share one Binding whose source is this instance. The PropertyChanged
        // trigger pushes a view's edit back to Advanced immediately.
        var displayAdvancedBinding = new Binding
        {
            Source = this,
            Path = new PropertyPath(nameof(Advanced)),
            Mode = BindingMode.TwoWay,
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
        };

        var internalCombustionEnginePanelView = serviceProvider.GetRequiredService<InternalCombustionEnginePanelView>();
        BindingOperations.SetBinding(internalCombustionEnginePanelView, InternalCombustionEnginePanelView.AdvancedProperty, displayAdvancedBinding);

        var drivetrainPanelView = serviceProvider.GetRequiredService<DrivetrainPanelView>();
        BindingOperations.SetBinding(drivetrainPanelView, DrivetrainPanelView.AdvancedProperty, displayAdvancedBinding);

        var tirePanelView = serviceProvider.GetRequiredService<TirePanelView>();
        BindingOperations.SetBinding(tirePanelView, TirePanelView.AdvancedProperty, displayAdvancedBinding);

        Add(internalCombustionEnginePanelView, drivetrainPanelView, tirePanelView);

        // Setting Advanced runs OnAdvancedChanged, so this also writes true into AdvancedOptions
        // before the options are read below.
        if (DatabaseEntry)
            Advanced = true;

        var powertrain = serviceProvider.GetRequiredService<IPowertrain>();
        powertrain.Engine.SettingChanged += OnEngineConfigurationChanged;
        powertrain.Transmission.SettingChanged += OnTransmissionConfigurationChanged;
        // The type checks mean the initial values are taken only from concrete Engine and
        // Transmission instances; any other implementation leaves the defaults in place.
        if (powertrain.Engine is Engine currentEngine)
            EnginePosition = currentEngine.Position;
        if (powertrain.Transmission is Transmission currentTransmission)
            DriveType = currentTransmission.DriveType;

        var options = serviceProvider.GetRequiredService<AdvancedOptions>();
        Advanced = options.DisplayAdvancedPowertrainConfiguration;
        ShowVehicleDiagram = options.DisplayVehicleDiagram;
        // The handler is subscribed after the initial reads, so it only handles later changes.
        options.SettingChanged += OnAdvancedOptionsChanged;
    }

    public bool DatabaseEntry => databaseEntry;

    [ObservableProperty]
    private bool advanced;

    [ObservableProperty]
    private bool showVehicleDiagram;

    public ObservableCollection<PowertrainPanel> Panels { get; } = [];

    [ObservableProperty]
    public partial EnginePosition EnginePosition { get; private set; }

    [ObservableProperty]
    public partial TransmissionDriveType DriveType { get; private set; }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void Add(params System.Windows.Controls.Control[] views)
    {
        foreach (var view in views)
        {
            Panels.Add(new PowertrainPanel(view));
        }
    }

    private void OnAdvancedOptionsChanged(object? sender, SettingChangedEventArgs e)
    {
        // NewValue is cast to bool. Setting names other than these two are ignored.
        if (e.SettingName == nameof(AdvancedOptions.DisplayAdvancedPowertrainConfiguration))
            Advanced = (bool)e.NewValue;
        else if (e.SettingName == nameof(AdvancedOptions.DisplayVehicleDiagram))
            ShowVehicleDiagram = (bool)e.NewValue;
    }

    private void OnEngineConfigurationChanged(object? sender, SettingChangedEventArgs e)
    {
        // The handler ignores senders that are not Engine and settings other than Position.
        if (sender is Engine engine && e.SettingName == nameof(Engine.Position))
        {
            EnginePosition = engine.Position;
        }
    }

    private void OnTransmissionConfigurationChanged(object? sender, SettingChangedEventArgs e)
    {
        if (sender is Transmission transmission && e.SettingName == nameof(Transmission.DriveType))
        {
            DriveType = transmission.DriveType;
        }
    }

    /// <summary>
    /// The disposed flag turns repeated calls into no-ops. IPowertrain is resolved again from the
    /// provider to remove the same handlers the constructor added.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (disposed)
            return;

        if (disposing)
        {
            var powertrain = serviceProvider.GetRequiredService<IPowertrain>();
            powertrain.Engine.SettingChanged -= OnEngineConfigurationChanged;
            powertrain.Transmission.SettingChanged -= OnTransmissionConfigurationChanged;
        }

        disposed = true;
    }

    partial void OnAdvancedChanged(bool value)
    {
        // This writes back to the options. When the options handler echoes the value, the
        // generated setter skips an equal value, which stops the round trip from looping.
        serviceProvider.GetRequiredService<AdvancedOptions>().DisplayAdvancedPowertrainConfiguration = value;
    }

    partial void OnShowVehicleDiagramChanged(bool value)
    {
        // This mirrors OnAdvancedChanged for the vehicle diagram setting.
        serviceProvider.GetRequiredService<AdvancedOptions>().DisplayVehicleDiagram = value;
    }
}
