using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Velbebex.ViewModels.ChannelOptions;

namespace GarraRio.Wpf.ChannelOptions;

/// <summary>
/// ChannelGroupView class for WPF usercontrol functionality
/// </summary>
internal sealed partial class ChannelGroupView: UserControl
{
    /// <summary>
    /// The associated view model
    /// </summary>
    private ChannelGroupViewModel? viewModel;

    /// <summary>
    /// Indicates whether a mouse hover is active.
    /// </summary>
    private Boolean isMouseHoverActive;
    
    /// <summary>
    /// Constructs an instance of the ChannelGroupView WPF control
    /// </summary>
    public ChannelGroupView()
    {
        this.InitializeComponent();
    }
    
    /// <summary>
    /// Called whenever the mouse is released within the scope of the control.
    /// </summary>
    /// <param name="sender">the emitter of the event</param>
    /// <param name="e">mouse up event arguments</param>
    private void OnMouseUp(Object sender, MouseButtonEventArgs e)
    {
        // A click counts only when the press started inside the control and the pointer has not
        // left since; otherwise the release stays unhandled.
        if (!this.isMouseHoverActive)
            return;

        // Relies on a ChannelGroupViewModel having arrived as data context before the first click;
        // otherwise viewModel is still null here.
        this.viewModel!.ShowPanel.Execute(null);
        // Reset so each panel request needs a fresh press.
        this.isMouseHoverActive = false;
        e.Handled = true;
    }

    /// <summary>
    /// Called whenever the left mouse button is pressed within the scope of the control.
    /// </summary>
    /// <param name="sender">The emitter of the event.</param>
    /// <param name="e">Mouse button event arguments.</param>
    private void OnMouseDown(Object sender, MouseButtonEventArgs e)
    {
        this.isMouseHoverActive = true;
    }
    
    /// <summary>
    /// Called whenever the mouse leaves the scope of the control.
    /// </summary>
    /// <param name="sender">the emitter of the event</param>
    /// <param name="e">mouse event arguments</param>
    private void OnMouseLeave(Object sender, MouseEventArgs e)
    {
        // Leaving cancels the pending click, so dragging out, back in and releasing does nothing.
        this.isMouseHoverActive = false;
    }

    /// <summary>
    /// Handler for the data context has changed event.
    /// </summary>
    /// <param name="sender">The emitter of the event.</param>
    /// <param name="e">Data context has changed event arguments.</param>
    private void OnDataContextChanged(Object sender, DependencyPropertyChangedEventArgs e)
    {
        // Null or other data contexts keep the previous view model.
        if (e.NewValue is not ChannelGroupViewModel channelGroupViewModel)
            return;
        
        this.viewModel = channelGroupViewModel;
    }
}
