using System.Windows.Controls;

using NoiseVibrationHarshness.ViewModels.Dialogs.AdvancedOptions;
using UserControl = System.Windows.Controls.UserControl;

namespace NoiseVibrationHarshness.Views.Dialogs.AdvancedOptions;

/// <summary>
/// Interaction logic for VehicleCommunicationsOptionsView.xaml
/// </summary>
internal sealed partial class VehicleCommunicationsOptionsView : UserControl, IAdvancedOptionsPanel
{
    /// <summary>
    /// Initializes a new <see cref="VehicleCommunicationsOptionsView"/> instance.
    /// </summary>
    /// <param name="viewModel">The view model.</param>
    public VehicleCommunicationsOptionsView(VehicleCommunicationsOptionsViewModel viewModel)
    {
        InitializeComponent();

        // ApplyOptions and ReloadValues cast DataContext back to
        // VehicleCommunicationsOptionsViewModel, so it must stay this view model; replacing it
        // later makes those casts throw.
        DataContext = viewModel;
    }

    /// <summary>
    /// Gets the tab name the UI should show the options under.
    /// </summary>
    public string TabName => Properties.Resources.VibrationOptions_VehicleCommunications;

    /// <summary>
    /// Gets the group name the UI should show the options under.
    /// </summary>
    public string GroupName => Properties.Resources.VibrationOptions_VehicleCommunications;

    /// <summary>
    /// Applies the option-values to their corresponding settings.
    /// </summary>
    public void ApplyOptions()
    {
        // Only the scan interval is written back here, and only the scan interval is reloaded in
        // ReloadValues, so any other option in this view model is neither saved nor restored by
        // the panel.
        VehicleCommunicationsOptionsViewModel viewModel = (VehicleCommunicationsOptionsViewModel)DataContext;
        viewModel.SaveScanInterval();
    }

    /// <summary>
    /// Reloads the current setting-values as option-value(s).
    /// </summary>
    public void ReloadValues()
    {
        VehicleCommunicationsOptionsViewModel viewModel = (VehicleCommunicationsOptionsViewModel)DataContext;
        viewModel.LoadScanInterval();
    }
}
