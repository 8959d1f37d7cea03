using System;
using System.Windows;
using System.Windows.Media;

using PresentationSource = System.Windows.PresentationSource;

namespace Converters;

/// <summary>
/// Extension points adding functionalities to a <see cref="Visual"/>.
/// </summary>
internal static class DpiExtensions
{
    /// <summary>
    /// Converts a point to screen coordinates and divides by the device scale of the visual's
    /// presentation source. At 150% scaling M11 is 1.5, so a device X of 300 becomes 200. Without a
    /// source the scale falls back to 1.
    /// </summary>
    public static Point PointToScreenDevice(
        this Visual visual,
        Point point)
    {
        // Get the point in screen coordinates.
        Point result = visual.PointToScreen(point);

        // Get the presentation source from the visual.
        var source = PresentationSource.FromVisual(visual);

        // Calculate the DPI scale used by the WPF.
        double dpiX = source?.CompositionTarget?.TransformToDevice.M11 ?? 1;
        double dpiY = source?.CompositionTarget?.TransformToDevice.M22 ?? 1;

        // Divide the screen point by the DPI scale.
        return new Point(result.X / dpiX, result.Y / dpiY);
    }

    public static bool TryScreenToVisual(
        this Visual visual,
        Point point,
        out Point screenPoint)
    {
        // The out value has to be set before the early return. NaN marks it as unusable when false
        // is returned.
        screenPoint = new(Double.NaN, Double.NaN);

        // Get the presentation source from the visual.
        PresentationSource? source = PresentationSource.FromVisual(visual);
        // The source is checked first, so PointToScreen is only reached for a visual with a
        // presentation source.
        if (source == null)
        {
            return false;
        }

        Point result = visual.PointToScreen(point);

        // Calculate the DPI scale used by the WPF.
        double dpiX = source?.CompositionTarget?.TransformToDevice.M11 ?? 1;
        double dpiY = source?.CompositionTarget?.TransformToDevice.M22 ?? 1;

        // Divide the screen point by the DPI scale.
        screenPoint = new Point(result.X / dpiX, result.Y / dpiY);

        return true;
    }
}
