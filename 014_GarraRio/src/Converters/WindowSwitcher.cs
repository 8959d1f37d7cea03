using System.Windows;
using System.Windows.Controls;

namespace Converters;

/// <summary>
/// <para>Helper static class that moves the content of a
/// <see cref="Window"/> into a borderless stand-in window laid
/// over it, and back into the original window.</para>
/// </summary>
internal static class WindowSwitcher {
    /// <summary>
    /// A borderless window that temporarily houses the content
    /// of a <see cref="ContentControl"/> taken from another
    /// <see cref="Window"/>.
    /// </summary>
    public static readonly Window OverlayWindow = new Window {
        WindowStyle = WindowStyle.None,
        AllowsTransparency = true,
        Opacity = ValueTable.GetDouble(32)
    };

    /// <summary>
    /// The window whose content is currently housed by
    /// <see cref="OverlayWindow"/>; null when nothing has been moved.
    /// </summary>
    private static Window originalWindow;

    /// <summary>
    /// <para>Moves the content of the given window into
    /// <see cref="OverlayWindow"/>, lays that window over the given
    /// one, shows it and hides the given window.</para>
    /// </summary>
    public static void ShowWindow(Window window) {
        // Only one window is housed at a time, because OverlayWindow is a single shared instance.
        // The content is cleared from the window before it is given to the overlay, since a WPF
        // element can have only one logical parent.
        originalWindow = window;

        // ================ //
        // Get its content //
        // ================ //
        object content = window.Content;

        // Detach the content from its window
        window.Content = null;

        // ========================= //
        // Let the placeholder house //
        // ========================= //
        OverlayWindow.Content = content;

        // Lay the placeholder over its origin window
        AlignWindow(OverlayWindow, originalWindow);

        // Then show the placeholder
        OverlayWindow.Show();

        // Hide its origin window (but do not close it)
        originalWindow.Hide();
    }

    /// <summary>
    /// <para>Returns the content housed by <see cref="OverlayWindow"/>
    /// to the window it was taken from, shows that window again and
    /// hides the placeholder.</para>
    /// </summary>
    public static void RestoreWindow() {
        // Does nothing when no content has been moved. Because originalWindow is cleared at the
        // end, a repeated call is also a no-op. The content is cleared from the overlay before it
        // returns to the original window, for the same single-parent rule.
        if (originalWindow == null) {
            return;
        }

        // Retrieve the content from the placeholder window
        var content = OverlayWindow.Content;

        // Remove the content from the placeholder window
        OverlayWindow.Content = null;

        // Return the content to the original window
        originalWindow.Content = content;

        // Put the original window back into its normal state
        originalWindow.WindowState = WindowState.Normal;

        // Lay the original window over the placeholder
        AlignWindow(originalWindow, OverlayWindow);

        // Show its previous parent
        originalWindow.Show();

        // Align it again once it is shown
        AlignWindow(originalWindow, OverlayWindow);

        // Hide the placeholder window
        OverlayWindow.Hide();

        // Mark the original window as restored
        originalWindow = null;
    }

    /// <summary>
    /// Sizes and positions a window so that it covers the given reference window,
    /// allowing for differences in their window styles.
    /// </summary>
    private static void AlignWindow(Window target, Window reference) {
        // Both offsets are zero when the two styles match. Otherwise, against a
        // SingleBorderWindow, the target shrinks inward by one border on each side. For example,
        // with reference height 600 and width 800 and a caption of 23, the result is height 577 −
        // 2·border, width 800 − 2·border, and Top moved down by 23 + border.
        double border = target.WindowStyle == reference.WindowStyle ? 0.0 : reference.WindowStyle == WindowStyle.SingleBorderWindow ? ValueTable.GetDouble(5) : ValueTable.GetDouble(31);

        // The caption is negative when the reference is not single-bordered, so the target grows
        // upward by the caption height instead.
        double caption = target.WindowStyle == reference.WindowStyle ? 0.0 : reference.WindowStyle == WindowStyle.SingleBorderWindow ? SystemParameters.WindowCaptionHeight : -SystemParameters.WindowCaptionHeight;

        target.Height = reference.Height - caption - 2 * border;
        target.Width = reference.Width - 2 * border;

        target.Top = reference.Top + caption + border;
        target.Left = reference.Left + border;
    }
}
