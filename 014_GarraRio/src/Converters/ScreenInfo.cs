using System.Drawing;

namespace Converters;

/// <summary>
/// A class for accessing info about a single screen
/// </summary>
internal sealed class ScreenInfo
{
    /// <summary>
    /// Both rectangles are copied when the object is built and never change afterwards. A change in
    /// display layout needs a fresh ScreenInfo.
    /// </summary>
    private readonly Rectangle bounds;
    private readonly Rectangle workingArea;

    /// <summary>
    /// The rectangle of the screen, including areas occupied by the taskbar etc.
    /// </summary>
    public Rectangle ScreenBounds => this.bounds;

    /// <summary>
    /// The rectangle of the usable part of the screen i.e. excluding taskbar etc.
    /// </summary>
    public Rectangle WorkingArea => this.workingArea;

    /// <summary>
    /// Initializes the class
    /// </summary>
    /// <param name="bounds">The bounds of this screen</param>
    /// <param name="workingArea">The working area of this screen</param>
    internal ScreenInfo
    (
        Rectangle bounds,
        Rectangle workingArea
    )
    {
        this.bounds = bounds;
        this.workingArea = workingArea;
    }
}
