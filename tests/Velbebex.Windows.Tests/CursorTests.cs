using Velbebex.Windows.Forms.Cursors;
using Xunit;

namespace Velbebex.Windows.Tests;

public class CursorTests
{
    [Fact]
    public void EveryCursorLoadsFromItsEmbeddedResource()
    {
        Cursor[] cursors =
        [
            VelbebexCursors.HandOpen, VelbebexCursors.HandClosed, VelbebexCursors.ZoomIn, VelbebexCursors.ZoomOut,
            VelbebexCursors.ZoomMarquee, VelbebexCursors.ZoomInX, VelbebexCursors.ZoomOutX, VelbebexCursors.ZoomMarqueeX,
            VelbebexCursors.TableHeaderResize
        ];

        // Reading each property loads its resource; one that fails to load shows up as null or as
        // the exception it throws.
        Assert.All(cursors, Assert.NotNull);
    }
}
