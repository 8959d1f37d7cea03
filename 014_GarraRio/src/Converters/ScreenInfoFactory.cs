using System.Windows;
using System.Windows.Forms;

namespace Converters;

/// <summary>
/// A utility class for finding info about screens in the current system configuration
/// </summary>
internal static class ScreenInfoFactory
{
    /// <summary>
    /// Returns information about the currently connected screens
    /// </summary>
    /// <returns>A list of ScreenInfo</returns>
    public static ScreenInfoCollection GetAllScreens()
    {
        // The array keeps the order of Screen.AllScreens, so an index in the collection matches
        // the same index here. The list is captured once, so it must be fetched again after
        // monitors change.
        var screens = Screen.AllScreens;

        var screenInfo = new ScreenInfo[screens.Length];

        for (var i = 0; i < screens.Length; i++)
        {
            var screen = screens[i];

            screenInfo[i] = new ScreenInfo(screen.Bounds, screen.WorkingArea);
        }

        return new ScreenInfoCollection(screenInfo);
    }
}
