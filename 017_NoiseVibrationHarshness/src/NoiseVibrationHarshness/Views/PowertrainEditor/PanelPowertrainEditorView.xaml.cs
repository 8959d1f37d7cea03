/*
 * Hosts the powertrain editor panels with the view model supplied through the constructor as
 * DataContext, and tells each internal combustion engine panel in that view model to load its
 * pulleys when activated or save them when deactivated.
 */
namespace NoiseVibrationHarshness.Views.PowertrainEditor;

internal sealed partial class PanelPowertrainEditorView : System.Windows.Controls.UserControl
{
    public PanelPowertrainEditorView(ViewModels.PowertrainEditor.PanelPowertrainEditorViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }

    public void ActivateEnginePanels()
    {
        // If DataContext is not this view model type, for example null, nothing is loaded.
        if (DataContext is ViewModels.PowertrainEditor.PanelPowertrainEditorViewModel viewModel)
        {
            foreach (PowertrainPanel panel in viewModel.Panels)
            {
                // Panels with any other content are skipped.
                if (panel.Content is InternalCombustionEnginePanelView icePanel)
                {
                    icePanel.LoadPulleys();
                }                
            }
        }
    }

    public void DeactivateEnginePanels()
    {
        if (DataContext is ViewModels.PowertrainEditor.PanelPowertrainEditorViewModel viewModel)
        {
            foreach (PowertrainPanel panel in viewModel.Panels)
            {
                // Mirrors ActivateEnginePanels, so each engine panel that loaded pulleys on
                // activation saves them here.
                if (panel.Content is InternalCombustionEnginePanelView icePanel)
                {
                    icePanel.SavePulleys();
                }
            }
        }
    }
}
