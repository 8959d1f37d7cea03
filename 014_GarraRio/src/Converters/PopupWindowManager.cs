/*
 * Adapts the popup base manager to WPF windows and keeps two buttons in step with the popup state.
 * One is the pop-out button on the main toolbar, the other the pop-in button on the popup's
 * parent. Both are fetched through getters on each use rather than stored. Each public click
 * method, except CloseClick, forwards to the base handler first and then updates visibility, so
 * the toggle reads the State the handler left. Window deactivation or closing is routed back into
 * the base dismiss or close logic.
 */
using System.Windows;
using System.Windows.Controls;
using Velbebex.Services.PopupService;
using GarraRio.Wpf.Helpers.PopupService;

namespace Converters;

internal sealed class PopupWindowManager : PopupWindowManagerBase
{
    private readonly Func<object?> swappablePopInButtonGetter;

    private readonly Func<object?> mainToolbarPopUpButtonGetter;

    public PopupWindowManager
    (
        PopupPropertySettings settings,
        Func<object?> swappablePopOutButtonGetter,
        Func<object?> swappablePopInButtonGetter,
        Func<object?> mainToolbarPopUpButtonGetter
    ) : base(settings, swappablePopOutButtonGetter)
    {
        // The getters may return null or a non-Button object; TogglePopOutVisibility then does
        // nothing.
        this.swappablePopInButtonGetter = swappablePopInButtonGetter;
        this.mainToolbarPopUpButtonGetter = mainToolbarPopUpButtonGetter;
    }

    /// <summary>
    /// The scopeToApp flag picks the event: Deactivated when scoped to the app, Closed otherwise.
    /// DisposeEvents must receive the same flag to remove the same handler.
    /// </summary>
    protected override void HookUpEvents(IPopupWindow win, bool scopeToApp)
    {
        // Only PopupWindow instances are accepted, because the handlers depend on WPF window
        // events.
        if (win is not PopupWindow window)
        {
            throw new ArgumentException("win must be of type PopupWindow");
        }

        if (scopeToApp)
        {
            window.Deactivated += HandleWinDeactivated;
        }
        else
        {
            window.Closed += HandleWinClosed;
        }
    }

    protected override void DisposeEvents(IPopupWindow win, bool scopeToApp)
    {
        if (win is not PopupWindow window)
        {
            throw new ArgumentException("win must be of type PopupWindow");
        }

        if (scopeToApp)
        {
            window.Deactivated -= HandleWinDeactivated;
        }
        else
        {
            window.Closed -= HandleWinClosed;
        }
    }

    protected override object? PopInButtonFactory() => this.swappablePopInButtonGetter();

    /// <summary>
    /// Swaps the visibility of the pop out button on the main toolbar with the pop in button on the parent of the popup
    /// </summary>
    private void TogglePopOutVisibility()
    {
        // Both buttons are fetched again on each call, so a button replaced in the visual tree is
        // still the one updated.
        var mainToolbarPopOutButton = this.mainToolbarPopUpButtonGetter() as Button;

        if (mainToolbarPopOutButton is null)
        {
            return;
        }

        var popInButton = this.swappablePopInButtonGetter() as Button;

        if (popInButton is null)
        {
            return;
        }

        // Normal hides both buttons. In shows only the toolbar button. Out and Closed show only
        // the pop-in button. Any other state leaves both buttons as they are.
        if (this.State == PopupState.Normal)
        {
            mainToolbarPopOutButton.Visibility = popInButton.Visibility = Visibility.Collapsed;
        }
        else if (this.State == PopupState.In)
        {
            mainToolbarPopOutButton.Visibility = Visibility.Visible;

            popInButton.Visibility = Visibility.Collapsed;
        }
        else if (this.State == PopupState.Out || this.State == PopupState.Closed)
        {
            mainToolbarPopOutButton.Visibility = Visibility.Collapsed;

            popInButton.Visibility = Visibility.Visible;
        }
    }

    public void UpdatePosition(List<IPopupPosition> popupPositions)
    {
        this.HandleUpdatePosition(popupPositions);
    }

    public void ParentClick()
    {
        this.HandleParentClick();
        this.TogglePopOutVisibility();
    }

    public void PopOutClick()
    {
        this.HandlePopOutClick();
        this.TogglePopOutVisibility();
    }

    public void PopInClick()
    {
        this.HandlePopInClick();
        this.TogglePopOutVisibility();
    }

    /// <summary>
    /// Unlike the other clicks, this one leaves the button visibility unchanged.
    /// </summary>
    public void CloseClick()
    {
        this.HandleCloseClick();
    }

    private void HandleWinDeactivated(object? o, EventArgs e)
    {
        // While docked in or in normal mode, a popup that owns other windows, such as a dialog
        // opened from it, stays open when focus moves to that owned window.
        if (this.State == PopupState.In || this.State == PopupState.Normal)
        {
            var popupWindow = Window as PopupWindow;

            if
            (
                popupWindow is not null 
                && 
                popupWindow.OwnedWindows.Count
                >
                0
            )
            {
                return;
            }
        }

        // Every other case, including the Out and Closed states, dismisses the popup on
        // deactivation.
        this.HandleDismissClick();
    }

    /// <summary>
    /// Handles the Closed subscription made when the popup is not scoped to the app, reusing the
    /// close-click path.
    /// </summary>
    private void HandleWinClosed()
    {
        this.HandleCloseClick();
    }
}
