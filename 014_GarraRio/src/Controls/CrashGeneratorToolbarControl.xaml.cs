/*
 * A toolbar whose two buttons call DebugExceptionThrower.ThrowOnMain and ThrowOnBackground; it is
 * collapsed unless the EnableApmCrashGeneratorControl feature flag is on.
 */
using System.Windows;
using System.Windows.Controls;
using Converters;
using Velbebex.Services;
using Velbebex.Services.FeatureFlagging;

namespace GarraRio.Wpf.Controls;

/// <summary>
/// Interaction logic for CrashGeneratorToolbarControl.xaml
/// </summary>
internal sealed partial class CrashGeneratorToolbarControl : ToolBar
{
    public CrashGeneratorToolbarControl()
    {
        InitializeComponent();
        // Collapsed rather than hidden, so the toolbar takes no layout space while the flag is
        // off.
        Visibility = FeatureFlag.IsEnabled(FeatureName.EnableApmCrashGeneratorControl, false) ? Visibility.Visible : Visibility.Collapsed;
        // The buttons exist only after InitializeComponent, so their icon and label ids are set
        // after that call.
        CrashMainThreadBtn.IconResourceId = StringTable.GetString(40141);
        CrashMainThreadBtn.LabelResourceId = StringTable.GetString(39991);
        CrashBackgroundThreadBtn.IconResourceId = StringTable.GetString(39954);
        CrashBackgroundThreadBtn.LabelResourceId = StringTable.GetString(40057);
    }

    private void CrashMainThreadButtonClick(object sender, RoutedEventArgs e) => DebugExceptionThrower.ThrowOnMain();

    private void CrashBackgroundThreadButtonClick(object sender, RoutedEventArgs e) => DebugExceptionThrower.ThrowOnBackground();
}
