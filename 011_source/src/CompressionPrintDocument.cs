/*
 * Prints one page of a cylinder compression test result. It lays out a heading and a pass/fail
 * line at the top of the content area and paints them, then clips the graphics to the space below
 * the result line. The bar graph is printed inside that space, inset by margins.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using MelnoZa.Common;
using SimpleControls;
using System.Drawing.Drawing2D;
using MelnoZa.Common.Controls;
using System.Windows.Forms;

sealed class CompressionPrintDocument : HellCatPrintDocument
{
    readonly BarGraphView barGraph;
    readonly CylinderCompression.Analyser.CompressionTestResult results;

    public CompressionPrintDocument(CylinderCompression.Analyser.CompressionTestResult results, BarGraphView barGraph)
    {
        this.results = results;
        this.barGraph = barGraph;

        // Set resolution to high in order to support print of the bar graph
        DefaultPageSettings.PrinterResolution.Kind = PrinterResolutionKind.High;
    }

    protected override Rectangle OnPrintPageContent(MelnoZa.Common.PrintPageContentEventArgs e, out bool more)
    {
        // The whole report fits on one page, so no further pages are requested.
        more = false;

        Graphics g = e.Graphics;

        SimpleLabel heading = new SimpleLabel(CylinderCompression.Properties.Resources.GetResourceText98(), HeadingFont);
        SimpleLabel result = new SimpleLabel(string.Format(CylinderCompression.Properties.Resources.GetResourceText21(), (results.Passed) ? CylinderCompression.Properties.Resources.GetResourceText70() : CylinderCompression.Properties.Resources.GetResourceText67()), HeadingFont);
        SimpleControls.RootControl main = new RootControl(g, e.ContentBounds);

        DividingLayout layout;

        Rectangle rect;

        // Create main heading
        layout = new DividingLayout(main, Orientation.Horizontal, "Main", new SimpleControl[] { heading, result });
        layout.Size = main.Size;
        layout.AutoSizeHeight = true;

        // With AutoSizeHeight on, the layout keeps the full width and shrinks its height to what
        // the two labels need.
        layout.Size = new Size(layout.Size.Width, layout.PreferredHeight);

        main.Paint();

        // This is the bottom edge of the result label in root coordinates, so the graph area
        // starts right below the text. For example, with content height 1000 and pt.Y 120, the
        // graph gets a height of 880.
        Point pt = result.PointToRoot(new Point(0, result.Size.Height));
        rect = new Rectangle(main.Location.X, main.Location.Y + pt.Y, main.Size.Width, main.Size.Height - pt.Y);

        // Anything the graph draws outside the area below the headings is cut off.
        e.Graphics.Clip = new Region(rect);

        // bar graf
        PrintGraph(new MelnoZa.Common.PrintPageContentEventArgs(e, rect));

        // Only the heading area is reported back, not the graph area.
        return new Rectangle(main.Location, layout.Size);
    }

    protected void PrintGraph(MelnoZa.Common.PrintPageContentEventArgs e)
    {
        // Without a graph only the headings are printed.
        if (barGraph is null)
        {
            return;
        }
        Rectangle rect = e.ContentBounds;

        rect = e.ContentBounds;

        // For example, a width of 900 gives a margin of 30 on every side, leaving a width of 840.
        int margin = rect.Width / 30;

        rect.Inflate(-margin, -margin);

        Padding m = barGraph.Margin;
        // Horizontal and Vertical are sums of two sides, so each edge moves in by the full sum. A
        // margin of 5 all round narrows the width by 20.
        rect.Inflate(-m.Horizontal, -m.Vertical);

        barGraph.Print(e.Graphics, rect);
    }
}
