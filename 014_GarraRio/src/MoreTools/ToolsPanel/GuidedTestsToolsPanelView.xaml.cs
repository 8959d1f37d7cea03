/*
 * Sets up a single-button tools panel, keeps the view model in step with the data context, and
 * runs its command on mouse-up.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

using Velbebex.Services.Helpers;
using Velbebex.ViewModels;
using Velbebex.ViewModels.MoreTools.ToolsPanel;

namespace GarraRio.Wpf.MoreTools.ToolsPanel;

internal sealed partial class GuidedTestsToolsPanelView : IComponentConnector
{
    public GuidedTestsToolsPanelView()
    {
        InitializeComponent();

        GuidedTestsButton.LabelResourceId = "Toolbars.GuidedTest.Label";
        GuidedTestsButton.IsEnabled = GuidedTestsFeatureHelper.ToolboxEnabled;
        DataContextChanged += OnDataContextChanged;
    }


    #region Private Event Handlers

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // A context of any other type clears the field to null.
        ViewModel = e.NewValue as GuidedTestsToolsPanelViewModel;
    }

    private void OnButtonPreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
        // Does nothing until a matching view model arrives, and passes no command parameter.
        ViewModel?.PressButton.Execute(null);
    }
    #endregion

    private GuidedTestsToolsPanelViewModel? ViewModel;
}
