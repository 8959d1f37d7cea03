using System.Windows.Forms;

namespace BrivaVik.Controls;

/// <summary>
/// Basic horizontal and vertical scrolling functionality.
/// </summary>
public interface IScrollable
{
    /// <summary>
    /// Controls which cursor should be used when hovering over a scrollable object&#39;s area.
    /// </summary>
    Cursor Cursor { get; }
}
