namespace MelnoZa.Common.Controls;

using System.Windows.Forms;
using Velbebex.Common.Controls;

/// <summary>
/// A SplitContainer with double buffering and resizing optimizations.
/// May be used as a drop in replacement for Windows.Forms.SplitContainer.
/// </summary>
public class SplitControlDB : System.Windows.Forms.SplitContainer
{

  public SplitControlDB()
    : base()
  {
    // UserPaint with AllPaintingInWmPaint keeps background erase inside the paint pass, and
    // ResizeRedraw repaints the whole control on every size change.
    SetStyle(ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer
        | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint
        | ControlStyles.UserPaint, true);
  }
}
