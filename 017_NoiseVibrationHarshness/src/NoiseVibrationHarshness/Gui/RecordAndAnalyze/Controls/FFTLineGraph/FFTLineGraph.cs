/*
 * Handles part of the FFT line graph control: mouse-wheel panning of the x range and zooming of
 * the y display range, and drawing of harmonic markers, bound-box markers, y tick labels, titles
 * and user marker geometry. It also converts between pixels and data values. All of these read the
 * shared `layout.plotArea` rectangle and `RangeX`, and most of them read the sparse `channels`
 * array. Harmonic marker placement depends on each channel's `SignalLinePoints` already holding
 * the drawn trace. Label positions are kept in `vibrationBounds` so that later markers can be
 * moved clear of earlier ones.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using MelnoZa.Common;
using MelnoZa.Common.Loading;
using MelnoZa.Common.Saving;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Collections.Generic;
using Velbebex.Collections.Generic.SparseArrayTools;
using BrivaVik;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;
using FrequencyConvert = BrivaVik.Units.FrequencyUnitConverter;

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls.FFTLineGraph;

public partial class FftLineGraph : Control, IPrintable, ISavable, ILoadable
{
    /// <summary>
    /// Shifts RangeX.High by data-units-per-pixel times wheelDelta, negated. The zoomCenter offset
    /// appears in both products and cancels out. For example, Length 1000 over a 500 px plot gives
    /// 2 units per pixel, so wheelDelta 120 lowers High by 240. The shift is applied only if the
    /// converted new High lies in [0, max channel range length), and every signal draw cache is
    /// invalidated either way.
    /// </summary>
    private void AdjustRangeX(int zoomCenter, int wheelDelta)
    {
        var itemScaler = (float)(RangeX.Length / layout.plotArea.Width);
        float offsetInDataArea = zoomCenter - layout.outerBounds.X;
        var gridLining = itemScaler * offsetInDataArea;
        var newGridLining = itemScaler * (offsetInDataArea + wheelDelta);
        var delta = gridLining - newGridLining;
        var centerFrequency = FrequencyConvert.RpmToHz(RangeX.High + delta, XAxisDisplayUnit);
        var maxRange = GetMaxChannelRange();
        
        if (centerFrequency >= 0 && centerFrequency < maxRange.Length) RangeX.High += delta;
        
        InvalidateAllSignalDrawCache();
    }
    
    private void ZoomDisplayRange(int wheelDelta)
    {
        var zoomChange = wheelDelta / 1200.0; // -0.1, 0.1
        // Works on the mic range while dragging and on the accel range otherwise; the result is
        // written back to the same property below.
        var displayRange = new RangeD(IsDraggingPlot
            ? CurrentMicDisplayRange
            : CurrentAccelDisplayRange);
        
        if (wheelDelta > 0)
        {
            // Zooming out stretches the length, e.g. Length 100 with wheelDelta 120 becomes 110.
            displayRange.Length *= 1 + zoomChange;
        }
        else
        {
            // Zooming in lowers High but never below the threshold, e.g. High 200 with delta -120
            // gives 180, or 190 if the threshold is 190.
            var max = Math.Max(
                val1: displayRange.High * (1 + zoomChange),
                val2: FindLowThreshold());
            displayRange.High = max;
        }
        
        if (IsDraggingPlot)
            CurrentMicDisplayRange = displayRange;
        else
            CurrentAccelDisplayRange = displayRange;
    }

    /// <summary>
    /// Uses the first acceleration unit among the channels' y units. Falls back to 110 while
    /// dragging or when no channel has such a unit.
    /// </summary>
    private double FindLowThreshold()
    {
        var smallestUnit = channels
            .SparseSelect(x => x?.YAxisUnits)
            .FirstOrDefault(unit => unit is not null && Velbebex.Automotive.DSP.AccelerationUnitConverter.IsAcceleration(unit));
        
        return !IsDraggingPlot && smallestUnit is not null
            ? GraphScales.GetFftGraphLowThreshold(smallestUnit)
            : 110;
    }
    
    /// <summary>
    /// Maps CentralFrequency linearly from 0..RangeX.High onto the plot width, e.g. High 1000,
    /// frequency 250, width 400 and left 50 give x = 150.
    /// </summary>
    private void DrawMarkerLine(Graphics graphics, MarkerBoundBox markerBoundBox)
    {
        var xPosition = (float)(1.0 
                                / RangeX.High
                                * markerBoundBox.CentralFrequency 
                                * layout.plotArea.Width)
            + layout.plotArea.Left;

        // Catches RangeX.High of zero, which makes the division infinite or NaN.
        if (float.IsInfinity(f: xPosition) || float.IsNaN(f: xPosition)) return;
        var verticalAxisBottom = layout.outerBounds.Y - 56;
        
        var earlyEndPoint = verticalAxisBottom + 11;
        
        // 56 / 5 is integer division, so the 40 px square starts 11 px left of and above the
        // line's top point.
        markerBoundBox.Rect = new Rectangle(
            x: (int)(xPosition 
                     - 56 / 5),
            y: (int)(verticalAxisBottom 
                     - 56 / 5),
            width: 8*5,
            height: 8*5);
        
        var pen = new Pen(Color.FromArgb(20, Color.Black));
        
        // Runs from 11 px below the vertical axis bottom down to the bottom of outerBounds.
        graphics.DrawLine(
            pen,
            xPosition,
            earlyEndPoint,
            xPosition,
            layout.outerBounds.Bottom);
        
        pen.Dispose();
    }

    /// <summary>
    /// Takes the x position from the first visible channel's drawn points. The frequency must lie
    /// in (0, RangeX.High] of that channel's signal.
    /// </summary>
    private void DrawHarmonicMarker(Graphics graphics, SparseArray<FftLineGraphChannel?> channels, BobbingHarmonicMarker bobbingHarmonic)
    {
        FftLineGraphChannel? referenceChannel;
        
        referenceChannel = FindFirstVisibleChannel();

        if (referenceChannel is null
            || referenceChannel.Data is null
            || referenceChannel.Data.Data is null
            || bobbingHarmonic.Frequency <= 0
            || bobbingHarmonic.Frequency > ((Signal)referenceChannel.Data).RangeX.High)
        {
            return;
        }

        var sampleIndex = FindSampleIndex(referenceChannel, bobbingHarmonic.Frequency);
        // Turns the sample index into an index into SignalLinePoints, which begin at the channel's
        // start index.
        var result = sampleIndex - GetStartIndex(referenceChannel);
            
        if (result < 0) return;
        if (referenceChannel.SignalLinePoints is null
            || result >= referenceChannel.SignalLinePoints.Length) return;
            
        double xPosition = referenceChannel.SignalLinePoints[result].X;
        // Starts at the plot bottom and is lowered to the smallest screen Y any channel reaches at
        // this sample, so the marker sits on the highest trace.
        float minimumY = layout.plotArea.Bottom;
            
        channels.ForEachSparseValue(SetYPosition);
        
        // Keeps the marker inside the plot when a trace goes above its top edge.
        if (minimumY < layout.plotArea.Y) minimumY = layout.plotArea.Y;
            
        var innerRectangle = new Rectangle { 
            X = (int)xPosition - 4, 
            Y = (int)minimumY - 4, 
            Width = 8,
            Height = 8 
        };
            
        // Rectangle is a struct, so any upward shift made here is stored only in vibrationBounds;
        // the square and code text below use the unshifted position.
        PlaceLabelRect(bobbingHarmonic.Id, innerRectangle);
            
        var shapeFillBrush = new SolidBrush(bobbingHarmonic.Color);
            
        using var sbrush = shapeFillBrush;
        graphics.FillRectangle(sbrush, innerRectangle);
        // Draws the code text immediately right of the 8 px square.
        graphics.DrawString(bobbingHarmonic.Code, axisFont, Brushes.Black, innerRectangle.X + 8, innerRectangle.Y);
        
        return;
        
        // Skips channels with no points or whose start index puts this sample outside their
        // points.
        void SetYPosition(FftLineGraphChannel? channel)
        {
            if (channel?.SignalLinePoints == null) return;
            
            var channelIndex = sampleIndex - GetStartIndex(channel);
            if (channelIndex < 0
                || channel.SignalLinePoints.Length <= channelIndex)
            {
                return;
            }
                
            minimumY = Math.Min(minimumY, channel.SignalLinePoints[channelIndex].Y);
        }
    }
    
    /// <summary>
    /// Each stored rectangle that fully contains the new one pushes it up by twice its height, e.g.
    /// 16 px for an 8 px square. The result replaces any earlier entry for this id.
    /// </summary>
    private void PlaceLabelRect(Vibration id, Rectangle newPosition)
    {
        foreach (var rects in vibrationBounds.Values)
        {
            if (!rects.Contains(newPosition))
            {
                continue;
            }
                
            newPosition.Y -= newPosition.Height * 2;
        }
            
        vibrationBounds[id] = newPosition;
    }
    
    private void DrawHarmonicMarkers(Graphics graphics, SparseArray<FftLineGraphChannel?> dataSparseArray)
    {
        // Holds drawLock for the whole pass over markers.
        using var monitor = drawLock.EnterScope();

        // First throws InvalidOperationException when every slot is null, so callers need at least
        // one channel.
        var firstNonNullValue = dataSparseArray
            .SparseValuesWithoutIndexes
            .WhereNotNull()
            .First();

        // Markers are read from the first channel only and drawn against all channels.
        var markerSet = firstNonNullValue.RealTimeFrequencyMarkers.FrequencyMarkers.Values;
        
        foreach (var markerAndChannel in markerSet)
        {
            if (markerAndChannel.Id is null) continue;
            if (!markerAndChannel.Id.Enabled) continue;

            DrawHarmonicMarker(graphics, dataSparseArray, markerAndChannel);
        }
    }

    /// <summary>
    /// Draws the text at the box corner, then paints a translucent fill and an outline sized to the
    /// measured text over it. Rect is replaced by that label area.
    /// </summary>
    private void DrawBoundBoxLabel(Graphics graphics, MarkerBoundBox markerBoundBox)
    {
        var boundBox = markerBoundBox.Rect;
        var label = markerBoundBox.Marker;
            
        using var drawnFrameBrush = new SolidBrush(Color.Black);
        var labelRect = new Rectangle(
            x: boundBox.X, 
            y: boundBox.Y, 
            width: (int)graphics.MeasureString(label, boundBoxFont).Width,
            height: (int)graphics.MeasureString(label, boundBoxFont).Height);
            
        graphics.DrawString(label, boundBoxFont, drawnFrameBrush, boundBox.X, boundBox.Y);

        using var backgroundBrush = new SolidBrush(Color.FromArgb(75, Color.CornflowerBlue));
        
        graphics.FillRectangle(backgroundBrush, labelRect);
        graphics.DrawRectangle(axisPen, rect: labelRect);
        
        markerBoundBox.Rect = labelRect;
    }

    private void DrawBoundBoxes(Graphics graphics)
    {
        if (!ActivateBoundBoxes) return;
        
        foreach (var markerBoundBox in boundBoxes)
        {
            // This check sees the Rect left by the previous label draw, since DrawMarkerLine
            // resets it next.
            if (!Bounds.Contains(rect: markerBoundBox.Rect)) continue;

            DrawMarkerLine(graphics, markerBoundBox);
            DrawBoundBoxLabel(graphics, markerBoundBox);
        }
    }

    private void DrawPlotBorder(Graphics graphics)
    {
        graphics.DrawRectangle(axisPen, rect: Rectangle.Round(layout.plotArea));
    }

    /// <summary>
    /// Spaces GetUnitPrecision labels evenly from one pixel above the plot bottom up to the top,
    /// e.g. height 101 with 5 labels gives 25 px steps. The end labels take the exact Low and High,
    /// and the middle ones are interpolated. gridWidth is threaded through each DrawAxisLabel call.
    /// </summary>
    private int DrawTickLabels(Graphics graphics, Color color,
        RangeD yAxisRange, Font font, SIUnitBase displayUnit, int x, out float labelTextHeight)
    {
        var yAxisScaleStartHeight = layout.plotArea.Bottom - 1f;
        double yAxisScaleDelta = layout.plotArea.Height;
        labelTextHeight = graphics.MeasureString("0", font).Height;
        using var labelBrush = new SolidBrush(color);
        
        var gridWidth = 1.0;
        var numberOfLabels = GetUnitPrecision(displayUnit);
        var labelRects = new List<RectangleF>(numberOfLabels);
        
        if (numberOfLabels > 1 && yAxisScaleDelta > 1)
        {
            var lastLabel = numberOfLabels - 1;
            for (var yAxisSeparatorVerticalPosition = 0;
                 yAxisSeparatorVerticalPosition < numberOfLabels;
                 yAxisSeparatorVerticalPosition++)
            {
                var pixelPos = yAxisScaleStartHeight - (yAxisScaleDelta - 1) * yAxisSeparatorVerticalPosition /
                    lastLabel;

                var rangeValue = yAxisSeparatorVerticalPosition switch
                {
                    0 => yAxisRange.Low,
                    _ when yAxisSeparatorVerticalPosition == lastLabel => yAxisRange.High,
                    _ => yAxisRange.Low + (yAxisScaleStartHeight - pixelPos) * yAxisRange.Length /
                        (yAxisScaleDelta - 1)
                };
                
                gridWidth = DrawAxisLabel(graphics, font, displayUnit, x, rangeValue, pixelPos, labelRects,
                    labelBrush, gridWidth);
            }
        }
        
        // Pixel row of value 0. A short line half gridWidth wide marks it unless it overlaps a
        // label or falls outside the plot.
        var referenceLinePos = yAxisScaleStartHeight - (0 - yAxisRange.Low) * (yAxisScaleDelta - 1) / yAxisRange.Length;
        var referenceLineArea = new RectangleF(x, (float)referenceLinePos, (float)(gridWidth / 2), 1f);
        var overlapsLabel = labelRects.Any(labelRect => labelRect.IntersectsWith(referenceLineArea));
        var visibleRange = new RangeD(yAxisScaleStartHeight - yAxisScaleDelta, yAxisScaleStartHeight);
        
        if (!overlapsLabel && visibleRange.Includes(referenceLineArea.Y))
        {
            using var linePen = new Pen(color);
            graphics.SafeDrawLine(
                linePen,
                new PointF(referenceLineArea.X, referenceLineArea.Y),
                new PointF(referenceLineArea.Right, referenceLineArea.Y));
        }
        
        // Returns the larger of the rounded-up grid width and 40 px per active channel in this
        // unit plus one, e.g. 120 for two channels. The second value is 0 when no channel uses the
        // unit.
        var max = (int)Math.Ceiling(gridWidth);
        var unitShown = channels
            .SparseSelect(channel => channel?.YAxisUnits)
            .WhereNotNull()
            .Any(unit => unit == displayUnit);
        const int labelHeight = 8 * 5;
        var twoLabelsHigh = unitShown
            ? labelHeight * (channels.SparseCount(channel =>
                channel?.Active == true && channel.YAxisUnits == displayUnit) + 1)
            : 0;
        var maxWidth = Math.Max(max, twoLabelsHigh);
        
        return maxWidth;
    }

    private void DrawAxisTitles(Graphics graphics)
    {
        // Right-aligns the x title at the plot bottom; the y title goes at x = 2, halfway down the
        // space above the plot.
        graphics.DrawString(
            XAxisTitle,
            axisFont2,
            Brushes.Black,
            Width - graphics.MeasureString(XAxisTitle, axisFont2).Width,
            layout.plotArea.Y + layout.plotArea.Height);
        graphics.DrawString(
            YAxisTitle,
            axisFont2,
            Brushes.Black,
            2,
            layout.plotArea.Y / 2);
    }

    private void DrawTitle(Graphics graphics)
    {
        // Centres the title horizontally and places it half a text height from the top.
        var titleWidth = Width / 2;
        int titleY;
        var stringSize = graphics.MeasureString(Title, boldFont);
        var titleX = titleWidth - (int)(stringSize.Width / 2);
        stringSize = graphics.MeasureString(Title, boldFont);
        titleY = (int)(stringSize.Height * 0.5);

        graphics.DrawString(Title, boldFont, Brushes.Black, (float)titleX, titleY);
    }

    private void DrawMarkerGeometry(Graphics graphics)
    {
        // Returns early when no channel exists. Otherwise it renders user markers against the
        // current mouse position in client coordinates.
        var axis = new Axis(RangeX, XAxisDisplayUnit);
        var visibleChannels = channels.SparseValuesWithoutIndexes.WhereNotNull();
        
        if (!visibleChannels.Any()) return;
        
        new MarkerGeometry(
            userMarkers,
            axis,
            visibleChannels,
            layout.plotArea,
            graphics,
            PointToClient(MousePosition),
            activeMarker).Render();
    }

    /// <summary>
    /// Linear map, e.g. plot X 50 and width 400 with range 0..1000 give x 250 → 500.
    /// </summary>
    private double XPixelToValue(int x, RangeD rangeX)
    {
        return 1.0 / layout.plotArea.Width * (x - (double)layout.plotArea.X) * rangeX.Length +
               rangeX.Low;
    }

    private double YPixelToValue(int y, RangeD yAxisRange)
    {
        // Avoids dividing by zero when the plot has no height.
        if (layout.plotArea.Height == 0)
        {
            return yAxisRange.Low;
        }

        // Measured upward from the plot bottom, e.g. Bottom 300, Height 200, y 200 → fraction 0.5
        // → Low + Length / 2.
        double verticalPixelTick = layout.plotArea.Bottom - (double)y;
        var pixelTick =
            1.0 / layout.plotArea.Height * verticalPixelTick;
        return yAxisRange.Length * pixelTick + yAxisRange.Low;
    }
}
