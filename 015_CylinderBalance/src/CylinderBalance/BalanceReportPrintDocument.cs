/*
 * Prints the cylinder-balance report page: a heading and subtitle above the bar-graph chart.
 * OnPrintPageContent lays out and paints the header first. It then measures where the subtitle
 * ends to find the free area below it, clips drawing to that area and passes it to
 * PrintChartContents. PrintChartContents insets the area and prints the graph into it. The
 * subtitle text depends on whether the tracker reports noise.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using MelnoZa.Common;
using SimpleControls;
using Velbebex.Devices;
using TSWizards;
using Velbebex.Automotive;
using Velbebex.Common;
using CylinderBalance.Properties;

sealed class BalanceReportPrintDocument : HellCatPrintDocument
{
    private readonly BarGraphView m_contents;
    private readonly CylinderBalanceTracker m_tracker;

    public BalanceReportPrintDocument(CylinderBalanceTracker tracker, BarGraphView contents)
    {
        // Set in the constructor so the high-resolution request is already in the default page
        // settings before any page is printed.
        DefaultPageSettings.PrinterResolution.Kind = PrinterResolutionKind.High;
        m_tracker = tracker;
        m_contents = contents;
    }

    protected override Rectangle OnPrintPageContent(PrintPageContentEventArgs e, out bool stopPrinting)
    {
        Rectangle chartRect = Rectangle.Empty;
        stopPrinting = false;
        Graphics g = e.Graphics;

        // header
        SimpleLabel title = new SimpleLabel(Resources.ResourceText120(), base.HeadingFont);
        // A null tracker is treated the same as no detected noise, so the subtitle is still
        // formatted with the first resource string.
        SimpleLabel subTitle = new SimpleLabel(string.Format(Resources.ResourceText26(), m_tracker == null || !m_tracker.IsNoiseDetected() ? Resources.ResourceText80() : Resources.ResourceText85()), base.HeadingFont);

        // root control
        RootControl rootControl = new RootControl(g, e.ContentBounds);

        // header rect
        DividingLayout header = new DividingLayout(rootControl, Orientation.Vertical, "header", title, subTitle);
        header.Size = rootControl.Size;
        header.AutoSizeHeight = true;

        // print out this header
        rootControl.Paint();

        // header rect, get bounding rect of header box, so we can calculate the boundingrect for the scope
        // print screen image.
        Point pt = rootControl.Location;
        int x = pt.X;
        pt = rootControl.Location;
        int rootTop = pt.Y;
        // The subtitle's bottom-left corner in root coordinates gives the header's height. For
        // example, root top 100 and subtitle bottom 60 put the chart area at y 160, with the root
        // height minus 60.
        pt = subTitle.PointToRoot(new Point(0, subTitle.Size.Height));
        int y = rootTop + pt.Y;
        Rectangle boundingRect = new Rectangle(x, y, rootControl.Size.Width, rootControl.Size.Height - pt.Y);

        // contents
        e.Graphics.Clip = new Region(boundingRect);
        // The clip is set first, so chart drawing cannot reach into the header above it.
        PrintChartContents(new PrintPageContentEventArgs(e, boundingRect));
        // The header is shrunk to its preferred height after the chart is printed, so the returned
        // rectangle covers the header only.
        header.Size = new Size(header.Size.Width, header.PreferredHeight);
        chartRect = new Rectangle(header.Location, header.Size);

        return chartRect;
    }

    private void PrintChartContents(PrintPageContentEventArgs e)
    {
        // With no graph, only the header is printed.
        if (m_contents != null)
        {
            Rectangle bounds = e.ContentBounds;
            Rectangle contentBounds = e.ContentBounds;
            // The horizontal inset is a fraction of the width set by a table value, and the
            // vertical inset is a further fraction of it. The graph's own margins are then removed
            // as well.
            int inset = contentBounds.Width / ConstantTables.GetInt(43);
            bounds.Inflate(-inset, -inset / ConstantTables.GetInt(3));
            bounds.Inflate(-m_contents.Margin.Horizontal, -m_contents.Margin.Vertical);
            m_contents.Print(e.Graphics, bounds);
        }
    }
}
