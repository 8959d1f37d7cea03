using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Viewports;

namespace GarraRio.Wpf.Controls;

/// <summary>
/// Overlay control that provides a dedicated "exit fullscreen" affordance.
/// The control hides after a short delay so that it does not obscure the content.
/// </summary>
internal sealed partial class ExitFullscreenControl : Border
{
    #region Fields

    // Timer tracking the delay before the overlay hides
    private readonly DispatcherTimer _hideTimer;
    // Indicates the overlay is currently active
    private bool _isActive;
    // Indicates the mouse is currently over the hover area near the puck
    private bool _isMouseOverHoverArea;
    // Callback provided by the host to determine whether the control may auto-hide
    private Func<bool>? _autoHideCondition;

    // Delay before the control auto-hides when unused
    private readonly TimeSpan _hideDelay = new(0, 0, 2);

    // Service responsible for toggling full screen mode
    private readonly IFullscreenModeService _fullscreenModeService;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ExitFullscreenControl"/> class.
    /// </summary>
    public ExitFullscreenControl()
    {
        // Resolve services before initializing components so event handlers have dependencies
        _fullscreenModeService = VelbebexIoC.Default.Resolve<IFullscreenModeService>();
        InitializeComponent();

        // DispatcherTimer ticks on the UI thread, so the tick handler can change Visibility
        // directly.
        _hideTimer = new DispatcherTimer
        {
            Interval = _hideDelay
        };
        // The overlay starts hidden until IsActive is set to true.
        Visibility = Visibility.Collapsed;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Callback invoked to determine whether the control is allowed to auto-hide.
    /// </summary>
    public Func<bool>? AutoHideCondition
    {
        get => _autoHideCondition;
        set => _autoHideCondition = value;
    }

    /// <summary>
    /// Activates or deactivates the overlay, showing or hiding it accordingly.
    /// </summary>
    public bool IsActive
    {
        set
        {
            _isActive = value;

            if (_isActive)
            {
                ShowExitFullscreenControl();
            }
            else
            {
                HideExitFullscreenControl();
            }
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Shows the exit fullscreen control and starts the auto-hide timer.
    /// </summary>
    private void ShowExitFullscreenControl()
    {
        Visibility = Visibility.Visible;

        ResetHideTimer();
        // The timer runs on this control's dispatcher, so no tick can run before this handler is
        // attached, even though Start comes first.
        _hideTimer.Tick += OnHideTimerTick;
    }

    /// <summary>
    /// Hides the control immediately and tears down timer subscriptions to avoid leaks.
    /// </summary>
    private void HideExitFullscreenControl()
    {
        // Detaching a handler that is not attached has no effect, so this is fine even if the
        // overlay was never shown.
        _hideTimer.Stop();
        _hideTimer.Tick -= OnHideTimerTick;

        Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Handles the auto-hide timer expiring by removing the overlay and stopping the timer.
    /// </summary>
    private void OnHideTimerTick(object? sender, EventArgs e)
    {
        // Stopping makes each countdown hide the overlay only once; it also clears IsEnabled so
        // that ResetHideTimer can start the timer again later.
        _hideTimer.Stop();
        Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Starts the auto-hide timer if it is not already ticking.
    /// </summary>
    private void ResetHideTimer()
    {
        // If the timer is already running it is not restarted, so the 2-second delay counts from
        // the first start, not from the latest call.
        if (!_hideTimer.IsEnabled)
        {
            _hideTimer.Start();
        }
    }

    /// <summary>
    /// Forces the exit fullscreen overlay to become visible immediately.
    /// </summary>
    public void ShowOverlay()
    {
        // Stopping the timer keeps the overlay shown while the cursor is over the hover area. Tick
        // is not subscribed here; that only happens in ShowExitFullscreenControl.
        _hideTimer.Stop();
        Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Handles the event raised when the cursor enters the hover area around the puck.
    /// Marks the control as hovered and reveals the overlay.
    /// </summary>
    private void OnHoverAreaMouseEnter(object sender, MouseEventArgs e)
    {
        _isMouseOverHoverArea = true;
        ShowOverlay();
    }

    /// <summary>
    /// Handles the event raised when the cursor exits the hover area around the puck.
    /// Clears hover state and allows the overlay to hide when the callback permits it.
    /// </summary>
    private void OnHoverAreaMouseLeave(object sender, MouseEventArgs e)
    {
        // Always clear the large-hover flag first so the timer-tick handler logic is correct.
        _isMouseOverHoverArea = false;
        TryAutoHide();
    }

    /// <summary>
    /// Evaluates whether the overlay may start hiding when the mouse leaves either the
    /// puck or the large hover region.
    /// </summary>
    public void TryAutoHide()
    {
        // The timer never starts while the cursor is over the hover area.
        if (!_isMouseOverHoverArea)
        {
            // A null callback means hiding is always allowed.
            if (_autoHideCondition is not null)
            {
                // A false result leaves the overlay visible with no countdown until TryAutoHide is
                // called again.
                if (!_autoHideCondition())
                {
                    return;
                }
            }

            // Just start the timer rather than hiding immediately.
            ResetHideTimer();
        }
    }

    /// <summary>
    /// Handles the <see cref="FrameworkElement.Unloaded"/> event.
    /// Removes the timer handler and stops it to ensure no pending ticks remain after
    /// the control leaves the visual tree.
    /// </summary>
    private void OnMarkupUserControlUnloaded(object sender, RoutedEventArgs e)
    {
        // Neither _isActive nor Visibility changes here.
        _hideTimer.Tick -= OnHideTimerTick;
        _hideTimer.Stop();
    }

    /// <summary>
    /// Handles clicks on the exit button by delegating to <see cref="IFullscreenModeService.ExitFullscreen"/>.
    /// </summary>
    private void OnCloseButtonClick(object sender, RoutedEventArgs e)
    {
        _fullscreenModeService.ExitFullscreen();
    }

    #endregion
}
