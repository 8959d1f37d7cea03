/*
 * Turns a left click on the section grid into the view model's ShowPanel command. Button-down arms
 * a flag, button-up runs the command only while the flag is set, and leaving the grid disarms it.
 */
using System.Windows;
using Velbebex.ViewModels.Toolbars;

namespace GarraRio.Wpf.Toolbars;

internal sealed partial class TimebaseToolbarView
{
    private TimebaseToolbarViewModel _viewModel = default!;

    public TimebaseToolbarView()
    {
        InitializeComponent();
        DataContextChanged += (_, e)
            => _viewModel = (e.NewValue as TimebaseToolbarViewModel)!;
    }

    private bool _togglePane;

    private void SectionGrid_OnPreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        if (!_togglePane)
        {
            return;
        }

        // A press that began elsewhere, or left the grid before release, never reaches this line.
        _viewModel.ShowPanel.Execute(null);
        _togglePane = false;
        // Marking the preview event handled stops the release from reaching child controls.
        e.Handled = true;
    }

    private void SectionGrid_OnPreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        => _togglePane = true;

    private void SectionGrid_OnMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        => _togglePane = false;
}
