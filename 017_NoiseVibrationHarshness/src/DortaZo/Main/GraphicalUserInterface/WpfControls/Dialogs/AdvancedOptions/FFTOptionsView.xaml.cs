using System.Windows.Controls;

using NoiseVibrationHarshness.ViewModels.Dialogs.AdvancedOptions;
using UserControl = System.Windows.Controls.UserControl;

namespace NoiseVibrationHarshness.Views.Dialogs.AdvancedOptions;

/// <summary>
/// Interaction logic for FFTOptionsView.xaml
/// </summary>
internal sealed partial class FFTOptionsView : UserControl, IAdvancedOptionsPanel
{
    /// <summary>
    /// Initializes a new <see cref="FFTOptionsView"/> instance.
    /// </summary>
    /// <param name="viewModel">The view model.</param>
    public FFTOptionsView(FFTOptionsViewModel viewModel)
    {
        InitializeComponent();

        // ApplyOptions and ReloadValues cast DataContext back to FFTOptionsViewModel, so it must
        // stay this view model; assigning anything else later makes those casts throw.
        DataContext = viewModel;
    }

    /// <summary>
    /// Gets the group name the UI should show the options under.
    /// </summary>
    public string GroupName => Properties.Resources.FFTOptions_SpecturmOptions;

    /// <summary>
    /// Gets the tab name the UI should show the options under.
    /// </summary>
    public string TabName => Properties.Resources.VibrationOptions_FFT;

    /// <summary>
    /// Applies the option-values to their corresponding settings.
    /// </summary>
    public void ApplyOptions()
    {
        // The panel keeps no option values of its own; applying and reloading both go entirely
        // through the view model.
        FFTOptionsViewModel viewModel = (FFTOptionsViewModel)DataContext;
        viewModel.ApplyToSettings();
    }

    /// <summary>
    /// Reloads the current setting-values as option-value(s).
    /// </summary>
    public void ReloadValues()
    {
        FFTOptionsViewModel viewModel = (FFTOptionsViewModel)DataContext;
        viewModel.LoadSettings();
    }
}
