using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows;

namespace Converters;

/// <summary>
/// A lightweight list class for accessing info about the screens available in a multi monitor system
/// </summary>
internal sealed class ScreenInfoCollection : ReadOnlyCollection<ScreenInfo>
{
    /// <summary>
    /// Constructs a new list from a list of ScreenInfo objects
    /// </summary>
    /// <param name="screens">A list of screens</param>
    public ScreenInfoCollection(IList<ScreenInfo> screens) : base(screens)
    {
    }

    /// <summary>
    /// Finds a screen from its bounds
    /// </summary>
    /// <param name="bounds">The bounds to match</param>
    /// <returns>The screen or null if it wasnt found</returns>
    public ScreenInfo? GetScreen(Rectangle bounds)
    {
        var index = GetBestScreenIndex(bounds);

        // -1 means no screen overlaps the bounds at all.
        return index != -1 ? this[index] : null;
    }

    /// <summary>
    /// Finds the index of a screen that contains the specified bounds (based on screen area)
    /// </summary>
    /// <param name="bounds">The bounds to match</param>
    /// <returns>The index of the matched screen in the list</returns>
    public int GetBestScreenIndex(Rectangle bounds)
    {
        // The screen with the largest overlap area wins. Because the test is strictly greater, a
        // tie keeps the earlier screen, and a screen with zero overlap never matches.
        var max = 0;

        var maxIndex = -1;

        Rectangle intersection;

        long maxI;

        for (var i = 0; i < Count; i++)
        {
            var screen = this[i];

            // Rectangle.Intersect returns an empty rectangle when there is no overlap, giving an
            // area of 0. For example, a 100x100 rectangle that overlaps screen 0 by 30x100 (3000)
            // and screen 1 by 70x100 (7000) picks index 1.
            intersection = Rectangle.Intersect(bounds, screen.ScreenBounds);

            maxI = intersection.Width * intersection.Height;

            if (maxI > max)
            {
                max = (int)maxI;

                maxIndex = i;
            }
        }

        return maxIndex;
    }

    /// <summary>
    /// Finds the index of the screen that shows most of a visible element
    /// </summary>
    /// <param name="element">The element to locate</param>
    /// <returns>The index of the matched screen in the list, or -1</returns>
    public int GetScreenIndex(FrameworkElement element)
    {
        var index = -1;

        // A null or hidden element gets -1 without computing its bounds, because a hidden element
        // has no screen position to measure.
        if (element is not null && element.IsVisible)
        {
            var bounds = ElementScreenBounds.GetElementScreenRect(element);

            index = GetBestScreenIndex(bounds);
        }

        return index;
    }

    /// <summary>
    /// Finds the screen that shows most of a visible element
    /// </summary>
    /// <param name="element">The element to locate</param>
    /// <returns>The screen or null if it wasnt found</returns>
    public ScreenInfo? GetScreenForElement(FrameworkElement element)
    {
        var index = GetScreenIndex(element);

        return index >= 0 ? this[index] : null;
    }
}
