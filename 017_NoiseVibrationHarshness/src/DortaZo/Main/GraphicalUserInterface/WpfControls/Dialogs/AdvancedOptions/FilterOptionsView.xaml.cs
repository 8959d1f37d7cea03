using System.Windows.Controls;

using NoiseVibrationHarshness.ViewModels.Dialogs.AdvancedOptions;
using UserControl = System.Windows.Controls.UserControl;

namespace NoiseVibrationHarshness.Views.Dialogs.AdvancedOptions;

/// <summary>
/// Interaction logic for FilterOptionsView.xaml
/// </summary>
internal sealed partial class FilterOptionsView : UserControl, IAdvancedOptionsPanel
{
    /// <summary>
    /// Initializes a new <see cref="FilterOptionsView"/> instance.
    /// </summary>
    /// <param name="viewModel">The view model.</param>
    public FilterOptionsView(FilterOptionsViewModel viewModel)
    {
        InitializeComponent();

        // ApplyOptions and ReloadValues cast DataContext back to FilterOptionsViewModel, so it
        // must stay this view model; replacing it later makes those casts throw.
        DataContext = viewModel;
    }

    /// <summary>
    /// Gets the tab name the UI should show the options under.
    /// </summary>
    public string TabName => Properties.Resources.VibrationOptions_Filter;

    /// <summary>
    /// Gets the group name the UI should show the options under.
    /// </summary>
    public string GroupName => Properties.Resources.FilterOptions_Title;

    /// <summary>
    /// Applies the option-values to their corresponding settings.
    /// </summary>
    public void ApplyOptions()
    {
        // All option state lives in the view model; this panel only forwards the apply and reload
        // requests to it.
        FilterOptionsViewModel viewModel = (FilterOptionsViewModel)DataContext;
        viewModel.SaveSettings();
    }

    /// <summary>
    /// Reloads the current setting-values as option-value(s).
    /// </summary>
    public void ReloadValues()
    {
        FilterOptionsViewModel viewModel = (FilterOptionsViewModel)DataContext;
        viewModel.LoadSettings();
    }
}
