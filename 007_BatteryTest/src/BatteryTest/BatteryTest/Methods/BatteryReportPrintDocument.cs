/*
 * Builds a printed battery test report page from a list of processing steps and, for discharge
 * reports, a snapshot of a measurement chart. The constructor groups the steps by result section
 * once, and the panel builders later read that map to turn each section into aligned description
 * and value columns. OnPrintPageContent stacks those panels under their headings in one vertical
 * layout, paints it, and for discharge reports then draws the chart over the page below the last
 * heading. The chart is cloned into a temporary SignalView, rendered to a bitmap and scaled onto
 * the printer graphics.
 */
using BatteryTest;
using BatteryTest.Interfaces;
using BatteryTest.Properties;
using MelnoZa.Common;
using SimpleControls;
using BrivaVik.Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using static SimpleControls.DividingLayout;

internal sealed class BatteryReportPrintDocument : HellCatPrintDocument
{
    /// <summary>
    /// Source chart whose channels and Y axes are copied for printing; when null, no graph is
    /// drawn.
    /// </summary>
    private readonly SignalView _chartMeasurements;

    /// <summary>
    /// Chooses the report variant: true prints the user test parameters panel, false prints an
    /// empty spacer panel and the chart.
    /// </summary>
    private readonly bool _isCharge;

    /// <summary>
    /// Steps grouped by section in input order; filled only by the constructor and read by the
    /// panel builders.
    /// </summary>
    private readonly Dictionary<ResultSection, List<IProcessingStep>> _sectionsMap
        = new Dictionary<ResultSection, List<IProcessingStep>>();

    public BatteryReportPrintDocument(
        IEnumerable<IProcessingStep> allResults,
        bool isCharge, SignalView chartMeasurements)
    {
        // Requests high printer resolution before any page is printed.
        DefaultPageSettings.PrinterResolution.Kind = PrinterResolutionKind.High;
        _chartMeasurements = chartMeasurements;
        _isCharge = isCharge;

        // Only items that are IStepDetails are kept, because the section comes from that
        // interface; any other item is dropped from the report.
        foreach (var stepOrIndicator in allResults)
        {
            if (stepOrIndicator is IStepDetails step)
            {
                // The first step of a section creates its list, so a section key exists only if at
                // least one step belongs to it.
                if (!_sectionsMap.TryGetValue(step.Section, out var stepsOfSection))
                {
                    stepsOfSection = new List<IProcessingStep>();
                    _sectionsMap[step.Section] = stepsOfSection;
                }

                stepsOfSection.Add(stepOrIndicator);
            }
        }
    }

    /// <summary>
    /// Lays out and paints one page inside e.ContentBounds and returns the area the text layout
    /// used, starting at the root control's location.
    /// </summary>
    protected override System.Drawing.Rectangle OnPrintPageContent(PrintPageContentEventArgs e, out bool graphicsDeviceReset)
    {
        graphicsDeviceReset = false;

        // Get graphics object- this is the thing you'll use to draw with
        var g = e.Graphics;

        #region Kopf

        SimpleLabel heading;
        SimpleControl infoTable;

        // Both branches set the same body font; it must be assigned before the Build methods run,
        // because they read BodyFont when creating their labels.
        if (_isCharge)
        {
            // Charge case
            BodyFont = new System.Drawing.Font("Tahoma", 9);
            heading = new SimpleLabel(Resources.ResourceText041(), HeadingFont);
            infoTable = BuildDetailsPanel();
        }
        else
        {
            // Discharge case
            BodyFont = new System.Drawing.Font("Tahoma", 9);
            heading = new SimpleLabel("Samples for discharge (1s max)", HeadingFont);
            infoTable = BuildEmptyResultPanel();
        }

        var stepsHeading = new SimpleLabel(Resources.ResourceText022(), HeadingFont);
        var resultsHeading = new SimpleLabel(Resources.ResourceText054(), HeadingFont);
        var notesHeading = new SimpleLabel(Resources.ResourceText035(), HeadingFont);
        var stepsPanel = BuildStepsPanel();
        var resultsPanel = BuildResultsPanel();
        var notesPanel = BuildNotesPanel();

        // Order in the array is the top-to-bottom print order, so the variant heading and its
        // panel come last, below the notes.
        var rootControl = new RootControl(g, e.ContentBounds);
        var dividingLayout = new DividingLayout(rootControl, Orientation.Vertical, "*",
            new SimpleControl[]
            {
                stepsHeading,
                stepsPanel,
                resultsHeading,
                resultsPanel,
                notesHeading,
                notesPanel,
                heading,
                infoTable
            });
        // The width is taken from the content bounds first; with AutoSizeHeight on,
        // PreferredHeight is then computed for that width.
        dividingLayout.Size = rootControl.Size;
        dividingLayout.AutoSizeHeight = true;

        dividingLayout.Size = new System.Drawing.Size(dividingLayout.Size.Width, dividingLayout.PreferredHeight);
        // Painting happens only after the final size is set, so the text is laid out at its
        // preferred height.
        rootControl.Paint();

        #region Messung

        // Draw graph
        if (!_isCharge)
        {
            // The graph starts 6 units below the vertical middle of the last heading, mapped into
            // root coordinates, and spans the full content width at a fixed height of 350.
            var graphRectangle = new System.Drawing.Rectangle(
                rootControl.Location.X,
                rootControl.Location.Y + heading.PointToRoot(new System.Drawing.Point(0, heading.Size.Height / 2)).Y + 6,
                rootControl.Size.Width, 350);
            DrawSignalView(g, graphRectangle); // Drawing graph on paper
        }
        #endregion

        // Height comes from the text layout alone; the graph drawn above is not included in the
        // returned rectangle.
        return new System.Drawing.Rectangle(rootControl.Location, dividingLayout.Size);

        #endregion
    }

    /// <summary>
    /// Renders a copy of the source chart onto the page graphics and returns the same Graphics
    /// object it received.
    /// </summary>
    protected System.Drawing.Graphics DrawSignalView(System.Drawing.Graphics g, System.Drawing.Rectangle graphRectangle)
    {
        if (_chartMeasurements != null)
        {
            var graph = new SignalView();
            try
            {
                // Reading the source channels into an array lets the loop below index them
                // alongside the new graph's channels.
                var channelsCopy = new ISignalViewChannel[_chartMeasurements.Channel.Count];
                _chartMeasurements.Channel.CopyTo(channelsCopy, 0);

                graph.ChannelCount = _chartMeasurements.Channel.Count;

                // The loop stops at Count - 1, so the last source channel's properties are not
                // copied; the fixed indices below need at least six channels.
                for (var i = 0; i < graph.ChannelCount - 1; i++)
                {
                    graph.Channel[i].Pen = channelsCopy[i].Pen;
                    graph.Channel[i].RangeX = channelsCopy[i].RangeX;
                    graph.Channel[i].RangeY = channelsCopy[i].RangeY;
                    graph.Channel[i].Signal = channelsCopy[i].Signal;
                    graph.Channel[i].Visible = channelsCopy[i].Visible;
                    graph.Channel[i].Text = channelsCopy[i].Text;
                }

                // Channels 2 and 3 are hidden for the printout and set visible again after the
                // bitmap has been drawn.
                graph.Channel[2].Visible = false;
                graph.Channel[3].Visible = false;

                // The width of channel 5 is saved here and restored after drawing, because the
                // monochrome branch may change it.
                var savedPenWidth = graph.Channel[5].Pen.Width;
                graph.Channel[4].Pen.Width = 1.2f;

                // On printers without colour support, channel 5 is drawn with a thicker line.
                if (!DefaultPageSettings.PrinterSettings.SupportsColor)
                {
                    // Linienstärke Graustufen
                    graph.Channel[5].Pen.Width = 2.0f;
                }

                // As with the channels, every Y axis except the last is copied, together with its
                // Low and High range.
                for (var i = 0; i < _chartMeasurements.AxesY.Count - 1; i++)
                {
                    graph.AxesY.Add(
                        _chartMeasurements.AxesY[i].Visible,
                        _chartMeasurements.AxesY[i].Position,
                        _chartMeasurements.AxesY[i].Font,
                        _chartMeasurements.AxesY[i].Color,
                        _chartMeasurements.AxesY[i].TextAlign);
                    graph.AxesY[i].RangeY.Low = _chartMeasurements.AxesY[i].RangeY.Low;
                    graph.AxesY[i].RangeY.High = _chartMeasurements.AxesY[i].RangeY.High;
                }

                // These are the bitmap size in pixels; the image is later scaled into
                // graphRectangle, so they set the resolution, not the printed size.
                graph.Width = 868;
                graph.Height = 370;

                using (var image = new Bitmap(graph.Width, graph.Height))
                {
                    // Only the top 342 of the 370 rows (370 - 28) are filled by DrawToBitmap; the
                    // rest stays blank.
                    var rectangle = new System.Drawing.Rectangle(0, 0, graph.Width, graph.Height - 28);
                    // Draws the control to a bitmap
                    graph.DrawToBitmap(image, rectangle);

                    // White pixels become transparent, so the chart background does not cover what
                    // is already printed beneath it.
                    image.MakeTransparent(Color.White);

                    g.DrawImage(image, graphRectangle.X, graphRectangle.Y,
                                graphRectangle.Width, graphRectangle.Height);

                    // The caption text depends on whether the printer supports colour.
                    var text = DefaultPageSettings.PrinterSettings.SupportsColor ? "nur Strom" : "Strom";

                    // Title below chart, centered
                    var sizeText = g.MeasureString(text, SystemFonts.DefaultFont);
                    // Centring example: a rectangle at X = 50 with width 800 and a caption 40 wide
                    // gives 50 + 400 - 20 = 430, placed just below the bottom edge of the image.
                    g.DrawString(text, SystemFonts.DefaultFont, Brushes.Black,
                                 graphRectangle.X + graphRectangle.Width / 2 - sizeText.Width / 2f,
                                 graphRectangle.Y + graphRectangle.Height);

                    graph.Channel[5].Pen.Width = savedPenWidth;
                    graph.Channel[2].Visible = true;
                    graph.Channel[3].Visible = true;
                }
            }
            finally
            {
                // The temporary graph is disposed even if copying or drawing throws.
                graph.Dispose();
            }
        }

        return g;
    }

    /// <summary>
    /// Builds a blank cell of fixed height 100 that reserves space in the discharge layout, where
    /// the chart is later drawn.
    /// </summary>
    protected SimpleControl BuildEmptyResultPanel()
    {
        var layoutCell = new SimpleLabel(string.Empty, BodyFont);

        var layout = new DividingLayout(
            Orientation.Horizontal, "*", layoutCell)
        {
            Size = new System.Drawing.Size(1, 100),
            AutoSizeHeight = false,
            AutoSizeWidth = true
        };

        return layout;
    }

    /// <summary>
    /// Builds two columns from the Analyzer section, descriptions on the left and values on the
    /// right; that section key must exist in the map, or the dictionary indexer throws
    /// KeyNotFoundException.
    /// </summary>
    protected SimpleControl BuildStepsPanel()
    {
        var text = string.Empty;
        var comment = string.Empty;

        foreach (var step in _sectionsMap[ResultSection.Analyzer])
        {
            if (step is IStepDetails stepDetails)
            {
                text += stepDetails.Description + Environment.NewLine;
                // A step with Error set still adds a line, but with an empty value, so both
                // columns keep the same number of lines.
                comment += (stepDetails.Error ? string.Empty : stepDetails.StringValue) + Environment.NewLine;

                // A commented step adds a blank description line opposite its comment. Example:
                // steps A = 1 and B = 2 with the note N give text "A, B, blank" and comment "1, 2,
                // N", three lines each.
                if (step is ICommentedStep commentedStep)
                {
                    text += Environment.NewLine;
                    comment += commentedStep.Comment + Environment.NewLine;
                }
            }
        }

        var valueLabel = new SimpleLabel(text, BodyFont) { AutoSize = true };
        var commentLabel = new SimpleLabel(comment, BodyFont) { AutoSize = true };
        // The third, empty label is an extra cell to the right of the two text columns.
        var subDividingLayout = new DividingLayout(Orientation.Horizontal, "",
            valueLabel, commentLabel, new SimpleLabel("", BodyFont))
        { AutoSizeHeight = true, AutoSizeWidth = true };

        return subDividingLayout;
    }

    /// <summary>
    /// Same column building as BuildStepsPanel, for the Ladungsmanagement section, which must also
    /// be present in the map; unlike the steps panel, its width is not auto-sized.
    /// </summary>
    protected SimpleControl BuildResultsPanel()
    {
        var text = string.Empty;
        var comment = string.Empty;

        foreach (var step in _sectionsMap[ResultSection.Ladungsmanagement])
        {
            if (step is IStepDetails stepDetails)
            {
                text += stepDetails.Description + Environment.NewLine;
                comment += (stepDetails.Error ? string.Empty : stepDetails.StringValue) + Environment.NewLine;

                if (step is ICommentedStep commentedStep)
                {
                    text += Environment.NewLine;
                    comment += commentedStep.Comment + Environment.NewLine;
                }
            }
        }

        var valueLabel = new SimpleLabel(text, BodyFont) { AutoSize = true };
        var commentLabel = new SimpleLabel(comment, BodyFont) { AutoSize = true };
        var subDividingLayout = new DividingLayout(Orientation.Horizontal, "",
            valueLabel, commentLabel, new SimpleLabel("", BodyFont))
        { AutoSizeHeight = true };

        return subDividingLayout;
    }

    /// <summary>
    /// Same column building for the Intelligenz section, which must be present in the map.
    /// </summary>
    protected SimpleControl BuildNotesPanel()
    {
        var text = string.Empty;
        var comment = string.Empty;

        foreach (var step in _sectionsMap[ResultSection.Intelligenz])
        {
            if (step is IStepDetails stepDetails)
            {
                text += stepDetails.Description + Environment.NewLine;
                comment += (stepDetails.Error ? string.Empty : stepDetails.StringValue) + Environment.NewLine;

                if (step is ICommentedStep commentedStep)
                {
                    text += Environment.NewLine;
                    comment += commentedStep.Comment + Environment.NewLine;
                }
            }
        }

        var valueLabel = new SimpleLabel(text, BodyFont) { AutoSize = true };
        var commentLabel = new SimpleLabel(comment, BodyFont) { AutoSize = true };
        var subDividingLayout = new DividingLayout(Orientation.Horizontal, "",
            valueLabel, commentLabel, new SimpleLabel("", BodyFont))
        { AutoSizeHeight = true };

        return subDividingLayout;
    }

    /// <summary>
    /// Builds the charge-report details panel from NutzerTestparameter steps.
    /// </summary>
    protected SimpleControl BuildDetailsPanel()
    {
        var text = string.Empty;
        var comment = string.Empty;

        List<IProcessingStep> customResults;
        // This section is looked up with TryGetValue, so when it is missing the panel is still
        // built, with two empty labels.
        if (_sectionsMap.TryGetValue(ResultSection.NutzerTestparameter, out customResults))
        {
            foreach (var item in customResults)
            {
                if (item is IStepDetails stepDetails)
                {
                    text += stepDetails.Description + Environment.NewLine;
                    comment += (stepDetails.Error ? string.Empty : stepDetails.StringValue) + Environment.NewLine;

                    if (item is ICommentedStep commentedStep)
                    {
                        text += Environment.NewLine;
                        comment += commentedStep.Comment + Environment.NewLine;
                    }
                }
            }
        }

        var installationParameterLabel = new SimpleLabel(text, BodyFont) { AutoSize = true };
        var commentLabel = new SimpleLabel(comment, BodyFont) { AutoSize = true };

        var subDividingLayout = new DividingLayout(Orientation.Horizontal, "",
            installationParameterLabel, commentLabel, new SimpleLabel("", BodyFont))
        { AutoSizeHeight = true };

        return subDividingLayout;
    }
}
