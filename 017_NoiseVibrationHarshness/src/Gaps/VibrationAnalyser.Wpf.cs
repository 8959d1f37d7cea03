using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness.ViewModels.Dialogs;
using NoiseVibrationHarshness.Views.Dialogs;
using NoiseVibrationHarshness.Views.Dialogs.AdvancedOptions;
using NoiseVibrationHarshness.Views.Tachometer;

namespace NoiseVibrationHarshness;

/// <summary>
/// The plug-in's WPF views: each is made and shown by a method of its own that is only called when
/// <see cref="WpfSupport.IsAvailable"/> (under Mono the WPF assemblies cannot be loaded).
/// </summary>
public partial class VibrationAnalyser
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    private object CreateTachometerView() => GetServiceProvider().GetRequiredService<TachometerView>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static Control CreateTachometerHost() => new ElementHost();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ShowTachometerView() => ((ElementHost)tachometerHost).Child = (TachometerView)tachometerView!;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ShowCalibrationWizardView(CalibrationWizardViewModel viewModel)
    {
        var view = new CalibrationWizardView(viewModel);
        view.SetWin32Owner(this);
        view.ShowDialog();
    }

    /// <summary>Shows the advanced options; true when they were accepted.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool ShowAdvancedOptionsView()
    {
        var view = GetServiceProvider().GetRequiredService<AdvancedOptionsView>();
        view.SetWin32Owner(this);
        view.AddDefaultsReset(OnHistoryRefresh);
        try
        {
            return view.ShowDialog() is true;
        }
        finally
        {
            view.RemoveDefaultsReset(OnHistoryRefresh);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ShowLoadAudioFileView(LoadAudioFileViewModel viewModel)
    {
        var window = new LoadAudioFileView(viewModel);
        window.SetWin32Owner(this);
        window.ShowDialog();
    }
}
