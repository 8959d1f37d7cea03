/*
 * Exposes the feature switches of the AdvancedOptions settings object as bindable properties, so
 * edits stay local until SaveToSettings copies them back. The constructor loads the current
 * values, and calling LoadFromSettings later discards unsaved edits.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;

namespace NoiseVibrationHarshness.ViewModels.Dialogs.AdvancedOptions;

/// <summary>
/// ViewModel wrapping feature-gate settings from AdvancedOptions.
/// </summary>
internal sealed partial class FeatureOptionsViewModel : ObservableObject
{
    private readonly IServiceProvider _services;

    public FeatureOptionsViewModel(IServiceProvider services)
    {
        _services = services;

        var oemFeatures = _services.GetRequiredService<IOemFeatures>();
        // Read only once; the property has no setter or change notification, so it keeps this
        // value for the view model's lifetime.
        UsePanelPowertrainEditor = oemFeatures.UsePanelPowertrainEditor;

        LoadFromSettings();
    }

    public bool UsePanelPowertrainEditor { get; }

    [ObservableProperty]
    public partial bool AdvancedMode { get; set; }

    [ObservableProperty]
    public partial bool EnableNvhWizard { get; set; }

    [ObservableProperty]
    public partial bool CalculateRoadSpeed { get; set; }

    [ObservableProperty]
    public partial bool AdvancedVehicleDetails { get; set; }

    [ObservableProperty]
    public partial bool DisplayVehicleDiagram { get; set; }

    public void SaveToSettings()
    {
        // AdvancedOptions is resolved again on each save or load rather than held in a field.
        var options = _services.GetRequiredService<NoiseVibrationHarshness.Settings.AdvancedOptions>();
        options.AdvancedMode = AdvancedMode;
        options.EnableNvhWizard = EnableNvhWizard;
        options.CalculateRoadSpeed = CalculateRoadSpeed;
        // AdvancedVehicleDetails is stored as DisplayAdvancedPowertrainConfiguration, and
        // LoadFromSettings reads the same member back, so both mappings must change together.
        options.DisplayAdvancedPowertrainConfiguration = AdvancedVehicleDetails;
        options.DisplayVehicleDiagram = DisplayVehicleDiagram;
    }

    public void LoadFromSettings()
    {
        var options = _services.GetRequiredService<NoiseVibrationHarshness.Settings.AdvancedOptions>();
        // The generated setters raise PropertyChanged when a value differs, so bound controls
        // refresh.
        AdvancedMode = options.AdvancedMode;
        EnableNvhWizard = options.EnableNvhWizard;
        CalculateRoadSpeed = options.CalculateRoadSpeed;
        AdvancedVehicleDetails = options.DisplayAdvancedPowertrainConfiguration;
        DisplayVehicleDiagram = options.DisplayVehicleDiagram;
    }
}
