/*
 * Part of the FFT line graph control that maps frequencies to pixel positions, handles wheel
 * zooming and draws the marker, harmonic-indicator, border and axis-label layers. Frequencies
 * become x positions by dividing by RangeX.High and scaling by gsv.Canvas.Width from its left
 * edge, so zoom changes to RangeX show up in every drawing method here. The zoom handlers change
 * RangeX.High or the vertical display range and then drop cached signal geometry. The harmonic
 * indicators read each channel's SignalLinePoints, which ResetAllChannelLines clears, and they
 * record their boxes in grd through SetMarkerRect.
 */
using MelnoZa.Common;
using MelnoZa.Common.Controls;
using MelnoZa.Common.Loading;
using MelnoZa.Common.Saving;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Collections.Generic;
using Velbebex.Collections.Generic.SparseArrayTools;
using BrivaVik;
using BrivaVik.Ranges;
using BrivaVik.Units;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Font = System.Drawing.Font;
using Pen = System.Drawing.Pen;
using static MelnoZa.Common.GraphicsExtensionMethods;
using static MelnoZa.Common.Controls.ColoredGraphLineStyles;
using static MelnoZa.Common.ScopeChannelIndex;

namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph
{
    public partial class FftLineGraph : Control, IPrintable, ISavable, ILoadable
    {
        /// <summary>
        /// Returns the data index where the x axis ends. FrequencyBase units use RangeX.Length;
        /// other units convert RangeX.High from RPM to Hz first. Past the data's own RangeX.High
        /// the result is clamped to Data.Length, and Data must be non-null.
        /// </summary>
        int GetXAxisPoint(FftLineGraphChannel channel)
        {
            var xLineEndX = channel.XAxisUnits is FrequencyBase ? RangeX.Length : FrequencyUnitConverter.RpmToHz(RangeX.High, channel.XAxisUnits);

            if (xLineEndX <= channel.Data!.RangeX.High)
            {
                return channel.Data!.ConvertX(xLineEndX);
            }

            return channel.Data!.Length;
        }

        void CreateDefaultMarkers()
        {
            // Replaces grh with two horizontal and two vertical markers plus a harmonic marker
            // showing 12 harmonics, all inactive at value 0. Inactive horizontal markers park at
            // Start and inactive vertical ones at End.
            grh = new UserDefinedMarkers
            {
                HorizontalMarkers =
                [
                    new()
                    {
                        Active = false,
                        Orientation = Orientation.Horizontal,
                        Value = 0,
                        InactivePosition = InactivePosition.Start
                    },
                    new()
                    {
                        Active = false,
                        Orientation = Orientation.Horizontal,
                        Value = 0,
                        InactivePosition = InactivePosition.Start
                    }
                ],
                VerticalMarkers =
                [
                    new()
                    {
                        Active = false,
                        Orientation = Orientation.Vertical,
                        Value = 0,
                        InactivePosition = InactivePosition.End
                    },
                    new()
                    {
                        Active = false,
                        Orientation = Orientation.Vertical,
                        Value = 0,
                        InactivePosition = InactivePosition.End
                    }
                ],
                HarmonicMarker = new HarmonicMarker
                {
                    Active = false,
                    Orientation = Orientation.Horizontal,
                    Value = 0,
                    DisplayHarmonics = 12
                }
            };
        }

        /// <summary>
        /// Uses index1's colour, dashed, unless gqx already holds a channel whose ChannelNumber
        /// equals index1, in which case index2's colour is used.
        /// </summary>
        GraphLineStyle GetGraphLineStyle(ScopeChannelIndex index1, ScopeChannelIndex index2)
        {
            GraphLineStyle graphLineStyle = GetLineStyle(index1) with { DashStyle = DashStyle.Dash };
            if (gqx.Keys.Any(channel => channel.ChannelNumber == (int)index1))
            {
                graphLineStyle = GetLineStyle(index2) with { DashStyle = DashStyle.Dash };
            }

            return graphLineStyle;
        }

        void SetDragging(bool dragging)
        {
            // Updates are suspended for as long as a drag lasts.
            UpdateAllowed = !dragging;
        }

        void ResetAllChannelLines()
        {
            // Clearing the points forces them to be rebuilt; until then DrawMarkerIndicators skips
            // these channels.
            gqw.ForEachSparseValue(channel =>
            {
                channel.SignalLinePoints = null;
            });
        }

        void Handle_Mouse_Leave(object? sender, EventArgs e)
        {
            // The leave event alone does not hide gre; the real cursor position must also lie
            // outside the client area.
            if (!ClientRectangle.Contains(PointToClient(Cursor.Position)))
            {
                gre.Hide();
            }
        }

        /// <summary>
        /// The x argument cancels out: highShift equals minus RangeX.Length / Canvas.Width * value.
        /// With length 1000 over 500 px and value 10, highShift is -20, so RangeX.High drops by 20.
        /// </summary>
        void ZoomHorizontally(int x, int value)
        {
            PointF CalculateHorizontalZoomPoint()
            {
                var pixelsPerHzX = (float)(RangeX.Length / gsv.Canvas.Width);
                var startX = x - gsv.AreaBorder.X;
                var endX = pixelsPerHzX * startX;
                var plotEndX = pixelsPerHzX * (startX + value);

                return new PointF(endX, plotEndX);
            }

            var point = CalculateHorizontalZoomPoint();
            var highShift = point.X - point.Y;

            var maxBounds = GetDisplayRangeLimit();
            var fftGraphHighThreshold = FrequencyUnitConverter.RpmToHz(RangeX.High + highShift, XAxisDisplayUnit);

            // The shift is applied only if the new high, converted to Hz, stays at least 1 and
            // below the display limit; the cache is invalidated either way.
            if (fftGraphHighThreshold < maxBounds.Length && fftGraphHighThreshold >= 1)
            {
                RangeX.High += highShift;
            }

            InvalidateAllSignalDrawCache();
        }

        void ZoomVertically(int value)
        {
            // Positive values scale the range length, so value 5 gives a factor of 1 + 5 * 0.02 =
            // 1.1. Other values scale only High.
            const double zoomRate = 0.02;

            RangeD WithMouseWheelDirection()
            {
                // gsp selects which display range, microphone or accelerometer, is zoomed.
                var displayRange = gsp ? CurrentMicDisplayRange : CurrentAccelDisplayRange;
                var newRange = new RangeD(displayRange);
                newRange.Length *= 1 + value * zoomRate;

                return newRange;
            }

            RangeD WithZoomInRatioCorrection()
            {
                var displayRange = gsp ? CurrentMicDisplayRange : CurrentAccelDisplayRange;
                var newRange = new RangeD(displayRange);
                // High is floored at FftGraphLowThreshold. For example, High 10 with value -5
                // becomes 9, unless the threshold is larger.
                newRange.High = Math.Max(displayRange.High * (1 + value * zoomRate), FftGraphLowThreshold());

                return newRange;
            }

            if (value > 0)
            {
                RangeD currentRangeOnWheel = WithMouseWheelDirection();
                SetVerticalDisplayRange(currentRangeOnWheel);
                return;
            }

            var ratioCorrectedRange = WithZoomInRatioCorrection();
            SetVerticalDisplayRange(ratioCorrectedRange);
        }

        double FftGraphLowThreshold()
        {
            // Takes the y-axis unit of the first channel that has data. With gsp set or no unit
            // found, the threshold falls back to 1.
            var siUnitBase = gqw.SparseSelect(channel => channel.Data?.YAxisUnits).WhereNotNull().FirstOrDefault();

            // once a channel is connected, parse out low threshold high value from unit
            if (!gsp && siUnitBase != null)
            {
                return GraphScales.GetFftGraphLowThreshold(siUnitBase);
            }

            return 1;
        }

        void DrawPointer(Graphics g, MarkerBoundBox marker)
        {
            // The x position is CentralFrequency / RangeX.High * width + left. Frequency 250 of
            // 1000 on an 800 px canvas starting at 50 gives 250. A zero RangeX.High yields
            // infinity or NaN, which is skipped below.
            var pointerPlotPosX = (float)(1d / RangeX.High * marker.CentralFrequency * gsv.Canvas.Width) + gsv.Canvas.Left;

            if (float.IsInfinity(pointerPlotPosX) || float.IsNaN(pointerPlotPosX))
            {
                return;
            }

            var arrowAboveYAxisByY = gsv.AreaBorder.Y - 10;

            using var pointerPen = new Pen(Color.FromArgb(30, Color.Black));
            // The faint line (alpha 30) runs from AreaBorder.Y to the plot bottom. The marker's
            // hit box becomes 40x40, starting 10 px left of the line and 20 px above AreaBorder.Y.
            g.DrawLine(pointerPen, pointerPlotPosX, arrowAboveYAxisByY + 10, pointerPlotPosX, gsv.AreaBorder.Bottom);
            marker.Rect = new((int)(pointerPlotPosX - 10), (int)(arrowAboveYAxisByY - 10), 40, 40);
        }

        void DrawMarkerIndicators(Graphics g, SparseArray<FftLineGraphChannel> lineGraph, BobbingHarmonicMarker harmonic)
        {
            var channel = GetPrimaryChannel();

            // Harmonics at or below 2, or beyond the primary channel's data range, get no
            // indicator.
            if (channel == null || channel.Data == null || harmonic.Frequency <= 2 || harmonic.Frequency > channel.Data.RangeX.High)
            {
                return;
            }

            var xCoordinate = GetFrequencyIndex(channel, harmonic.Frequency);
            // SignalLinePoints start at GetSignalLineStartIndex, so the frequency index is shifted
            // into that array. Out-of-range or missing points skip the indicator.
            var pointIndex = xCoordinate - GetSignalLineStartIndex(channel);

            if (pointIndex < 0 || channel.SignalLinePoints == null || pointIndex >= channel.SignalLinePoints.Length)
            {
                return;
            }

            var graphCoordX = channel.SignalLinePoints[pointIndex].X;

            float y = gsv.Canvas.Bottom;
            // Takes the highest trace (smallest Y) across all channels at this frequency, less
            // ColorRectSpacing, so the box sits above every line. It is then clamped to the canvas
            // top.
            lineGraph.ForEachSparseValue(lineChannel =>
            {
                var index = xCoordinate - GetSignalLineStartIndex(lineChannel);
                if (lineChannel.SignalLinePoints != null && index >= 0 && index < lineChannel.SignalLinePoints.Length)
                {
                    y = Math.Min(y, lineChannel.SignalLinePoints[index].Y - ColorRectSpacing);
                }
            });

            if (y < gsv.Canvas.Y)
            {
                y = gsv.Canvas.Y;
            }

            // The box is offset 4 px up and left of the point, and the harmonic's code is written
            // to its right.
            Rectangle rect = new((int)graphCoordX - 4, (int)y - 4, MarkerSize, MarkerSize);

            SetMarkerRect(harmonic.Id, rect);

            using var brush = new SolidBrush(harmonic.Color);
            g.FillRectangle(brush, rect);
            g.DrawString(harmonic.Code, gqs, Brushes.Black, rect.X + MarkerSize, rect.Y);
        }

        void SetMarkerRect(Vibration? id, Rectangle drawRec)
        {
            // The where clause captures drawRec, and the query is enumerated lazily. Each stored
            // box that fully contains the rectangle moves it up by Height * ColorRectSpacing, and
            // later boxes are tested against the moved rectangle.
            foreach (var current in from current in grd.Values where current.Contains(drawRec) select current)
            {
                drawRec.Y -= (drawRec.Height * ColorRectSpacing);
            }

            // The final rectangle replaces any earlier one stored for the same id.
            grd[id] = drawRec;
        }

        void DrawFrequencies(Graphics g, SparseArray<FftLineGraphChannel> lineGraph)
        {
            // The first channel's marker collection is read while holding gqr. Only markers whose
            // Id is non-null and enabled are drawn.
            lock (gqr)
            {
                var markers = lineGraph.FirstSparseValue().RealTimeFrequencyMarkers.FrequencyMarkers.Values;

                foreach (var harmonic in markers)
                {
                    if (harmonic.Id != null && harmonic.Id.Enabled)
                    {
                        DrawMarkerIndicators(g, lineGraph, harmonic);
                    }
                }
            }
        }

        void DrawMarkerText(Graphics g, MarkerBoundBox marker)
        {
            var rect = marker.Rect;
            var text = marker.Marker;

            using var foreBrush = new SolidBrush(Color.Black);
            // MakeTransparentBackground must run after EstablishTextBounds, because it fills and
            // outlines marker.Rect as replaced there, not the 40x40 box from DrawPointer.
            EstablishTextBounds();
            MakeTransparentBackground();

            void EstablishTextBounds()
            {
                // The text is drawn at the rectangle's top-left corner, and the rectangle is then
                // reduced to the measured text size.
                Rectangle textArea = new(rect.X, rect.Y, (int)g.MeasureString(text, grf).Width, (int)g.MeasureString(text, grf).Height);
                g.DrawString(text, grf, foreBrush, rect.X, rect.Y);
                marker.Rect = textArea;
            }

            void MakeTransparentBackground()
            {
                // The fill uses alpha 150, and the outline uses the same pen as the graph border.
                using var backBrush = new SolidBrush(Color.FromArgb(150, Color.CornflowerBlue));
                g.FillRectangle(backBrush, marker.Rect);
                g.DrawRectangle(grc, marker.Rect);
            }
        }

        void DrawMarkers(Graphics g)
        {
            // Markers are drawn only when grl is set. The containment test uses the Rect left from
            // the previous paint.
            if (grl)
            {
                foreach (var marker in gqy)
                {
                    if (!ClientRectangle.Contains(marker.Rect))
                    {
                        continue;
                    }

                    // DrawPointer goes first because DrawMarkerText starts from the Rect it sets.
                    DrawPointer(g, marker);
                    DrawMarkerText(g, marker);
                }
            }
        }

        void DrawGraphBorder(Graphics g)
        {
            g.DrawRectangle(grc, Rectangle.Round(gsv.Canvas));
        }

        /// <summary>
        /// Labels are spaced evenly from the canvas bottom upward. With height 101, five labels and
        /// range 0..100, they fall every 25 px and read 0, 25, 50, 75 and 100. Nothing is labelled
        /// unless the height exceeds 1 and there are at least two labels. textSize returns the line
        /// height of "Ay".
        /// </summary>
        int CreateHorizontalSignalAxisLabels(Graphics g, Color color, RangeD yAxisRange, Font graphFont, SIUnitBase unit, int plotAreaPositionX, out float textSize)
        {
            var yAxisBottom = gsv.Canvas.Bottom - 1f;
            textSize = g.MeasureString("Ay", graphFont).Height;
            double yAxisHeight = gsv.Canvas.Height;

            using var labelBrush = new SolidBrush(color);
            double maxLabelWidth = 0;
            var labelCount = GetAxisLabelCount(unit);
            var labelBounds = new List<RectangleF>(labelCount);
            double yAxisCoordinate = 0;

            if (yAxisHeight > 1 && labelCount > 1)
            {
                var lastLabelIndex = labelCount - 1;

                for (var index = 0; index < labelCount; index++)
                {
                    yAxisCoordinate = yAxisBottom - (yAxisHeight - 1) * index / lastLabelIndex;

                    double labelValue;
                    // The end labels take Low and High directly instead of being interpolated.
                    if (index == 0)
                    {
                        labelValue = yAxisRange.Low;
                    }
                    else if (index == lastLabelIndex)
                    {
                        labelValue = yAxisRange.High;
                    }
                    else
                    {
                        labelValue = yAxisRange.Low + (yAxisBottom - yAxisCoordinate) * yAxisRange.Length / (yAxisHeight - 1);
                    }

                    maxLabelWidth = DrawAxisLabel(g, graphFont, unit, plotAreaPositionX, labelValue, yAxisCoordinate, labelBounds, labelBrush, maxLabelWidth);
                }
            }

            var zeroLineValue = 0d;
            // Maps value 0 onto the axis with the same scale as the labels. A short line half the
            // widest label long is drawn there only when it overlaps no label and lies inside the
            // plot's y span.
            yAxisCoordinate = yAxisBottom - (zeroLineValue - yAxisRange.Low) * (yAxisHeight - 1) / yAxisRange.Length;
            var zeroLineBounds = new RectangleF(plotAreaPositionX, (float)yAxisCoordinate, (float)(maxLabelWidth / 2), 1);
            var overlapsLabel = labelBounds.Any(bounds => bounds.IntersectsWith(zeroLineBounds));
            var plotRangeY = new RangeD(yAxisBottom - yAxisHeight, yAxisBottom);

            if (!overlapsLabel && plotRangeY.Includes((double)zeroLineBounds.Y))
            {
                using var zeroLinePen = new Pen(color);
                g.SafeDrawLine(zeroLinePen, new PointF(zeroLineBounds.X, zeroLineBounds.Y), new PointF(zeroLineBounds.Right, zeroLineBounds.Y));
            }

            var labelWidth = (int)Math.Ceiling(maxLabelWidth);
            // When any channel uses another unit, 10 px are reserved per channel whose unit
            // differs (channels without data count too), plus 10. The larger of this and the
            // rounded-up label width is returned.
            var otherUnitsSpacing = gqw.SparseSelect(channel => channel.Data?.YAxisUnits).WhereNotNull().Any(otherUnit => otherUnit != unit)
                ? 10 * (gqw.SparseCount(channel => channel.Data?.YAxisUnits != unit) + 1)
                : 0;

            return Math.Max(labelWidth, otherUnitsSpacing);
        }

        void DrawHorizontalSignalAxisTitle(Graphics g)
        {
            // grt is right-aligned against the control width just below the canvas, and gru is
            // drawn 5 px in at one fifth of Canvas.Y.
            g.DrawString(grt, gqt, Brushes.Black, Width - g.MeasureString(grt, gqt).Width, gsv.Canvas.Y + gsv.Canvas.Height);
            g.DrawString(gru, gqt, Brushes.Black, 5, gsv.Canvas.Y / 5);
        }
    }
}
