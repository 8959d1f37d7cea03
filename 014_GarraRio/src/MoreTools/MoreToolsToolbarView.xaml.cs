/*
 * Code-behind for a toolbar control that keeps the view model taken from its data context and runs
 * that model's ShowPanel command when its button handler fires.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Velbebex.ViewModels.MoreTools.Toolbar;

namespace GarraRio.Wpf.MoreTools;

internal sealed partial class MoreToolsToolbarView : UserControl
{
    private MoreToolsToolbarViewModel Model;

    public MoreToolsToolbarView()
    {
        InitializeComponent();

        DataContextChanged += OnDataContextChanged;
        MoreToolsButton.LabelResourceId = "k_button_more_tools_label_subtitle";
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Any other data context type, including null, leaves the stored model as it was.
        if (e.NewValue is not MoreToolsToolbarViewModel viewModel)
        {
            return;
        }

        Model = viewModel;
    }

    private void OnButtonPreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        Model.ShowPanel.Execute(null);
    }
}
