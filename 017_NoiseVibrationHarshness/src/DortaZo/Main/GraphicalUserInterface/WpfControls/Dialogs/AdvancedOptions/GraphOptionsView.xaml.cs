using System.Windows.Controls;

using NoiseVibrationHarshness.ViewModels.Dialogs.AdvancedOptions;
using UserControl = System.Windows.Controls.UserControl;

namespace NoiseVibrationHarshness.Views.Dialogs.AdvancedOptions;

/// <summary>
/// Interaction logic for GraphOptionsView.xaml
/// </summary>
internal sealed partial class GraphOptionsView : UserControl, IAdvancedOptionsPanel
{
    /// <summary>
    /// Initializes a new <see cref="GraphOptionsView"/> instance.
    /// </summary>
    /// <param name="viewModel">The view model.</param>
    public GraphOptionsView(GraphOptionsViewModel viewModel)
    {
        InitializeComponent();

        // ApplyOptions and ReloadValues cast DataContext back to GraphOptionsViewModel, so it must
        // stay this view model; any other value assigned later makes those casts throw.
        DataContext = viewModel;
    }

    /// <summary>
    /// Gets the group name the UI should show the options under.
    /// </summary>
    public string GroupName => Properties.Resources.GraphOptions_Title;

    /// <summary>
    /// Gets the tab name the UI should show the options under.
    /// </summary>
    public string TabName => Properties.Resources.VibrationOptions_Graph;

    /// <summary>
    /// Applies the option-values to their corresponding settings.
    /// </summary>
    public void ApplyOptions()
    {
        // The panel holds no option values itself; saving and reloading are both delegated to the
        // view model.
        GraphOptionsViewModel viewModel = (GraphOptionsViewModel)DataContext;
        viewModel.SaveSettings();
    }

    /// <summary>
    /// Reloads the current setting-values as option-value(s).
    /// </summary>
    public void ReloadValues()
    {
        GraphOptionsViewModel viewModel = (GraphOptionsViewModel)DataContext;
        viewModel.LoadSettings();
    }
}
