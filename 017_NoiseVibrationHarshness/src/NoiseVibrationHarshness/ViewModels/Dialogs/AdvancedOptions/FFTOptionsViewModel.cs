/*
 * Mirrors the FFT window, bin count and scan time index of the AdvancedOptions service as bindable
 * properties. The constructor copies stored values in via LoadSettings, and edits reach the
 * settings only when ApplyToSettings writes them back.
 */
using System;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.DependencyInjection;
using Velbebex.Automotive.DSP.Spectrum;

namespace NoiseVibrationHarshness.ViewModels.Dialogs.AdvancedOptions;

internal sealed partial class FFTOptionsViewModel : ObservableObject
{
    private readonly IServiceProvider _serviceProvider;

    [ObservableProperty]
    private WindowType selectedWindowType;

    [ObservableProperty]
    private int selecteFFTBinCount;

    [ObservableProperty]
    private int scanTimeIndex;

    public FFTOptionsViewModel(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
        // Loading here makes the generated properties start from the stored values instead of
        // defaults.
        LoadSettings();
    }

    /// <summary>
    /// Evaluated once per instance, offering 256, 512, 1024, 2048, 4096, 8192 and 16384.
    /// </summary>
    public IEnumerable<int> FFTBinCounts { get; } = PowersOf2From256To16384();

    public void ApplyToSettings()
    {
        // GetRequiredService throws if AdvancedOptions is not registered.
        var advancedOptions = _serviceProvider.GetRequiredService<NoiseVibrationHarshness.Settings.AdvancedOptions>();
        advancedOptions.Window = SelectedWindowType;
        advancedOptions.FftCount = SelecteFFTBinCount;
        advancedOptions.ScanTimeIndex = ScanTimeIndex;
    }

    public void LoadSettings()
    {
        var advancedOptions = _serviceProvider.GetRequiredService<NoiseVibrationHarshness.Settings.AdvancedOptions>();
        SelectedWindowType = advancedOptions.Window;
        SelecteFFTBinCount = advancedOptions.FftCount;
        ScanTimeIndex = advancedOptions.ScanTimeIndex;
    }

    private static IEnumerable<int> PowersOf2From256To16384()
    {
        for (int i = 0; i <= 6; i++)
        {
            // 1 << i is 2^i, so i = 6 gives 256 * 64 = 16384.
            yield return 256 * (1 << i);
        }
    }
}
