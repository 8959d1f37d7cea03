/*
 * Loads the guided-tests toolbar XAML, enables its button from
 * GuidedTestsFeatureHelper.ToolboxEnabled and labels it from the string table. A mouse-up on the
 * button runs the view model's PressButton command. The view model is cached each time the
 * DataContext changes.
 */
using Velbebex.ViewModels.MoreTools.Toolbar;
using Velbebex.Services.Helpers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Converters;

namespace GarraRio.Wpf.MoreTools;

internal sealed partial class GuidedTestsToolbarView : UserControl
{
    private GuidedTestsToolbarViewModel? viewModel;

    public GuidedTestsToolbarView()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
        // This is a one-time copy of the value, so a later change to ToolboxEnabled does not
        // update the button.
        GuidedTestsButton.IsEnabled = GuidedTestsFeatureHelper.ToolboxEnabled;
        GuidedTestsButton.LabelResourceId = StringTable.GetString(16047);
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // A DataContext of any other type leaves viewModel null, so button presses then do
        // nothing.
        viewModel = e.NewValue as GuidedTestsToolbarViewModel;
    }

    private void OnButtonPreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
        if (viewModel is null)
        {
            return;
        }

        viewModel.PressButton.Execute(null);
    }
}
