/*
 * A view model for a graph options dialog that copies values between the AdvancedOptions settings
 * object from the service provider and observable properties the dialog binds to. The constructor
 * loads those values and SaveSettings writes them back. FrequencyLimited and FileLimitedFrequency
 * are recomputed whenever the maximum frequency of interest changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Automotive.DSP;
using Velbebex.Common;
using CommunityToolkit.Mvvm.ComponentModel;
using NoiseVibrationHarshness.Settings;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.ViewModels.Dialogs.AdvancedOptions;
internal sealed partial class GraphOptionsViewModel : ObservableObject
{
    private readonly IServiceProvider _serviceProvider;
    private readonly IEnumerable<Units> _frequencyUnits;
    public GraphOptionsViewModel(IServiceProvider serviceProvider)
    {
        // Select is lazy, so each read of FrequencyUnits enumerates the factory's units again.
        _frequencyUnits = FrequencyUnitFactory.GetUnits().Select(static a => new Units(a.SaveID, a.Symbol));
        _serviceProvider = serviceProvider;
        // This must run after _serviceProvider is assigned, because loading resolves services
        // through it.
        LoadSettings();
    }
    public IEnumerable<Units> FrequencyUnits => _frequencyUnits;
    [ObservableProperty]
    public partial int MaximumFrequencyOfInterest { get; set; }
    [ObservableProperty]
    public partial char SelectedFrequencyUnits { get; set; }
    [ObservableProperty]
    public partial int HarmonicMarkerCount { get; set; }
    [ObservableProperty]
    public partial SPLWeighting SelectedSplWeighting { get; set; }
    [ObservableProperty]
    public partial AccelerationUnitType SelectedAccelerationUnitType { get; set; }
    [ObservableProperty]
    public partial bool FrequencyLimited { get; set; }
    [ObservableProperty]
    public partial bool FileLimitedFrequency { get; set; }
    public void SaveSettings()
    {
        var options = _serviceProvider.GetRequiredService<NoiseVibrationHarshness.Settings.AdvancedOptions>();
        options.MaxFrequencyOfInterestValue = MaximumFrequencyOfInterest;
        options.MaxFrequencyOfInterestUnits = SelectedFrequencyUnits;
        options.SplWeighting = SelectedSplWeighting;
        options.AccelerationUnitType = SelectedAccelerationUnitType;
        options.HarmonicMarkerCount = HarmonicMarkerCount;
    }
    internal void LoadSettings()
    {
        var options = _serviceProvider.GetRequiredService<NoiseVibrationHarshness.Settings.AdvancedOptions>();
        MaximumFrequencyOfInterest = options.MaxFrequencyOfInterestValue;
        SelectedAccelerationUnitType = options.AccelerationUnitType;
        HarmonicMarkerCount = options.HarmonicMarkerCount;
        SelectedSplWeighting = options.SplWeighting;
        SelectedFrequencyUnits = options.MaxFrequencyOfInterestUnits;
        // Setting MaximumFrequencyOfInterest raises its changed hook only when the value differs,
        // so this explicit call makes sure the flags are computed even when the loaded value
        // equals the current one.
        UpdateFrequencyLimits();
    }
    private void UpdateFrequencyLimits()
    {
        var view = _serviceProvider.GetRequiredService<VibrationSettings>();
        var limit = view.FileLoadingBehavior.AnalyserFrequencyLimit;
        // A file limit only takes over when it exceeds the sensor response. For example, with a
        // sensor limit of 1000 Hz, a file limit of 800 and a maximum of 1200, FrequencyLimited is
        // true and FileLimitedFrequency is false. With a file limit of 2000 and a maximum of 1500,
        // FrequencyLimited is false and FileLimitedFrequency is true.
        if (limit is null || limit.Value <= view.NvhHardwareConfiguration.MaximumSensorFrequencyResponseInHz)
        {
            FrequencyLimited = view.NvhHardwareConfiguration.MaximumSensorFrequencyResponseInHz < MaximumFrequencyOfInterest;
            FileLimitedFrequency = false;
            return;
        }
        FrequencyLimited = limit.Value < MaximumFrequencyOfInterest;
        FileLimitedFrequency = true;
    }
    /// <summary>
    /// CommunityToolkit's generated setter calls this after the value changes, which keeps the
    /// limit flags in step with edits.
    /// </summary>
    partial void OnMaximumFrequencyOfInterestChanged(int value)
    {
        UpdateFrequencyLimits();
    }
    public record Units(char SaveId, string Symbol);
}
