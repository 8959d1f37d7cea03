/*
 * Thin wrapper that forwards each call unchanged to one injected DiagramViewModel. Result updates,
 * the vibration controller and the vibration settings all pass straight through, and it keeps no
 * state beyond that reference.
 */
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.Gui.Diagram;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Vibrations;

namespace NoiseVibrationHarshness.Gui.Diagram.ViewModels;

public class DiagramPanelViewModel
{
    private readonly DiagramViewModel diagramViewModel;

    /// <summary>
    /// The reference is set once here and cannot be replaced, so every forwarded call reaches the
    /// same diagram view model.
    /// </summary>
    public DiagramPanelViewModel(DiagramViewModel diagramViewModel)
    {
        this.diagramViewModel = diagramViewModel;
    }

    public void Update(VibrationAnalyserAllChannelResults resultsSet)
    {
        diagramViewModel.Update(resultsSet);
    }

    public void SetVibrationController(VibrationController vibrationController)
    {
        diagramViewModel.SetVibrationController(vibrationController);
    }

    public void SetVibrationSettings(VibrationSettings vibrationSettings)
    {
        diagramViewModel.SetVibrationSettings(vibrationSettings);
    }
}
