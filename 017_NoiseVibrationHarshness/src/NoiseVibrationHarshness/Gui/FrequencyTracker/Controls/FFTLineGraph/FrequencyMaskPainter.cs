using System.Drawing.Drawing2D;
using NoiseVibrationHarshness.Settings;
using Velbebex.Collections.Generic.SparseArrayTools;
using NoiseVibrationHarshness.FrequencyMasks;
using System.Collections.Immutable;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph;

/// <summary>
///     Paints a single <see cref="FrequencyMask" /> instance on an image.
/// </summary>
/// <remarks>
///     If the X-axis is somehow changed while this painter is painting, results may be volatile.
/// </remarks>
public class FrequencyMaskPainter
{
    private FrequencyMask mask;

    /// <summary>
    ///     The units of the x-axis.
    /// </summary>
    private UnitBase xAxisUnits;

    /// <summary>
    ///     The leftmost x-axis value.
    /// </summary>
    private double leftmostXAxisValue;

    /// <summary>
    ///     The rightmost x-axis value.
    /// </summary>
    private double rightmostXAxisValue;

    /// <summary>
    ///     Whether <see cref="maxChannel" /> has been initialized.
    /// </summary>
    private bool maxChannelInitialized;

    /// <summary>
    ///     Whether the starting and ending indexes of this object have been computed.
    /// </summary>
    private bool indexesComputed;

    /// <summary>
    ///     Array holding the <see cref="MaskPoint" />s.
    /// </summary>
    private ImmutableArray<MaskPoint> maskPoints;

    /// <summary>
    ///     The dimensions of the rectangle that the plot is supposed to be drawn on.
    /// </summary>
    private RectangleF drawingBounds;

    /// <summary>
    ///     The collection of loaded <see cref="FftLineGraphChannel" />s.
    /// </summary>
    private readonly SparseArray<FftLineGraphChannel> lineGraphChannels;

    /// <summary>
    ///     The "max channel" on the graph.
    /// </summary>
    private FftLineGraphChannel maxChannel;

    /// <summary>
    ///     The starting index into the data in the source mask.
    /// </summary>
    private int startingIndex;

    /// <summary>
    ///     The ending index (inclusive) into the data in the source mask.
    /// </summary>
    private int endingIndex;

    public FrequencyMaskPainter(
        FrequencyMask mask,
        SparseArray<FftLineGraphChannel> lineGraphChannels,
        UnitBase xAxisUnits,
        double leftmostXAxisValue,
        double rightmostXAxisValue)
    {
        this.mask = mask;
        this.xAxisUnits = xAxisUnits;
        this.leftmostXAxisValue = leftmostXAxisValue;
        this.rightmostXAxisValue = rightmostXAxisValue;
        this.lineGraphChannels = lineGraphChannels;
    }

    /// <summary>
    ///     Array holding the <see cref="MaskPoint" />s.
    /// </summary>
    public ImmutableArray<MaskPoint> MaskPoints
    {
        get => maskPoints;
        private set => maskPoints = value;
    }

    /// <summary>
    ///     The dimensions of the rectangle that the plot is supposed to be drawn on.
    /// </summary>
    public RectangleF DrawingBounds
    {
        get => drawingBounds;
        private set => drawingBounds = value;
    }

    /// <summary>
    ///     The collection of loaded <see cref="FftLineGraphChannel" />s.
    /// </summary>
    public SparseArray<FftLineGraphChannel> LineGraphChannels => lineGraphChannels;

    /// <summary>
    ///     The x-position on the plot window (aka drawing bounds) that corresponds to the specified x-axis value.
    /// </summary>
    private double XPosition(double xAxisValue)
    {
        var x_axis_value_fraction = (xAxisValue - leftmostXAxisValue) / XAxisRange();
        // For example, with an axis from 0 to 1000, Width 200 and Left 50, a value of 250 maps to
        // 0.25 * 200 + 50 = 100.
        var x_position = DrawingBounds.Width * x_axis_value_fraction + DrawingBounds.Left;
        return x_position;
    }

    /// <summary>
    ///     The y-position on the plot window (aka drawing bounds) that corresponds to the specified y-axis value.
    /// </summary>
    private double YPosition(double yAxisValue)
    {
        var y_axis_value_fraction = (yAxisValue - YAxisBottom()) / YAxisRange();
        // A fraction of 0 maps to the last row inside the bounds. For example, with Top 10 and
        // Height 100, the low value maps to 109 and the high value to 9.
        var y_position = DrawingBounds.Bottom - 1 - DrawingBounds.Height * y_axis_value_fraction;
        return y_position;
    }

    /// <summary>
    ///     The starting index into the data in the mask.
    /// </summary>
    private int ComputeStartingIndex()
    {
        for (var i = 0; i < MaskPoints.Length; ++i)
        {
            var mask_point = MaskPoints[i];
            if (mask_point.FrequencyValue >= leftmostXAxisValue)
            {
                // Includes the point just left of the view so the line reaches the left edge; the
                // clip trims the overhang. Clamped at 0 when the first point is already in view.
                return Math.Max(i - 1, 0);
            }
        }

        // Every point lies left of the view, so there is nothing to draw.
        return -1;
    }

    /// <summary>
    ///     The ending index into the data in the mask.
    /// </summary>
    private int ComputeEndingIndex()
    {
        for (var i = MaskPoints.Length - 1; i >= 0; --i)
        {
            var mask_point = MaskPoints[i];
            if (mask_point.FrequencyValue <= rightmostXAxisValue)
            {
                // Includes the point just right of the view, clamped to the last point.
                return Math.Min(i + 1, MaskPoints.Length - 1);
            }
        }

        return -1;
    }

    /// <summary>
    ///     Returns true if we have valid reference limits to draw the mask graph.
    /// </summary>
    private bool HasValidReferenceLimits()
    {
        // Both ranges are divisors in XPosition and YPosition, so zero or inverted ranges must
        // stop painting. With no max channel the Y range is 0.
        return XAxisRange() > 0 && YAxisRange() > 0;
    }

    /// <summary>
    ///     The x-axis range of the plot.
    /// </summary>
    private double XAxisRange()
    {
        return rightmostXAxisValue - leftmostXAxisValue;
    }

    /// <summary>
    ///     The y-axis range of the plot.
    /// </summary>
    private double YAxisRange()
    {
        return YAxisTop() - YAxisBottom();
    }

    /// <summary>
    ///     The "max channel".
    /// </summary>
    private FftLineGraphChannel MaxChannel()
    {
        // A separate flag is kept because null is a valid cached result; the lookup runs once per
        // instance.
        if (!maxChannelInitialized)
        {
            maxChannel = LineGraphChannels.SparseValuesWithoutIndexes.FirstOrDefaultActiveChannelUsingYUnits(mask.YLimitValueUnits);
            maxChannelInitialized = true;
        }

        return maxChannel;
    }

    /// <summary>
    ///     The y-axis value of the top of the plot.
    /// </summary>
    private double YAxisTop()
    {
        return MaxChannel() != null ? MaxChannel().RangeY.High : 0;
    }

    /// <summary>
    ///     The y-axis value of the bottom of the plot.
    /// </summary>
    private double YAxisBottom()
    {
        return MaxChannel() != null ? MaxChannel().RangeY.Low : 0;
    }

    /// <summary>
    ///     The starting index.
    /// </summary>
    private int StartingIndex()
    {
        ComputeIndexesIfNeeded();
        return startingIndex;
    }

    private void SetStartingIndex(int value)
    {
        startingIndex = value;
    }

    /// <summary>
    ///     The ending index.
    /// </summary>
    private int EndingIndex()
    {
        ComputeIndexesIfNeeded();
        return endingIndex;
    }

    private void SetEndingIndex(int value)
    {
        endingIndex = value;
    }

    /// <summary>
    ///     Is there "data in the log"? I.e. is the loaded mask "valid"?
    /// </summary>
    private bool HasDataInLog()
    {
        return StartingIndex() >= 0 && EndingIndex() >= 0;
    }

    /// <summary>
    ///     Is all the needed information available to draw on the graph?
    /// </summary>
    private bool CanDraw()
    {
        if (!HasDataInLog())
        {
            return false;
        }

        // At least two mask points are needed to form a line.
        return StartingIndex() < EndingIndex();
    }

    /// <summary>
    ///     Paints the specified mask onto the 'Graphics' object.
    /// </summary>
    /// <param name="graphics"></param>
    /// <param name="drawingBounds">The boundaries of the graph.</param>
    public void Paint(
        Graphics graphics,
        RectangleF drawingBounds)
    {
        if (!mask.Visible)
        {
            return;
        }

        var mask_points = mask.GetMaskPointsInPreferredFrequencyUnits(xAxisUnits);
        // An empty mask paints nothing.
        if (!mask_points.Any())
        {
            return;
        }

        // These must be set before the checks below, because the index computation reads
        // MaskPoints.
        DrawingBounds = drawingBounds;
        MaskPoints = mask_points;

        if (!HasValidReferenceLimits() || MaxChannel() == null || !CanDraw())
        {
            return;
        }

        var graph_canvas       = graphics;
        var original_antialias = graph_canvas.SmoothingMode;
        try
        {
            graph_canvas.SmoothingMode = SmoothingMode.AntiAlias;
            // The polygon extends past the bounds through the neighbouring points and the top
            // corners, so the clip keeps the fill inside the plot.
            graph_canvas.SetClip(DrawingBounds);
            using (var path = CreatePath())
            {
                using var translucent_brush = new SolidBrush(
                    Color.FromArgb(Settings.ForegroundTransparency, Color.White));
                graph_canvas.FillPath(translucent_brush, path);
            }

            graph_canvas.ResetClip();
            graph_canvas.SmoothingMode = original_antialias;
        }
        catch (OverflowException)
        {
        }
    }

    /// <summary>
    ///     Compute the starting and ending indexes of this instance if they have not been computed yet.
    /// </summary>
    private void ComputeIndexesIfNeeded()
    {
        // Indexes are computed once, from the MaskPoints present at the first call, and reused
        // after that.
        if (indexesComputed)
        {
            return;
        }

        SetEndingIndex(ComputeEndingIndex());
        SetStartingIndex(ComputeStartingIndex());
        indexesComputed = true;
    }

    /// <summary>
    ///     Compute an array of <see cref="PointF" />s that defines a polygon enclosing the area between the mask
    ///     line and the top of the plot.
    /// </summary>
    private PointF[] CreatePolygonPoints()
    {
        var last_index = EndingIndex();
        var first_index = StartingIndex();
        // One slot per mask point from the starting to the ending index, plus two corners above
        // the plot. For example, indexes 2 to 5 give 4 mask points and 6 polygon points.
        var points = new PointF[last_index - first_index + 1 + 2];
        var mask_points = MaskPoints;
        var point_index = 1;
        for (var index = first_index; index <= last_index; ++index)
        {
            var mask_point = mask_points[index];
            var x = XPosition(mask_point.FrequencyValue);
            var y = YPosition(mask_point.LimitYValue);
            points[point_index] = new PointF((float)x, (float)y);
            ++point_index;
        }

        var first_recorded_point = points[1];
        var bounds = DrawingBounds;
        // One pixel above the drawing bounds, so the closing top edge falls outside the clip and
        // is never visible.
        var top = bounds.Top - 1;
        var last_recorded_point = points[point_index - 1];
        points[0] = new PointF(first_recorded_point.X, top);
        points[point_index] = new PointF(last_recorded_point.X, top);
        return points;
    }

    /// <summary>
    ///     A closed path enclosing the area between the mask line and the top of the plot.
    /// </summary>
    private GraphicsPath CreatePath()
    {
        var points = CreatePolygonPoints();
        var array_size = points.Length;
        var bytes = new byte[array_size];
        var last_index = array_size - 1;
        for (var i = 0; i < bytes.Length; ++i)
        {
            bytes[i] = (byte)GraphicsPathPointType.Line;
        }

        // The first point starts the figure; every point between it and the last is joined by a
        // straight line.
        bytes[0] = (byte)GraphicsPathPointType.Start;
        // Closing links the last top corner back to the first, which gives the top edge of the
        // shaded area.
        bytes[last_index] = (byte)(GraphicsPathPointType.Line | GraphicsPathPointType.CloseSubpath);
        return new GraphicsPath(points, bytes);
    }
}
