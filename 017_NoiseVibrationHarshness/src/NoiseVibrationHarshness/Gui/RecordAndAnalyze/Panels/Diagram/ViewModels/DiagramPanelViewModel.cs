/*
 * Passes result updates, the vibration controller and the vibration settings unchanged to the
 * DiagramViewModel given at construction, so the panel holds no state of its own and only exposes
 * the diagram's inputs.
 */
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.Gui.Diagram.ViewModels;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Vibrations;


namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Panels.Diagram.ViewModels
{
    public class DiagramPanelViewModel
    {
        /// <summary>
        /// Assigned only in the constructor; every method delegates to it.
        /// </summary>
        DiagramViewModel diagramViewModel;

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
}
