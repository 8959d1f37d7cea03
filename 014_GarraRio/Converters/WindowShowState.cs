namespace Converters
{
    /// <summary>The show state of a native window (the SW_ values of ShowWindow and WINDOWPLACEMENT.showCmd).</summary>
    internal enum WindowShowState
    {
        Hide = 0,
        ShowNormal = 1,
        ShowMinimized = 2,
        ShowMaximized = 3,
        ShowNoActivate = 4,
        Show = 5,
        Minimize = 6,
        ShowMinNoActive = 7,
        ShowNA = 8,
        Restore = 9
    }

    /// <summary>Whether a window was visible before a ShowWindow call.</summary>
    internal enum VisibilityState
    {
        Hide,
        Show
    }
}
