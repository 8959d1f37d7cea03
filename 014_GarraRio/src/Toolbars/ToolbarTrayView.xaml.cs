/*
 * Builds the tray's children when the data context changes. For each toolbar in order, it finds
 * the DataTemplate resource whose DataType is that toolbar's exact runtime type, then instantiates
 * the template and binds the result to the toolbar. A crash-generator toolbar is added last when
 * its feature flag is on.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Velbebex.Services.FeatureFlagging;
using Velbebex.ViewModels.Toolbars;
using GarraRio.Wpf.Controls;

namespace GarraRio.Wpf.Toolbars;

internal sealed partial class ToolbarTrayView : UserControl
{
    public ToolbarTrayView()
    {
        InitializeComponent();
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if(e.NewValue is not ToolbarTrayViewModel viewModel)
        {
            return;
        }

        foreach(var toolbar in viewModel.Toolbars)
        {
            // An exact type match is needed, so a toolbar with no template, or one keyed to a base
            // type, is silently skipped.
            var template = Resources.Values
                .OfType<DataTemplate>()
                .FirstOrDefault(t => t.DataType as System.Type ==
                                     toolbar.GetType());

            if (template?.LoadContent() is UserControl control)
            {
                control.DataContext = toolbar;
                ToolbarTray.Children.Add(control);
            }
        }

        if (FeatureFlag.IsEnabled(FeatureName.CrashGeneratorToolbar))
        {
            ToolbarTray.Children.Add(new CrashGeneratorToolbarControl());
        }
    }
}
