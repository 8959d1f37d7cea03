using System.Drawing;
using System.Windows;

namespace Converters;

/// <summary>
/// A helper class for dealing with visuals
/// </summary>
internal static class ElementScreenBounds
{
    /// <summary>
    /// Gets the bounding rectangle of the Visual taking into account DPI
    /// </summary>
    public static Rectangle GetElementScreenRect(FrameworkElement visual)
    {
        // PointToScreen throws if the element is not connected to a presentation source, so
        // callers pass only visible elements.
        var topLeft = visual.PointToScreen(new System.Windows.Point());

        WindowGeometry.WithCoordSpaceScope
        (
            visual,
            visual.ActualWidth,
            visual.ActualHeight,
            out int width, 
            out int height
        );

        // The int casts truncate the position toward zero, so an X of 100.7 becomes 100.
        var result = new Rectangle
        (
            x: (int)topLeft.X,
            y: (int)topLeft.Y,
            width: width,
            height: height
        );

        return result;
    }
}
