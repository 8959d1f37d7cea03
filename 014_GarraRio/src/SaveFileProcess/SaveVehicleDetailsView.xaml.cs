/*
 * Shows the vehicle-details section only in automotive mode with usage-metric state enabled, and
 * checks this once on first load.
 */
using System.Windows;
using System.Windows.Controls;
using Velbebex.Common.Types.Oem;
using Velbebex.Services.FeatureFlagging;

namespace GarraRio.Wpf.SaveFileProcess;

/// <summary>
/// Interaction logic for SaveVehicleDetailsView.xaml
/// </summary>
internal sealed partial class SaveVehicleDetailsView : UserControl
{
    public SaveVehicleDetailsView()
    {
        InitializeComponent();
        Loaded += OnLoaded;
    }

    private void OnLoaded(object _, RoutedEventArgs __)
    {
        Loaded -= OnLoaded;
        // A non-empty flag value decides through FeatureFlag; an empty one falls back to
        // AppFeatures. Both default to false.
        var isUsageMetricGroupEnabled = FeatureFlag.GetValue(FeatureName.UsageMetricState) != string.Empty
            ? FeatureFlag.IsEnabled(FeatureName.UsageMetricState, false)
            : AppFeatures.FeatureSupported("UsageMetricState", false);
        Visibility = (AutomotiveModeManager.IsAutomotive & isUsageMetricGroupEnabled) ? Visibility.Visible : Visibility.Collapsed;
    }
}
