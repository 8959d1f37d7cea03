/*
 * Holds a filter type and its low and high cutoffs for an options dialog, filling them from the
 * registered advanced-options settings at construction and writing them back through SaveSettings,
 * while exposing cutoff bounds that depend on the filter type.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.DependencyInjection;
using Velbebex.Automotive.DSP.FilterController;
using System;

namespace NoiseVibrationHarshness.ViewModels.Dialogs.AdvancedOptions;

internal sealed partial class FilterOptionsViewModel : ObservableObject
{
    public FilterOptionsViewModel(IServiceProvider appServices)
    {
        _appServices = appServices;

        LoadSettings();
    }

    private readonly IServiceProvider _appServices;

    /// <summary>
    /// The type decides which bounds apply, so both bound properties are re-announced when it
    /// changes.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(MinimumHighCutoff))]
    [NotifyPropertyChangedFor(nameof(MaximumLowCutoff))]
    private Filter _filterType;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(MinimumHighCutoff))]
    private int _lowCutoff;

    /// <summary>
    /// For band filters the low cutoff must stay below the high one, e.g. HighCutoff 200 gives a
    /// maximum of 199; other types use a fixed bound.
    /// </summary>
    public int MaximumLowCutoff => FilterType is Filter.BandPass or Filter.BandReject
        ? HighCutoff - 1
        : 48;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(MaximumLowCutoff))]
    private int _highCutoff;
    /// <summary>
    /// Mirrors MaximumLowCutoff, e.g. LowCutoff 50 gives a minimum of 51 for band filters.
    /// </summary>
    public int MinimumHighCutoff => FilterType is Filter.BandPass or Filter.BandReject
        ? LowCutoff + 1
        : 92;

    public void SaveSettings()
    {
        var settings = _appServices.GetRequiredService<Settings.AdvancedOptions>();
        settings.FilterType = FilterType;
        // Cutoffs are stored under the settings' threshold names.
        settings.LowThreshold = LowCutoff;
        settings.HighThreshold = HighCutoff;
    }

    public void LoadSettings()
    {
        var settings = _appServices.GetRequiredService<Settings.AdvancedOptions>();
        FilterType = settings.FilterType;
        LowCutoff = settings.LowThreshold;
        HighCutoff = settings.HighThreshold;
    }
}
