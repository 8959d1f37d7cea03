/*
 * Prints the vibration report over one or two pages. Each page call draws a heading, works out a
 * height and a target page for every added printable, then prints only the items meant for the
 * current page, stacked below the heading. _pageNumber is reset when a print job starts and ties
 * the page calls together. The layout pass has to run before printing because it sets each item's
 * PrintHeight and Page.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using MelnoZa.Common;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls;
using SimpleControls;
using BrivaVik;

internal sealed class VibrationPrintDocument : HellCatPrintDocument
{
    /// <summary>
    /// Printables in stacking order; the order matters because the layout pass assigns pages from
    /// running totals.
    /// </summary>
    private readonly List<IPrintable> _mParts = new();

    /// <summary>
    /// Bounds of the last printed item. Its height is added to the next item's offset, and an item
    /// skipped for another page adds zero.
    /// </summary>
    private Rectangle _rectanglePreviosPage;
    private int _pageNumber;

    internal VibrationPrintDocument()
    {
        DefaultPageSettings.PrinterResolution.Kind = PrinterResolutionKind.High;
        _rectanglePreviosPage = new Rectangle(new Point(0, 0), new Size(0, 0));
    }

    public void AddPrintable (IPrintable printable)
    {
        _mParts.Add(printable);
    }

    protected override void OnBeginPrint (PrintEventArgs e)
    {
        base.OnBeginPrint(e);   
        // Starting again at zero lets each new job or preview print page 1 before page 2.
        _pageNumber = 0;
    }

    protected override Rectangle OnPrintPageContent (PrintPageContentEventArgs e, out bool more)
    {
        Graphics graphics = e.Graphics;
        // Cleared on every page so the first item sits directly under the heading.
        _rectanglePreviosPage = new Rectangle(new Point(0, 0), new Size(0, 0));
        SimpleLabel heading = new(NoiseVibrationHarshness.Properties.Resources.VibrationHeaderWhenPrinting, HeadingFont);
        RootControl root = new(graphics, e.ContentBounds);
        DividingLayout layout;
        int availableHeight = 0;
        bool skipOffset = false;
        bool needsSecondPage = false;

        layout = new DividingLayout(root, System.Windows.Forms.Orientation.Vertical, "Vibration", heading, null)
        {
            AutoSizeHeight = true,
            Size = new Size(root.Size.Width, root.PreferredHeight),
        };

        root.Paint();

        // Space below the heading, which the layout pass compares against its running total.
        availableHeight = root.Size.Height - heading.Size.Height;

        needsSecondPage = CalculateSubHeadingOffset(_mParts, availableHeight);
        if (needsSecondPage == true)
        {
            skipOffset = true;
        }

        _pageNumber++;
        int offset = 0;
        foreach (IPrintable printable in _mParts)
        {
            if (skipOffset == true)
            {
                skipOffset = false;
            }
            else
            {
                offset += _rectanglePreviosPage.Height;
            }
            _rectanglePreviosPage = PrintWidget(e, root, heading, printable, _pageNumber, offset);
        }

        if (needsSecondPage == true)
        {
            // Asks for exactly one more page: true after page 1, false after page 2.
            more = _pageNumber == 1;
        }
        else
        {
            more = false;
        }

        return new Rectangle(root.Location, layout.Size);

    }

    /// <summary>
    /// Lays items out top-down, starting each at 169 px on page 1, then adjusting height and page
    /// by type while usedHeight (starting at 169) keeps the total. Returns true when an item is
    /// pushed, or predicted to spill, onto a second page.
    /// </summary>
    private static bool CalculateSubHeadingOffset (IEnumerable<IPrintable> printableItems, int availableHeight)
    {
        bool needsSecondPage = false;
        int channelCount = 0;
        int usedHeight = 169;
        foreach (IPrintable printable in printableItems)
        {
            printable.PrintHeight = 169;
            printable.Page = 1;

            VibrationReportPanel reportPanel = printable as VibrationReportPanel;
            if (reportPanel != null && reportPanel.IsMicrophoneEnabled())
            {
                usedHeight += 169;
                // A panel with the microphone enabled doubles to 338 px.
                printable.PrintHeight += 169;
                needsSecondPage = true;
            }

            if (printable is TimeDomainGraph graph)
            {
                printable.PrintHeight = 400;
                channelCount = graph.GetGraphCount();
                usedHeight += 400;
                // With more than two graphs the height doubles to 800 px, but only 447 px goes
                // into usedHeight.
                if (graph.GetGraphCount() > 2)
                {
                    usedHeight += 47;
                    needsSecondPage = true;
                    printable.PrintHeight += 400;
                }
            }

            if (printable is ChannelInfoForm channelInfo)
            {
                channelCount = channelInfo.NvhBoxConfigurationCount;
                printable.PrintHeight = channelCount > 2 ? 169 : 236;
                // The item goes to page 2 when it would not fit. For example, availableHeight 700
                // with usedHeight 569 and height 236 gives 805, which is more than 700, so it
                // lands on page 2.
                printable.Page = availableHeight > usedHeight + printable.PrintHeight ? 1 : 2;
                usedHeight += printable.PrintHeight;
            }

            if (printable is VibrationSignalPanel)
            {
                if (availableHeight < usedHeight + 186)
                {
                    needsSecondPage = true;
                }
                printable.PrintHeight = 186;
                // Once anything has forced a second page, the signal panel moves to page 2.
                printable.Page = needsSecondPage ? 2 : 1;
                usedHeight += printable.PrintHeight;
            }
        }

        // Checks the minimum stack of 169 plus the info block plus the signal panel. With at most
        // two channels that is 169+236+186=591, so less than 591 px needs a second page.
        // channelCount comes from the last graph or info form seen.
        if (availableHeight < 169 + (channelCount < 3 ? 236 : 169) + 186)
        {
            needsSecondPage = true;
        }

        return needsSecondPage;
    }


    private static Rectangle PrintWidget (
        PrintPageContentEventArgs e,
        RootControl root,
        SimpleLabel heading,
        IPrintable widget,
        int pageNumber,
        int offset)
    {
        Point location = root.Location;
        Size headingSize = heading.Size;
        int top = location.Y + headingSize.Height + offset;
        Size rootSize = root.Size;
        int height = widget.PrintHeight;
        Rectangle shape = new(location.X, top, rootSize.Width, height);
        Rectangle someMysteriousRectangle = new Rectangle(0, 0, 0, 0);

        // An item for another page is skipped and returns an empty rectangle, so it adds nothing
        // to the next offset.
        if (pageNumber != widget.Page)
        {
            return someMysteriousRectangle;
        }

        widget.Print(e.Graphics, shape);

        someMysteriousRectangle = shape;
        if (widget is TimeDomainGraph)
        {
            // Adds 27 px below a time-domain graph so the next item's offset leaves a gap.
            someMysteriousRectangle = new Rectangle(someMysteriousRectangle.X, someMysteriousRectangle.Y, someMysteriousRectangle.Width, someMysteriousRectangle.Height + 27);
        }

        return someMysteriousRectangle;
    }



}
