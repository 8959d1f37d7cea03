/*
 * Feature options panel that binds its XAML to a FeatureOptionsViewModel and takes its tab and
 * group captions from resources. The hosting dialog calls ApplyOptions to save the values and
 * ReloadValues to reload them.
 */
using NoiseVibrationHarshness.ViewModels.Dialogs.AdvancedOptions;
using System.Windows.Controls;
using UserControl = System.Windows.Controls.UserControl;

namespace NoiseVibrationHarshness.Views.Dialogs.AdvancedOptions;

/// <summary>
/// Interaction logic for FeatureOptionsView.xaml
/// </summary>
internal sealed partial class FeatureOptionsView : UserControl, IAdvancedOptionsPanel
{
    public FeatureOptionsView(FeatureOptionsViewModel vm)
    {
        InitializeComponent();
        DataContext = vm;
    }

    public string TabName => Properties.Resources.VibrationOptions_Features;

    public string GroupName => Properties.Resources.FeatureOptions_Title;

    /// <summary>
    /// The cast expects DataContext to still be the view model set in the constructor. Any other
    /// value throws InvalidCastException.
    /// </summary>
    public void ApplyOptions() => ((FeatureOptionsViewModel)DataContext).SaveToSettings();
    public void ReloadValues() => ((FeatureOptionsViewModel)DataContext).LoadFromSettings();
}
