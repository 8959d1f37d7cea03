using Velbebex.MVVM;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Viewports;
using GarraRio.Wpf.Viewports.Grid;
using System;
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Viewports;

/// <summary>
/// A MemberBody container that supports fullscreen mode.
/// </summary>
internal sealed partial class MemberBodyView : UserControl
{
    /// <summary>
    /// The windows during maximization.
    /// </summary>
    private Window? fullscreenWindow;
    /// <summary>
    /// The current view model.
    /// </summary>
    private MemberBodyViewModel? viewModel;
    /// <summary>
    /// The binding-token returned by attach method.
    /// </summary>
    private IDisposable? maximisationBinding;
    /// <summary>
    /// Whether maximisation was requested before the view was shown on screen,
    /// so that it has to be repeated on the next layout update.
    /// </summary>
    private bool isMaximisationPending = false;

    /// <summary>
    /// Initializes a new instance of the <see cref="MemberBodyView" /> class.
    /// </summary>
    public MemberBodyView()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// Toggles whether or not one of the content controls is being maximized.
    /// </summary>
    private void ToggleMaximisation()
    {
        // Before maximisating window, move the content until a window,
        // placed over our view
        if (this.fullscreenWindow == null)
        {
            // Reparenting changes the inherited DataContext, so it is captured here and set again
            // after the move.
            var child = ContentBody.DataContext;
            PresentationSource? source = PresentationSource.FromVisual(this);
            // PointToScreen needs a presentation source, so until the view is on screen the
            // request is retried on the next layout update.
            if (source == null) { this.isMaximisationPending = true; return; }

            // These values can determine the topleft corner of our content element
            Point p1 = this.ContentBody.PointToScreen(new Point(2, 2));

            // Move the content to new window
            this.ContentParent.Content = null;
            // Opening at the content's screen position before maximising keeps the window on the
            // monitor showing the view.
            this.fullscreenWindow = new ViewportGridWindow(true)
            {
                WindowStyle = WindowStyle.None,
                WindowContent = ContentBody,
                Top = p1.Y,
                Left = p1.X
            };
            this.ContentBody.DataContext = child;

            // Maximize the window and subscribe to the changes, in order to handle exiting
            this.fullscreenWindow.Show();
            this.fullscreenWindow.WindowState = System.Windows.WindowState.Maximized;
            // Deactivation of this window or of the whole application leaves fullscreen, and both
            // handlers are removed again on exit.
            this.fullscreenWindow.Deactivated += this.WindowDeactivated;
            Application.Current.Deactivated += this.WindowDeactivated;
        }
        else
        {
            var child = ContentBody.DataContext;
            // The content is detached before closing so it can go back into ContentParent, since
            // an element has only one parent.
            this.fullscreenWindow.Content = null;
            this.fullscreenWindow.Close();
            this.fullscreenWindow.Deactivated -= this.WindowDeactivated;
            Application.Current.Deactivated -= this.WindowDeactivated;
            this.fullscreenWindow = null;

            // Move the content back
            this.ContentParent.Content = ContentBody;
            this.ContentBody.DataContext = child;
        }
    }

    /// <summary>
    /// Called when WPF application is deactivated.
    /// </summary>
    /// <param name="sender">The sender of this call.</param>
    /// <param name="e">The event for this call.</param>
    private void WindowDeactivated(object? sender, EventArgs e)
    {
        // Application deactivation always leaves fullscreen, but a window deactivated while it
        // owns other windows, such as a dialog, stays fullscreen.
        if (!(sender is Window w) || w.OwnedWindows.Count == 0)
            this.viewModel?.LeaveFullscreen.Execute(null);
    }

    /// <summary>
    /// Called when the fullscreen system is changed.
    /// </summary>
    /// <param name="shouldMax">Whether we should maximize or not.</param>
    private void ShouldFullscreenDidChange(bool shouldMax)
    {
        // Toggles only when the state differs, so repeated notifications with the same value do
        // nothing.
        if (this.fullscreenWindow is null && shouldMax)
            this.ToggleMaximisation();
        else if (this.fullscreenWindow is not null && !shouldMax)
            this.ToggleMaximisation();
    }

    /// <summary>
    /// Called to setup ViewModel binding system.
    /// </summary>
    private void ViewModelDidChange()
    {
        if (this.viewModel is null) return;

        // Disposing the previous binding first keeps only one subscription live.
        this.maximisationBinding?.Dispose();
        this.maximisationBinding = this.viewModel.AttachMethodUp(
            () => this.viewModel.ShouldFullscreen,
            this.ShouldFullscreenDidChange
        );
        // Applies the current value now, so the view matches the state at the time of attaching.
        this.ShouldFullscreenDidChange(this.viewModel.ShouldFullscreen);
    }

    /// <summary>
    /// Called when the body is unloaded.
    /// </summary>
    private void CleanupResources()
    {
        this.maximisationBinding?.Dispose();
        this.maximisationBinding = null;
    }

    /// <summary>
    /// Called when the DataContext of the current view changes.
    /// </summary>
    /// <param name="sender">The sender of this call.</param>
    /// <param name="e">The event for this call.</param>
    private void DataContextDidChange(
        object sender, DependencyPropertyChangedEventArgs e
    )
    {
        this.CleanupResources();
        this.viewModel = e.NewValue as MemberBodyViewModel;
        ViewModelDidChange();
    }

    /// <summary>
    /// Called when the view is unloaded.
    /// </summary>
    /// <param name="sender">The sender of this call.</param>
    /// <param name="e">The events that initiated this call.</param>
    private void HandleUnload(object sender, RoutedEventArgs e)
    {
        this.CleanupResources();
        // Unloading always leaves fullscreen so the separate window is not left open without its
        // view.
        this.ShouldFullscreenDidChange(false);
    }

    /// <summary>
    /// Called when the view layout is updated.
    /// </summary>
    /// <param name="sender">The sender of this call.</param>
    /// <param name="e">The events that initiated this call.</param>
    private void HandleLayoutUpdate(object sender, EventArgs e)
    {
        if (this.isMaximisationPending)
        {
            // Cleared before retrying; if the view is still off screen, the toggle sets it again.
            this.isMaximisationPending = false;
            this.ShouldFullscreenDidChange(true);
        }
    }

    /// <summary>
    /// Called when the view is loaded.
    /// </summary>
    /// <param name="sender">The sender of this call.</param>
    /// <param name="e">The events that initiated this call.</param>
    private void HandleLoad(object sender, RoutedEventArgs e)
        => this.ViewModelDidChange();
}
