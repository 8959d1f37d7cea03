/*
 * Draws an FFT line graph with its axis labels, zoom controls, frequency mask and markers, and
 * turns left mouse clicks into zoom, tooltip, marker or drag actions. OnMouseDown records drag
 * state and label hit areas, and PaintControl recomputes those label hit areas (UpperLabelBounds,
 * LowerLabelBounds) on every paint, so hit testing depends on a paint having run since the last
 * layout change. PaintControl builds the horizontal layout only after the Y-axis labels have set
 * PlotOffset. The static helpers handle peak lookup, label placement, value ranges, message boxes
 * and feature-flag checks, and two methods prune channel slots from the sparse channel collection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MelnoZa.Common;
using MelnoZa.Common.Loading;
using MelnoZa.Common.Saving;
using MelnoZa.Common.Security;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Automotive.DSP;
using Velbebex.Collections.Generic.SparseArrayTools;
using Velbebex.Devices;
using Velbebex.Windows.Forms.Cursors;
using BrivaVik;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls.FFTLineGraph;

/// <summary>The graph control for display of the FFT.</summary>
public partial class FftLineGraph : Control, IPrintable, ISavable, ILoadable
{
    /// <summary>
    /// Called when a mouse button is clicked somewhere on the graph.
    /// </summary>
    /// <param name="e">Event information <see cref="MouseEventArgs"/>.</param>
    protected override void OnMouseDown(MouseEventArgs e)
    {
        // Only the left button acts here; every other button goes straight to the base handler.
        if (e.Button == MouseButtons.Left)
        {
            // Both button areas are invalidated with a one-pixel margin so their borders repaint
            // when their pressed or hover state changes.
            Invalidate(InflateRectangle(ZoomArea));

            Invalidate(InflateRectangle(UnzoomButtonArea));

            var channel = HitTestVibration(e.Location);

            var isInZoomButton = UnzoomButtonArea.Contains(e.X, e.Y);

            var isInStopZoomButton = ZoomArea.Contains(e.X, e.Y);

            // The branches are checked in priority order: the unzoom button first, then the zoom
            // toggle area, then zoom selection, then a vibration hit, and otherwise marker
            // handling or dragging.
            if (isInZoomButton)
            {
                UnzoomScreen();
            }
            else if (isInStopZoomButton)
            {
                ToggleZoom();
            }
            else if (IsZoomSelectionEnabled)
            {
                // The selection start is clamped into the plot area, so with a plot spanning X 50
                // to 450 a click at X 20 starts the marquee at 50.
                zoomRectangle.X = (int)Math.Min(Math.Max(e.X, layout.plotArea.Left), layout.plotArea.Right);
                zoomRectangle.Y = (int)Math.Min(Math.Max(e.Y, layout.plotArea.Top), layout.plotArea.Bottom);

                SetUpdateAllowed(true);
            }
            else if (channel is not null)
            {
                // The tooltip is hidden before it is shown so it reappears at the current cursor
                // position.
                toolTip.Hide();

                toolTip.Show(channel, this, Cursor.Position, true);
            }
            else
            {
                toolTip.Hide();

                Cursor.Current = VelbebexCursors.HandClosed;

                var firstChannel = channels.FirstSparseValueOrDefault(x => x.Active);

                // Marker hit testing needs axes built from the first active channel's Y range and
                // units, so no marker can be grabbed when no channel is active.
                if (firstChannel is not null)
                {
                    var channelInf = channels.FirstSparseValue(x => x.Active);

                    var xaxis = new Axis(RangeX, XAxisDisplayUnit);

                    var yaxis = new Axis(channelInf.RangeY, (UnitBase)channelInf.YAxisUnits);

                    activeMarker = userMarkers.MarkerToHandle(new PointF(e.X, e.Y), layout.plotArea, xaxis, yaxis);
                }
                else
                {
                    activeMarker = null;
                }

                // Range and legend drags are only considered when the click did not land on a user
                // marker.
                if (activeMarker is null)
                {
                    if (UpperLabelBounds.Contains(e.X, e.Y))
                    {
                        // Dragging on the upper label area sets IsDraggingPlot to true, and the
                        // lower label area sets it to false; both record the start point for the
                        // drag.
                        IsDraggingRange = true;

                        DragStartPoint = new Point(e.X, e.Y);
                        IsDraggingPlot = true;
                    }
                    else if (LowerLabelBounds.Contains(e.X, e.Y))
                    {
                        IsDraggingRange = true;

                        DragStartPoint = new Point(e.X, e.Y);
                        IsDraggingPlot = false;
                    }
                    else if (legendBounds.Contains(e.X, e.Y))
                    {
                        IsDraggingMarker = true;

                        MarkerDragPoint = new Point(e.X, e.Y);
                    }
                }

                SetUpdateAllowed(true);
            }
        }

        base.OnMouseDown(e);
    }

    /// <summary>
    /// Called when the control is resized.
    /// </summary>
    /// <param name="e">Event information <see cref="EventArgs"/>.</param>
    protected override void OnResize(EventArgs e)
    {
        // The control's full client rectangle is recomputed before the layouts that depend on it.
        ClientBounds = new Rectangle(0, 0, Width, Height);

        InvalidateAllSignalDrawCache();

        UpdateVerticalLayout();

        UpdateHorizontalLayout();

        RebuildLabelFont();

        // Refresh repaints at once instead of waiting for a queued paint, so the rebuilt layout is
        // shown during the resize.
        Refresh();

        base.OnResize(e);
    }

    /// <summary>
    /// Performs the actual paint procedure for the control.
    /// </summary>
    /// <param name="graphics">A <see cref="Graphics"/> object to draw with.</param>
    protected void PaintControl(Graphics graphics)
    {
        var painter = new MarkerPainter
        {
            owner = this,

            graphics = graphics
        };

        // The background is filled before the early returns, so a graph with no channels or an
        // empty channel set still paints as blank.
        painter.graphics.FillRectangle(BackgroundBrush, ClientBounds);

        if (channels is null)
        {
            return;
        }

        if (channels.HasNoSparseValues)
        {
            return;
        }

        // When the graph is not zoomed and zooming is not allowed, the horizontal range is
        // reapplied on each paint.
        if (!IsZoomed && !AllowZooming)
        {
            ApplyHorizontalRange();
        }

        ClearOutdatedSignalLines();

        ClearVibrationBounds();

        UpdateVerticalLayout();

        PlotOffset = 0;

        // The first active channel's Y labels are drawn at the left edge. PlotOffset then advances
        // by their width so the next label column sits beside them, and the rectangle is kept for
        // drag hit tests in OnMouseDown.
        var channelInfo = FindFirstActiveChannel();

        if (channelInfo is not null && channelInfo.RangeY.Length > 1)
        {
            var markLength = DrawTickLabels(painter.graphics, Color.Black, channelInfo.RangeY, AxisLabelFont!,
                 channelInfo.YAxisUnits, PlotOffset, out var yaxisHeight);

            LowerLabelBounds = new Rectangle((int)PlotOffset,
                (int)(Math.Round((double)layout.plotArea.Location.Y) - yaxisHeight / 12),
                markLength,
                (int)layout.outerBounds.Height);

            PlotOffset += markLength;
        }
        else
        {
            // With no labels drawn, the bounds are reset to empty so earlier values cannot catch
            // clicks.
            LowerLabelBounds = default;
        }

        var alwaysShowChannelInformation = FindMatchingChannel();

        if (alwaysShowChannelInformation is not null && alwaysShowChannelInformation.RangeY.Length > 1)
        {
            var markLength = DrawTickLabels(painter.graphics, Color.Black,
                alwaysShowChannelInformation.RangeY, AxisLabelFont!, alwaysShowChannelInformation.YAxisUnits, PlotOffset, out var yaxisHeight);

            UpperLabelBounds = new Rectangle((int)PlotOffset, (int)(layout.plotArea.Location.Y - yaxisHeight / 12),
                markLength, (int)layout.outerBounds.Height);

            PlotOffset += markLength;
        }
        else
        {
            UpperLabelBounds = default;
        }

        // If neither label column was drawn, a 30-pixel left margin is used.
        if (PlotOffset == 0)
        {
            PlotOffset = 30;
        }

        // The horizontal layout depends on the final PlotOffset, so it is updated only after both
        // label columns are placed.
        UpdateHorizontalLayout();

        PaintFrequencyMask(painter.graphics);

        // Zoom buttons are laid out and painted only when both cached bitmaps exist.
        if (CachedGridBitmap != null && CachedOverlayBitmap != null)
        {
            LayoutZoomButtons();

            PaintZoomButtons(painter.graphics, CachedOverlayBitmap, CachedGridBitmap);
        }

        DrawPlotBorder(painter.graphics);

        DrawAxisTitles(painter.graphics);

        DrawTitle(painter.graphics);

        DrawBoundBoxes(painter.graphics);

        DrawZoomMarquee(painter.graphics);

        DrawXAxisInformation(painter.graphics, Color.Black, AxisLabelFont!);

        // The icon boxes are 36 by 36 pixels, placed 10 pixels above each label column, and must
        // be set before DrawMarker runs for each channel.
        painter.accelerometerBounds = new RectangleF(LowerLabelBounds.X, LowerLabelBounds.Top - 10, 36, 36);
        painter.micBounds = new RectangleF(UpperLabelBounds.X, UpperLabelBounds.Top - 10, 36, 36);

        channels.ForEachSparseValue(painter.DrawMarker);

        DrawMarkerGeometry(painter.graphics);

        DrawHarmonicMarkers(painter.graphics, channels);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        // The control paints itself first; base.OnPaint then raises the Paint event, so
        // subscribers draw on top.
        PaintControl(e.Graphics);

        base.OnPaint(e);
    }

    private static int FindSampleIndex(FftLineGraphChannel channel, double frequency)
    {
        if (channel.Data == null || channel.Data.Data == null)
        {
            throw new ArgumentException(
                        Properties.Resources.ResourceManager.GetString("FftLineGraphInvalidChannelDataForLimitsSelection")!, "channel");
        }

        var index = ((Signal)channel.Data).ConvertX(frequency);

        var peakValue = channel.Data.Data[index];

        // Indexes at or near either end skip the neighbour comparison, so the loop never reads
        // past the data.
        if (index <= 1 || index >= channel.Length - 1)
        {
            return index;
        }

        for (var offset = -1; offset <= 1; offset++)
        {
            if (channel.Data.Data[index + offset] > peakValue)
            {
                index += offset;
            }
        }

        return index;
    }

    private static int GetUnitPrecision(SIUnitBase unit)
    {
        int precision;

        if (unit is GForceDecibelBase)
        {
            precision = 39;
        }
        else if (unit == SiAccelerationBase.Instance)
        {
            precision = 9;
        }
        else
        {
            precision = 10;
        }

        return precision;
    }

    /// <summary>
    /// Draws the formatted value only if its rectangle overlaps no label already drawn, records it
    /// in existingLabels, and returns the widest drawn label width, for example 42 after drawing a
    /// 42-pixel label when the previous maximum was 30; a skipped label leaves maxWidth unchanged.
    /// </summary>
    private static double DrawAxisLabel(Graphics graphics, Font font, SIUnitBase unit, int x, double value, double y, List<RectangleF> existingLabels, SolidBrush brush, double maxWidth)
    {
        var valueAsString = unit.Create(value).FormatValue();

        var size = graphics.MeasureString(valueAsString, font);

        var top = (float)(y - size.Height / 5.0);

        var newRect = new RectangleF(x, top, size.Width, size.Height);

        if (!existingLabels.Any(label => label.IntersectsWith(newRect)))
        {
            graphics.DrawString(valueAsString, font, brush, newRect.Location);

            existingLabels.Add(newRect);

            maxWidth = Math.Max(maxWidth, size.Width);
        }

        return maxWidth;
    }

    private static RangeD GetValueRange(FftLineGraphChannel channel, double value)
    {
        var siUnits = channel.YAxisUnits;

        double span;

        if (siUnits is GForceBase)
        {
            span = 0.75;
        }
        else if (siUnits is SiAccelerationBase)
        {
            span = 0.74;
        }
        else
        {
            span = 0.0;
        }

        // The range is centred on the value, so a g-force channel with value 1.0 gets a half span
        // of 0.0625 and the range 0.9375 to 1.0625; other unit types get a zero-width range.
        var halfSpan = span / 12.0;

        return new RangeD(value - halfSpan, value + halfSpan);
    }

    private static void ShowUnsupportedFileTypeMessage()
    {
        ShowInfoMessage(Resources.FftLineGraphFrequencyMaskImportFileTypeUnsupported);
    }

    private static void ShowInfoMessage(string message)
    {
        // The dialog result is discarded because only OK is offered.
        _ = MessageBox.Show(
                       message,
                       Application.ProductName,
                       MessageBoxButtons.OK,
                       MessageBoxIcon.Asterisk);
    }

    private static void ShowWarningMessage(string message)
    {
        // Uses the Error icon, unlike the info dialog's Asterisk.
        _ = MessageBox.Show(
                       message,
                       Application.ProductName,
                       MessageBoxButtons.OK,
                       MessageBoxIcon.Error);
    }

    private static RangeD? GetVisibleYRange(IEnumerable<FftLineGraphChannel> graphChannels, double minimum)
    {
        // The maximum starts at 0.1. Channels without data and infinite highs are skipped, and if
        // no channel raises the maximum above 0.1 or it does not exceed minimum, no range is
        // returned.
        var maximum = 0.1;

        foreach (var current in graphChannels)
        {
            if (current.Data is null) continue;

            var signal = current.Data;

            if (maximum < signal.RangeY.High && !double.IsInfinity(signal.RangeY.High))
            {
                maximum = signal.RangeY.High;
            }
        }

        if (!(maximum > minimum) || maximum == 0.1)
        {
            return null;
        }

        // The top is padded by half, so highs of 2 and 4 with minimum 0 give 0 to 6.
        return new RangeD(minimum, maximum * 1.5);
    }

    private static bool IsOemTypeFeature()
    {
        var valueOf = default(bool);

        // An unparsable or missing feature value leaves the result false; otherwise it is true
        // only when the parsed value's integer is 1.
        if (Enum.TryParse(FeaturesLookup.GetInstance().GetFeature("OemType"), out OemType oemType))
        {
            valueOf = (int)oemType == 1;
        }

        return valueOf;
    }

    /// <summary>
    /// Compares the MasterUserName feature, trimmed and ignoring case, with "SupportUser",
    /// defaulting to an empty string when the feature is absent.
    /// </summary>
    private static bool IsFeatureEnabled() => FeaturesLookup.GetInstance()
                       .GetFeature("MasterUserName", string.Empty)
                       .Trim()
                       .Equals(
                           "SupportUser",
                           StringComparison.OrdinalIgnoreCase);

    private static bool HasRestrictedFeatures()
    {
        var isUserAdmin = IsOemTypeFeature();
        var isUserEngineer = IsFeatureEnabled();

        // True when either feature check passes.
        return isUserAdmin || isUserEngineer;
    }

    /// <summary>
    /// Grows the rectangle by one pixel on every side, so (10, 10, 20, 20) becomes (9, 9, 22, 22).
    /// </summary>
    private static Rectangle InflateRectangle(Rectangle rectangle) => new Rectangle(rectangle.Location.X - 1, rectangle.Location.Y - 1,
                       rectangle.Size.Width + 2, rectangle.Size.Height + 2);

    private void RemoveFilteredChannels()
    {
        // The indexes are materialised with ToArray before the loop, so writing to the collection
        // does not disturb the sequence being read; the Collective slot is excluded.
        var all = channels.SparseIndexesWithoutValues
            .Select(x => (ScopeChannelIndex)x).Where(x => x != ScopeChannelIndex.Collective).ToArray();

        foreach (var val in all)
        {
            channels[(int)val] = null;
        }
    }

    private void RemoveFilteredChannelsAlt()
    {
        // Same as RemoveFilteredChannels, but the Reference slot is also kept.
        var all = channels.SparseIndexesWithoutValues
            .Select(x => (ScopeChannelIndex)x).Where(x =>
                x != ScopeChannelIndex.Collective
                && x != ScopeChannelIndex.Reference) .ToArray();

        foreach (var val in all)
        {
            channels[(int)val] = null;
        }
    }
}
