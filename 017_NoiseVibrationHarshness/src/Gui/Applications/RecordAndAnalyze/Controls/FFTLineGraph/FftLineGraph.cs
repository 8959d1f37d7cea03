using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Velbebex.Collections.Generic;
using MelnoZa.Common;
using MelnoZa.Common.Controls;
using MelnoZa.Common.Loading;
using MelnoZa.Common.Saving;
using NoiseVibrationHarshness.FrequencyMasks;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Vibrations;
using BrivaVik;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls.FFTLineGraph;

/// <summary>
/// FFT Line graph, Frequency on X-Axis, Has Vibration Markers
/// </summary>
public partial class FftLineGraph : Control, IPrintable, ISavable, ILoadable
{
    #region Private Methods

    /// <summary>
    /// Creates the channel for <paramref name="channelIndex"/> if it does not exist yet.
    /// </summary>
    /// <param name="channelIndex">index of the channel</param>
    private void EnsureChannel(ScopeChannelIndex channelIndex)
    {
        // Only creates a channel once; an existing channel keeps its line style and cached data.
        if (channels.HasNoSparseValueAtIndex((int)channelIndex))
        {
            GraphLineStyle lineStyle = ColoredGraphLineStyles.GetLineStyle(channelIndex);
            channels[(int)channelIndex] = new FftLineGraphChannel(lineStyle);
        }
    }

    /// <summary>
    /// Is used for serialization. It serializes the whole FrequencyMask property.
    /// </summary>
    /// <param name="entries"></param>
    private void StoreFrequencyMask(Dictionary<string, byte[]> entries)
    {
        // With no mask set, no entry is written, so the saved state simply lacks the FrequencyMask
        // key.
        if (FrequencyMask != null)
        {
            using MemoryStream mask = new MemoryStream();
            FrequencyMask.Save(mask);
            entries[nameof(FrequencyMask)] = mask.ToArray();
        }
    }

    /// <summary>
    /// Updates the horizontal layout of the graph when the width or the plot offset has changed.
    /// </summary>
    private void UpdateHorizontalLayout()
    {
        // hoverChannel and cachedLeftMargin hold the width and plot offset of the last layout.
        // Returning early keeps repeated calls from dropping every channel's cached line points.
        if (hoverChannel == Width && cachedLeftMargin == PlotOffset)
        {
            return;
        }
        hoverChannel = Width;

        cachedLeftMargin = PlotOffset;
        layout.outerBounds.X = PlotOffset;
        layout.outerBounds.Y = 19;
        // Leaves 20 px on the right, e.g. Width 500 and PlotOffset 60 give a 420 px wide frame.
        layout.outerBounds.Width = Width - (PlotOffset + 20);
        // The plot area starts one pixel left of and above the frame and is one pixel wider.
        layout.plotArea.X = layout.outerBounds.X - 1;
        layout.plotArea.Y = layout.outerBounds.Y - 1;
        layout.plotArea.Width = layout.outerBounds.Width + 1;

        // The legend's Y comes from outerBounds.Height as last set by UpdateVerticalLayout.
        legendBounds = new Rectangle(0, (int)layout.outerBounds.Height, Width, 20);
        // Point positions depend on the plot width, so every cached line must be rebuilt.
        InvalidateAllSignalDrawCache();
        Invalidate();
    }

    /// <summary>
    /// Calculates positions of the line graph
    /// </summary>
    /// <returns></returns>
    private Point[] CreateSamplePoints()
    {
        // Every point lies on the plot's bottom edge, spaced evenly, e.g. a 400 px width and 100
        // samples give 4 px steps.
        Point[] pointArray = new Point[_dataLength];
        float num = layout.plotArea.Width / _dataLength;
        for (int index = 0; index < _dataLength; ++index)
        {
            int x = (int)(layout.plotArea.X + index * num);
            int y = (int)((int)layout.plotArea.Y + layout.plotArea.Height);
            pointArray[index] = new Point(x, y);
        }
        return pointArray;
    }

    /// <summary>
    /// Updates the vertical layout of the graph when the height has changed.
    /// </summary>
    private void UpdateVerticalLayout()
    {
        // hoverIndex holds the height of the last layout; nothing is recomputed while it is
        // unchanged.
        if (hoverIndex == Height)
        {
            return;
        }
        hoverIndex = Height;
        // Reserves 40 px of the height, e.g. Height 300 gives a 260 px frame and a 261 px plot
        // area.
        layout.outerBounds.Height = Height - 40;
        layout.plotArea.Height = layout.outerBounds.Height + 1;
    }

    /// <summary>
    /// Method for initial loading of the Open File Dialog for static masks (*.csv).
    /// </summary>
    private void CreateFrequencyMaskOpenDialog()
    {
        // The CSV filter comes first, followed by the all-files filter.
        string filterCsv = Resources.FftLineGraphFrequencyMaskImportDialogFilterCsvFiles + AtfLoaderConstants.AllFilesFilter;

        frequencyMaskOpenDialog = new OpenFileDialog
        {
            CheckFileExists = true,
            Multiselect = false,
            DefaultExt = "*.csv",
            Filter = filterCsv,
            FilterIndex = 0,
            AddExtension = false,
            DereferenceLinks = true,
            InitialDirectory = string.Empty,
            RestoreDirectory = false,
            SupportMultiDottedExtensions = true,
            ShowHelp = false,
            Title = Resources.FftLineGraphFrequencyMaskImportDialogTitle
        };
    }

    /// <summary>
    /// Get the vibration corresponding to <paramref name="pointer"/>
    /// </summary>
    /// <returns>the vibration corresponding to <paramref name="pointer"/> </returns>
    private Vibration? HitTestVibration(Point pointer)
    {
        if (ActivateBoundBoxes)
        {
            // When bound boxes are active they are checked first, and the first box containing the
            // point wins.
            foreach (MarkerBoundBox markerBoundBox in boundBoxes)
            {
                Rectangle r = markerBoundBox.Rect;
                if (r.Contains(pointer))
                {
                    return markerBoundBox.Id;
                }
            }
        }

        foreach (KeyValuePair<Vibration, Rectangle> markerBoundBox in vibrationBounds)
        {
            Rectangle r = markerBoundBox.Value;
            if (r.Contains(pointer))
            {
                return markerBoundBox.Key;

            }
        }

        // Null when the point lies in no marker box.
        return null;
    }

    /// <summary>
    /// Rescales from Range X to  bounding box in Range Y
    /// </summary>
    /// <param name="graphics"></param>
    /// <param name="indexX"></param>
    /// <param name="valueY"></param>
    /// <param name="pixPerStepX"></param>
    /// <param name="brush"></param>
    /// <param name="rangeY"></param>
    private void FillSampleRectangle(Graphics graphics, int indexX, float valueY, float pixPerStepX, Brush brush, RangeD rangeY)
    {
        RectangleF boundingBox = GetSampleRectangle(indexX, pixPerStepX, valueY, rangeY);
        graphics.FillRectangle(brush, boundingBox);
    }

    /// <summary>
    /// Rescales from Range X to bounding box in Range Y
    /// </summary>
    /// <param name="indexX"></param>
    /// <param name="pixPerStepX"></param>
    /// <param name="valueY"></param>
    /// <param name="rangeY"></param>
    /// <returns></returns>
    private RectangleF GetSampleRectangle(int indexX, float pixPerStepX, float valueY, RangeD rangeY)
    {
        // The bar height is the value's share of rangeY.High, e.g. a value of 50 with High 100 on
        // a 200 px plot gives 100 px.
        double pixTall = valueY / rangeY.High * layout.plotArea.Height;
        double left = layout.outerBounds.X + indexX * pixPerStepX;
        // Bars grow upwards from the bottom, so the top is moved up by the bar height.
        double top = Height - layout.plotArea.Y - pixTall;
        return new RectangleF((float)left, (float)top, pixPerStepX, (float)pixTall);
    }

    /// <summary>
    /// Draw Line Graph
    /// </summary>
    /// <param name="graphics"></param>
    /// <param name="channel"></param>
    private void DrawChannel(Graphics graphics, FftLineGraphChannel channel)
    {

        SignalF? signal = channel.Data;

        // In line mode the whole channel is drawn as a line; otherwise bars are drawn only when
        // the signal covers RangeX.High, and nothing is drawn if it does not.
        if (DrawLine)
        {
            DrawLineSeries(graphics, channel, channel.GraphLineStyle);

        }
        else if (signal != null && signal.Data != null && signal.RangeX.Includes(RangeX.High))
        {
            int dataSetLength = signal.ConvertX(RangeX.High);
            // One bar per sample across the full width, e.g. 400 px and 200 samples give 2 px
            // bars.
            float pixPerStepXF = layout.plotArea.Width / dataSetLength;

            for (int indexX = 0; indexX < dataSetLength; ++indexX)
                FillSampleRectangle(graphics, indexX, signal.Data[indexX], pixPerStepXF, channel.Brush, channel.RangeY);
        }
    }

    /// <summary>
    /// Draws the data of the channel as a connected line.
    /// </summary>
    private void DrawLineSeries(Graphics graphics, FftLineGraphChannel channel, GraphLineStyle lineStyle)
    {
        // Points are built lazily and kept until the channel marks them outdated.
        if (channel.SignalLinePoints == null)
            channel.SignalLinePoints = BuildSignalPoints(channel);

        // DrawLines needs at least two points, so empty or single-point data is skipped.
        if (channel.SignalLinePoints == null || channel.SignalLinePoints.Length <= 1)
            return;

        using Pen pen = new Pen(lineStyle.Color)
        {
            DashStyle = lineStyle.DashStyle
        };
        pen.Width = lineStyle.LineWidthIn2dFrequencyGraph;

        // Backup current smoothing mode and clipping region...
        SmoothingMode smoothingMode = graphics.SmoothingMode;
        graphics.SmoothingMode = SmoothingMode.None;
        using Region clip = graphics.Clip;
        using Region oldRegion = clip.Clone();

        try
        {
            // ...limit drawing to the plot area...
            RectangleF clipRect = layout.plotArea;
            // One extra pixel of height keeps a line lying on the bottom edge from being clipped
            // away.
            clipRect.Height = layout.plotArea.Height + 1;
            clip.Intersect(clipRect);
            graphics.Clip = clip;

            // ...render the line.
            graphics.DrawLines(pen, channel.SignalLinePoints);
        }
        finally
        {
            // ...restore previous state.
            graphics.Clip = oldRegion;
            graphics.SmoothingMode = smoothingMode;
        }
    }


    /// <summary>
    /// Calculates the active part of the original data. 
    /// If the data is a FFT start logging at the lowest XRangeValue and stop, when the highest ranges value is reached.
    /// With this method it is possible to see a exact part of the data. 
    /// Used for viewing the FFT of a vibration and all its harmonics and sidebands.
    /// </summary>
    /// <param name="channel"> channel witch data must be selected for display</param>
    /// <returns>Points for the graph. </returns>
    private PointF[]? BuildSignalPoints(FftLineGraphChannel channel)
    {
        PointF[]? result = null;

        if (channel.Data != null)
        {
            // The count starts at the first sample inside RangeX, so later samples are dropped
            // once dataIndex reaches the data length.
            int length = GetSampleCount(channel);
            if (length != 0)
            {
                RangeD rangeY = channel.RangeY;
                List<PointF> points = new List<PointF>(length);
                int index = GetStartIndex(channel);
                double pixelStep = GetPixelsPerSample(length);
                // Maps a value linearly from rangeY to 0..1, which is then scaled to the plot
                // height.
                double scale = 1.0 / rangeY.Length;

                for (int i = 0; i < length; ++i)
                {
                    int dataIndex = i + index;

                    if (dataIndex < channel.Data.Length)
                    {
                        if (channel.Data.Data != null)
                        {
                            double x = layout.plotArea.X + i * pixelStep;
                            double yRaw = channel.Data.Data[dataIndex];
                            double scaled = scale * (yRaw - rangeY.Low);

                            // Screen Y grows downwards, e.g. range 0..100, value 25, height 200
                            // and bottom 220 give y = 170.
                            double y = layout.plotArea.Bottom - (layout.plotArea.Height * scaled);

                            // Optional safety:
                            y = Math.Max(Math.Min(y, 1000000.0), -1000000.0);

                            points.Add(new PointF((float)x, (float)y));
                        }
                    }
                }
                result = points.ToArray();
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the index of the first value inside the range 
    /// </summary>
    /// <param name="channel">channel with range and data</param>
    /// <returns>index of the first value inside the range </returns>
    private int GetStartIndex(FftLineGraphChannel channel)
    {
        // Falls back to the first sample when the data does not reach RangeX.Low.
        if (channel.Data == null || !channel.Data.RangeX.Includes(RangeX.Low))
            return 0;
        else
            return channel.Data.ConvertX(RangeX.Low);
    }

    /// <summary>
    /// Calculates the width between following points in the Graph 
    /// </summary>
    /// <param name="num">the number of points </param>
    /// <returns>width of the steps</returns>
    private double GetPixelsPerSample(int num)
    {
        return layout.plotArea.Width / (double)num;
    }

    /// <summary>
    /// Calculates the number of values must be plotted. 
    /// Can be less than the number of data points, if the data is a FFT.  
    /// </summary>
    /// <param name="channel"></param>
    /// <returns></returns>
    private int GetSampleCount(FftLineGraphChannel channel)
    {
        int result = 0;
        if (channel.Data != null)
        {
            // Frequency axes use the range length directly; other axis units have RangeX.High
            // converted from rpm to Hz.
            double length = (channel.XAxisUnits is FrequencyBase) ? RangeX.Length : FrequencyUnitConverter.RpmToHz(RangeX.High, channel.XAxisUnits);
            // Past the end of the data, all samples are used.
            result = (length <= channel.Data.RangeX.High) ? channel.Data.ConvertX(length) : channel.Data.Length;
        }
        return result;
    }

    /// <summary>
    /// Sets up the settings for each Marker of this FFT Graph.
    /// </summary>
    private void CreateDefaultMarkers()
    {
        // All markers start inactive; horizontal ones rest at the start and vertical ones at the
        // end.
        userMarkers = new UserDefinedMarkers
        {
            HorizontalMarkers =
            [
                new Marker
                {
                    Active = false,
                    Orientation = Orientation.Horizontal,
                    Value = 1,
                    InactivePosition = InactivePosition.Start
                },
                new Marker
                {
                    Active = false,
                    Orientation = Orientation.Horizontal,
                    Value = 1,
                    InactivePosition = InactivePosition.Start
                }
            ],
            VerticalMarkers =
            [
                new Marker
                {
                    Active = false,
                    Orientation = Orientation.Vertical,
                    Value = 1,
                    InactivePosition = InactivePosition.End
                },
                new Marker
                {
                    Active = false,
                    Orientation = Orientation.Vertical,
                    Value = 1,
                    InactivePosition = InactivePosition.End
                }
            ],
            HarmonicMarker = new HarmonicMarker
            {
                Active = false,
                Orientation = Orientation.Horizontal,
                Value = 1,
                DisplayHarmonics = 4
            }
        };
    }

    /// <summary>
    /// Get the color of a signal graph from its channel (index)
    /// </summary>
    /// <remarks>
    /// If another graph already uses the line style of that channel then the line style of the friend channel is used.
    /// </remarks>
    /// <returns>line style (color) for a channel</returns>
    private GraphLineStyle GetChannelLineStyle(ScopeChannelIndex channelIndex, ScopeChannelIndex friendChannelIndex)
    {
        // use channel mapping table to get color for line graph.
        GraphLineStyle graphLineStyle = ColoredGraphLineStyles.GetLineStyle(channelIndex) with { DashStyle = DashStyle.Dot };

        // If another graph already uses this style, the friend channel's style is taken instead.
        if (channelStates.Any(pair => pair.Key.GraphLineStyle.Equals(graphLineStyle)))
        {
            graphLineStyle = ColoredGraphLineStyles.GetLineStyle(friendChannelIndex) with { DashStyle = DashStyle.Dot };
        }

        return graphLineStyle;
    }

    /// <summary>
    /// Convenience method
    /// </summary>
    /// <param name="value"></param>
    private void SetUpdateAllowed(bool value)
    {
        UpdateAllowed = value ? false : true;
    }

    /// <summary>
    /// Invalidates all the current visible signal caches.
    /// </summary>
    private void ClearAllChannelCaches()
    {
        // Force draw-cache to be updated
        channels.SparseValuesWithoutIndexes.WhereNotNull().ForEach(p => p.MarkSignalLinePointsAsOutdated());
    }

    /// <summary>
    /// Event handler for FftLineGraph leave event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void HideToolTipWhenCursorLeaves(object? sender, EventArgs e)
    {
        // Leave can be raised while the cursor is still over the control's area, so the tooltip is
        // hidden only once the cursor is really outside.
        if (!ClientRectangle.Contains(PointToClient(Cursor.Position)))
        {
            ((Control)toolTip).Hide();
        }
    }

    #endregion
}
