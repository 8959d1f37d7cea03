/*
 * Computes a control's client area minus the space its scrollbars take, either for the scrollbars
 * now visible or for the ones the caller names.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Velbebex.Windows.Forms;

public static class ScrollableControlExtensionMethods
{
    public static Size GetClientSizeExcludingVisibleScrollbars(this ScrollableControl control)
    {
        ArgumentNullException.ThrowIfNull(control);

        return control.GetClientSizeExcludingScrollbars(
            control.VerticalScroll.Visible,
            control.HorizontalScroll.Visible
        );
    }

    public static Size GetClientSizeExcludingScrollbars(
        this ScrollableControl control,
        bool excludeVerticalScrollbar,
        bool excludeHorizontalScrollbar
    )
    {
        ArgumentNullException.ThrowIfNull(control);

        var size = control.ClientSize;
        // Uses the system-wide scrollbar sizes, not the control's own. For a 300x200 client area
        // with a bar width of 17, excluding only the vertical bar gives 283x200.
        var width = excludeVerticalScrollbar ? SystemInformation.VerticalScrollBarWidth : 0;
        var height = excludeHorizontalScrollbar ? SystemInformation.HorizontalScrollBarHeight : 0;
        size = new Size(size.Width - width, size.Height - height);

        return size;
    }
}
