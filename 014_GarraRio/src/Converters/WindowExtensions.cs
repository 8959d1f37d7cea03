using System;
using System.Windows;
using System.Windows.Interop;

using HandleRef = System.Runtime.InteropServices.HandleRef;

namespace Converters;

/// <summary>
/// The WindowExtensions static class provides functionalities to a <see cref="Window"/>.
/// </summary>
internal static class WindowExtensions
{
    /// <summary>
    /// Sets the native style of the window.
    /// </summary>
    /// <param name="window">The window whose style is set.</param>
    /// <param name="value">The style to set.</param>
    internal static void SetWindowStyle(this Window window, WindowFlags value)
    {
        // The previous style returned by the setter is discarded. A failed set throws instead.
        _ = WindowNative.SetWindowLongSafe(WindowZOrderExtensions.GetWindowHandle(window), ValueTable.GetInt(43), (int)value);
    }

    /// <summary>
    /// Gets the native style of the window.
    /// </summary>
    /// <returns> The native style of the window. </returns>
    internal static WindowFlags GetWindowStyle(this Window window)
    {
        return (WindowFlags)(int)WindowNative.GetWindowLong(WindowZOrderExtensions.GetWindowHandle(window), ValueTable.GetInt(43));
    }

    /// <summary>
    /// Gets the show state of the window from its native placement.
    /// </summary>
    /// <returns> The show state of the window. </returns>
    internal static WindowShowState GetShowState(this Window window)
    {
        // The placement is filled by the native call, so every read starts from a zeroed struct.
        LayoutMetrics info = default;
        IntPtr hWnd = WindowZOrderExtensions.GetWindowHandle(window);

        info = default;

        WindowNative.GetWindowPlacementChecked(new System.Runtime.InteropServices.HandleRef(window, hWnd), ref info);

        return (WindowShowState)info.MinWidth;
    }

    /// <summary>
    /// Shows the window with the given native show command.
    /// </summary>
    /// <returns> Whether the window was visible before. </returns>
    internal static VisibilityState ShowWindow(this Window window, int value)
    {
        IntPtr hWnd = WindowZOrderExtensions.GetWindowHandle(window);

        // The native result tells whether the window was visible before the call, not whether it
        // is visible now.
        return WindowNative.ShowWindow(new HandleRef(window, hWnd), value) 
            ? VisibilityState.Show 
            : VisibilityState.Hide; 
    }

    /// <summary>
    /// Shows the window with the given show state.
    /// </summary>
    /// <returns> Whether the window was visible before. </returns>
    internal static VisibilityState ShowWindow(this Window window, WindowShowState value)
    {
        return window.ShowWindow((int)value);
    }

    /// <summary>
    /// Gets the top left position of the window, taking the monitor work area when it is maximized.
    /// </summary>
    /// <returns> The position of the window. </returns>
    public static Point GetWindowPosition(this Window window)
    {
        Int32Rect result = new();

        // Only a maximized window takes its position from a work area. Other states return Left
        // and Top unchanged.
        if (window.WindowState == WindowState.Maximized)
        {
            // When the metric is nonzero, the work area comes from the monitor holding the window.
            // Otherwise it comes from a system-wide query.
            if (NativeMethods.GetSystemMetrics(ValueTable.GetInt(44)) != 0)
            {
                // EnsureHandle creates the native window if needed, so this also works before the
                // window is shown.
                IntPtr hWnd = new WindowInteropHelper(window).EnsureHandle();

                IntPtr MonitorHandle = NativeMethods.MonitorFromWindow(
                    new HandleRef(null, hWnd),
                    2
                    );

                NativeMethods.MonitorInfo monitorInfo = new();

                NativeMethods.GetMonitorInfo(new HandleRef(null, MonitorHandle), monitorInfo);

                result = new(monitorInfo.WorkRect.left, monitorInfo.WorkRect.top, monitorInfo.WorkRect.Width, monitorInfo.WorkRect.Height);
            }
            else
            {
                NativeMethods.NativeRect workingArea = new();

                NativeMethods.SystemParametersInfo(ValueTable.GetInt(45), 0, ref workingArea, 0);

                result = new
                (
                    workingArea.left,
                    workingArea.top,
                    workingArea.Width,
                    workingArea.Height
                );
            }
        }
        else
        {
            return new Point(window.Left, window.Top);
        }

        // The table offset applies only to the maximized result, because the normal branch has
        // already returned.
        return new Point(result.X - ValueTable.GetInt(6), result.Y - ValueTable.GetInt(6));
    }
}
