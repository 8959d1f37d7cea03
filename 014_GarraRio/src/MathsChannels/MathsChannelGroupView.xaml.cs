/*
 * Runs the group view model's ShowPanel command when a mouse press and release both happen on the
 * content. The press sets isMouseCaptured, and leaving the control clears it. The release acts
 * only while the flag is still set. A press that drags out and back in therefore does not open the
 * panel.
 */
using Velbebex.ViewModels.MathsChannels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;

namespace GarraRio.Wpf.MathsChannels;

internal sealed partial class MathsChannelGroupView : UserControl
{
    private MathsChannelGroupViewModel? _vm;
    /// <summary>
    /// True from a preview mouse-down until the pointer leaves or a release consumes it.
    /// </summary>
    private bool isMouseCaptured = false;

    public MathsChannelGroupView()
    {
        InitializeComponent();

        DataContextChanged += OnDataContextChanged;
    }

    private void OnContentPreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        isMouseCaptured = true;
    }

    private void OnMouseLeave(object sender, MouseEventArgs e)
        => isMouseCaptured = false;

    private void OnContentPreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
        if (!isMouseCaptured)
        {
            return;
        }

        _vm!.ShowPanel.Execute(null);
        // The release is marked handled and the flag reset, so each panel opening needs a fresh
        // press.
        e.Handled = true;
        isMouseCaptured = false;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Other DataContext types, or null, keep the previous view model.
        if (e.NewValue is MathsChannelGroupViewModel vm)
        {
            _vm = vm;
        }
    }
}
