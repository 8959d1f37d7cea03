/*
 * Turns marker state for an FFT line graph into pixel geometry (lines, handles and text labels)
 * and then paints it with GDI+. The constructor does all the geometry work once: it maps marker
 * values from axis units into the graph rectangle, pairs the two horizontal and two vertical
 * markers for difference readouts, and builds harmonic lines, handles and labels from the mouse
 * position and the selected marker. Render then draws the stored collections in a fixed order. The
 * Graphics passed in is kept for the object's lifetime, because label placement measures text with
 * it before anything is drawn.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MelnoZa.Common;
using Velbebex.Collections.Generic;
using BrivaVik.Ranges;
using Velbebex.Automotive.DSP;
using BrivaVik.Units;
using BrivaVik.Signals;

namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph
{
    /// <summary>
    /// Each instance is built for one paint pass: the geometry is fixed by the constructor
    /// arguments, so a new instance is needed whenever markers, axes, the graph area or the mouse
    /// position change.
    /// </summary>
    public class MarkerGeometry
    {
        /// <summary>
        /// The pens, brushes and font are static, so every instance shares the same GDI+ objects.
        /// </summary>
        private static readonly Pen HandleBorderPen = new Pen(Color.Gray);
        private static readonly Brush HandleFillBrush = new SolidBrush(Color.LimeGreen);
        private static readonly Brush HarmonicHandleFillBrush = new SolidBrush(Color.Chartreuse);
        private static readonly Pen DifferenceLinePen = new Pen(Color.Fuchsia, 2);
        private static readonly Brush DifferenceLineBrush = new SolidBrush(Color.Fuchsia);
        private static readonly Pen HorizontalMarkerPen = new Pen(Color.Gray);
        private static readonly Pen VerticalMarkerPen = new Pen(Color.Gray);
        private static readonly Pen HarmonicMarkerPen = new Pen(Color.Chartreuse);
        /// <summary>
        /// Both label measuring and label drawing use this monospaced 10-point font, so text
        /// placement stays consistent with what is rendered.
        /// </summary>
        private static readonly Font LabelFont = new Font(FontFamily.GenericMonospace, 10);
        private static readonly Brush LabelBrush = new SolidBrush(Color.Black);

        public MarkerGeometry(UserDefinedMarkers markers, Axis xAxis, IEnumerable<FftLineGraphChannel> yChannels, RectangleF graphArea, Graphics graphics, Point mousePosition, Marker selectedMarker)
        {
            // Graphics must be assigned before any label-building overload runs, because those
            // overloads call Graphics.MeasureString to choose anchors.
            Graphics = graphics;
            // This is a deferred LINQ query, so each yAxes.First() call enumerates yChannels again
            // and creates a new Axis; an empty channel sequence makes First throw
            // InvalidOperationException.
            var yAxes = yChannels.Select(a => new Axis(a.RangeY, (UnitBase)a.YAxisUnits));
            // The indexers need at least two horizontal and two vertical markers; these pairs feed
            // the difference lines and the paired labels.
            var horizontalMarkers = Tuple.Create<Marker, Marker>(markers.HorizontalMarkers[0], markers.HorizontalMarkers[1]);
            var verticalMarkers = Tuple.Create<Marker, Marker>(markers.VerticalMarkers[0], markers.VerticalMarkers[1]);
            // Horizontal markers are mapped on the X axis, while vertical markers are mapped only
            // on the first Y axis, even when several channels are shown.
            HorizontalMarkerLines = markers.HorizontalMarkers.Select(a => ForAxis(a, graphArea, xAxis)).WhereNotNull();
            VerticalMarkerLines = markers.VerticalMarkers.Select(a => ForAxis(a, graphArea, yAxes.First())).WhereNotNull();
            // The mouse position and selected marker decide which harmonic counts as dragged, and
            // a dragged harmonic can have its line top capped.
            HarmonicMarkerLines = ForAxis(markers.HarmonicMarker, graphArea, xAxis, mousePosition, selectedMarker);
            DifferenceMarkerLines = new LineF[]
            {
                ForAxisDifference(horizontalMarkers, graphArea, xAxis),
                ForAxisDifference(verticalMarkers, graphArea, yAxes.First()),
            }.WhereNotNull();
            // The overloads named ForAxis and ForAxisDifference differ only in parameter types and
            // order, so swapping graphArea and the axis argument selects a different method.
            HorizontalMarkerHandles = ForAxis(markers.HorizontalMarkers, xAxis, graphArea);
            VerticalMarkerHandles = ForAxis(markers.VerticalMarkers, yAxes.First(), graphArea);
            HarmonicMarkerHandles = ForAxis(markers.HarmonicMarker, xAxis, graphArea);
            // Returns a pair of labels; when both markers are active they are the low and high
            // readouts, and otherwise each may be null.
            var horizontalLabels = ForAxis(horizontalMarkers, graphArea, xAxis, yChannels);
            var verticalLabels = ForAxisDifference(verticalMarkers, graphArea, yAxes);
            // These single labels hold the "∆@" difference text and are null when a difference
            // line cannot be built.
            var horizontalDifference = ForAxisDifference(horizontalMarkers, xAxis, graphArea);
            var verticalDifference = ForAxisDifference(verticalMarkers, yAxes, graphArea);
            var harmonicLabels = ForAxis(markers.HarmonicMarker, xAxis, graphArea, mousePosition, selectedMarker);
            // Labels are gathered into one sequence, with nulls from inactive markers removed, so
            // Render needs no null checks.
            MarkerLabels = new MarkerLabel[]
            {
                horizontalLabels.Item1,
                horizontalLabels.Item2,
                verticalLabels.Item1,
                verticalLabels.Item2,
                horizontalDifference,
                verticalDifference,
            }.Concat(harmonicLabels).WhereNotNull();
        }

        public IEnumerable<LineF> HorizontalMarkerLines { get; private set; }
        public IEnumerable<LineF> VerticalMarkerLines { get; private set; }
        public IEnumerable<LineF> HarmonicMarkerLines { get; private set; }
        public IEnumerable<LineF> DifferenceMarkerLines { get; private set; }
        public IEnumerable<RectangleF> HorizontalMarkerHandles { get; private set; }
        public IEnumerable<RectangleF> VerticalMarkerHandles { get; private set; }
        /// <summary>
        /// Each tuple pairs a harmonic number with its handle rectangle; Render does not use the
        /// number.
        /// </summary>
        public IEnumerable<Tuple<int, RectangleF>> HarmonicMarkerHandles { get; private set; }
        public IEnumerable<MarkerLabel> MarkerLabels { get; private set; }

        private Graphics Graphics { get; set; }

        /// <summary>
        /// Drawing order matters because later drawing covers earlier drawing: marker lines come
        /// first, then difference lines with their end squares, then handles, and text labels last
        /// so they stay readable on top.
        /// </summary>
        public void Render()
        {
            foreach (var line in HorizontalMarkerLines)
                RenderLine(line, HorizontalMarkerPen);
            foreach (var line in VerticalMarkerLines)
                RenderLine(line, VerticalMarkerPen);
            foreach (var line in HarmonicMarkerLines)
                RenderLine(line, HarmonicMarkerPen);
            foreach (var line in DifferenceMarkerLines)
                RenderDifferenceLine(line, DifferenceLinePen, DifferenceLineBrush);
            foreach (var square in HorizontalMarkerHandles)
                RenderHandle(square, HandleBorderPen, HandleFillBrush);
            foreach (var square in VerticalMarkerHandles)
                RenderHandle(square, HandleBorderPen, HandleFillBrush);
            foreach (var (harmonicNumber, square) in HarmonicMarkerHandles)
                RenderHandle(square, HandleBorderPen, HarmonicHandleFillBrush);
            foreach (var label in MarkerLabels)
                RenderLabel(label, LabelBrush);
        }

        /// <summary>
        /// Returns 42 for any graph area; callers use it as the offset below graphArea.Top where
        /// harmonic line tops begin.
        /// </summary>
        private static float HarmonicHandleWidth(RectangleF graphArea) => 12.0f + 30;

        /// <summary>
        /// Leaves a band of 10% of the graph height above the bottom edge; with a height of 400 the
        /// band is 40 pixels.
        /// </summary>
        private static float HarmonicHandleHeight(RectangleF graphArea) => 0.1f * graphArea.Height;

        /// <summary>
        /// Counts how many 1.875-pixel steps (2 − 1/8) fit between the 42-pixel top offset and the
        /// bottom band. Example: Top 0 and Height 400 give (400 − 40 − 42) / 1.875 = 169.6,
        /// truncated to 169.
        /// </summary>
        private static int HarmonicHandleCount(RectangleF graphArea) => (int)((graphArea.Bottom - HarmonicHandleHeight(graphArea) - (graphArea.Top + HarmonicHandleWidth(graphArea))) / (2f - 1f / 8f));

        /// <summary>
        /// Returns null for a marker that is inactive on the given axis, so callers drop it through
        /// WhereNotNull.
        /// </summary>
        private static LineF? ForAxis(Marker marker, RectangleF graphArea, Axis xAxis)
        {
            if (!marker.IsActiveOnAxis(xAxis))
                return null;
            // A horizontal-orientation marker holds an X value and is drawn as a vertical line
            // from the bottom to the top of the graph area.
            if (marker.Orientation == Orientation.Horizontal)
            {
                double mappedValue = xAxis.Range.MappingToRange(graphArea.XAxisRange().ToRangeD()).Invoke(marker.ValueInUnits(xAxis.Units));
                float graphX = (float)mappedValue;
                return new LineF(new PointF(graphX, graphArea.Bottom), new PointF(graphX, graphArea.Top));
            }
            else
            {
                // The other orientation holds a Y value and is drawn as a full-width horizontal
                // line; it maps through MappingToReverseRange over the Y pixel range, while the X
                // case uses MappingToRange.
                double mappedValue = xAxis.Range.MappingToReverseRange(graphArea.YAxisRange().ToRangeD()).Invoke(marker.ValueInUnits(xAxis.Units));
                float graphY = (float)mappedValue;
                return new LineF(new PointF(graphArea.Left, graphY), new PointF(graphArea.Right, graphY));
            }
        }

        /// <summary>
        /// Builds one vertical line per active harmonic, rising from the graph bottom. Each line
        /// top steps down by 1.875 pixels per harmonic number, so the handles above the lines form
        /// a staircase.
        /// </summary>
        private static IEnumerable<LineF> ForAxis(HarmonicMarker marker, RectangleF graphArea, Axis axis, Point mousePosition, Marker selectedMarker)
        {
            float handleTop = HarmonicHandleWidth(graphArea);
            int handleCount = HarmonicHandleCount(graphArea);
            var dragging = HarmonicMarkerDragging(marker, graphArea, axis, mousePosition, selectedMarker);
            return marker.ActiveHarmonicsOnAxis(axis).Select(harmonicAmplitude =>
            {
                int harmonicNumber = harmonicAmplitude.Item1;
                float mappedValue = (float)axis.Range.MappingToRange(graphArea.XAxisRange().ToRangeD()).Invoke(harmonicAmplitude.Item2);
                // The step index is capped at handleCount. Example: harmonic 3 with Top 0 gives 0
                // + 42 + 2 × 1.875 = 45.75.
                float graphTopY = graphArea.Top + handleTop + Math.Min(harmonicNumber - 1, handleCount) * (2f - 1f / 8f);
                // Tuple.Equals compares items, so the harmonic that matches the dragged tuple is
                // found by value. Its top is capped at step handleCount − 1, so it never ends
                // lower than that step.
                return new LineF(new PointF(mappedValue, graphArea.Bottom), new PointF(mappedValue, harmonicAmplitude.Equals(dragging) ? Math.Min(graphTopY,
                    graphArea.Top + handleTop + (handleCount - 1) * (2f - 1f / 8f)) : graphTopY));
            });
        }

        /// <summary>
        /// Returns the harmonic being dragged, or null. When this marker is selected, the first
        /// active harmonic is returned (null if there are none). When another marker is selected,
        /// the result is null. Otherwise the mouse must be hovering in the band below the last step
        /// and within 10 pixels of a harmonic line.
        /// </summary>
        private static Tuple<int, double>? HarmonicMarkerDragging(HarmonicMarker marker, RectangleF graphArea, Axis axis, Point mousePosition, Marker currentlySelectedMarker)
        {
            float handleTop = HarmonicHandleWidth(graphArea);
            float handleBottom = HarmonicHandleHeight(graphArea);
            if (marker.Equals(currentlySelectedMarker))
                return marker.ActiveHarmonicsOnAxis(axis).FirstOrDefault();
            if (currentlySelectedMarker is not null)
                return null;
            // This is HarmonicHandleCount + 1, so the hover band starts at step handleCount.
            // Example: 169 steps give a band from 42 + 169 × 1.875 = 358.875 down to the bottom at
            // 400.
            int handleIndex = (int)((graphArea.Bottom - handleBottom - (graphArea.Top + handleTop)) / (2f - 1f / 8f)) + 1;
            var handleRange = new RangeD(graphArea.Top + handleTop + (handleIndex - 1) * (2f - 1f / 8f), graphArea.Bottom);
            var harmonicList = marker.ActiveHarmonicsOnAxis(axis);
            if (!harmonicList.Any())
                return null;
            // The mouse X is converted from pixels back into axis units, so the nearest harmonic
            // can be chosen by value rather than by pixel distance.
            double mouseValue = graphArea.XAxisRange().ToRangeD().MappingToRange(axis.Range).Invoke(mousePosition.X);
            if (!handleRange.Includes(mousePosition.Y))
                return null;
            // ElementAtMin picks the harmonic whose value is closest to the mouse. That choice is
            // then checked again in pixel space against the 10-pixel tolerance.
            var nearestHarmonic = harmonicList.ElementAtMin(a => Math.Abs(a.Item2 - mouseValue));
            if (Math.Abs(axis.Range.MappingToRange(graphArea.XAxisRange().ToRangeD()).Invoke(nearestHarmonic.Item2) - mousePosition.X) < 10)
                return nearestHarmonic;
            return null;
        }

        /// <summary>
        /// Builds the connector between a pair of markers. Mixed orientations throw
        /// ArgumentException, and the result is null unless both markers are active on the axis.
        /// </summary>
        private static LineF? ForAxisDifference(Tuple<Marker, Marker> markers, RectangleF graphArea, Axis xAxis)
        {
            if (markers.Item1.Orientation != markers.Item2.Orientation) throw new ArgumentException("The two difference markers must have the same orientation.", nameof(markers));
            if (!markers.Item1.IsActiveOnAxis(xAxis) || !markers.Item2.IsActiveOnAxis(xAxis))
                return null;
            if (markers.Item1.Orientation == Orientation.Horizontal)
            {
                double mappedValue1 = xAxis.Range.MappingToRange(graphArea.XAxisRange().ToRangeD()).Invoke(markers.Item1.ValueInUnits(xAxis.Units));
                float graphX1 = (float)mappedValue1;
                double mappedValue2 = xAxis.Range.MappingToRange(graphArea.XAxisRange().ToRangeD()).Invoke(markers.Item2.ValueInUnits(xAxis.Units));
                float graphX2 = (float)mappedValue2;
                return new LineF(new PointF(graphX1, graphArea.Top + 20), new PointF(graphX2, graphArea.Top + 20));
            }
            else
            {
                double mappedValue1 = xAxis.Range.MappingToReverseRange(graphArea.YAxisRange().ToRangeD()).Invoke(markers.Item1.ValueInUnits(xAxis.Units));
                float graphY1 = (float)mappedValue1;
                double mappedValue2 = xAxis.Range.MappingToReverseRange(graphArea.YAxisRange().ToRangeD()).Invoke(markers.Item2.ValueInUnits(xAxis.Units));
                float graphY2 = (float)mappedValue2;
                return new LineF(new PointF(graphArea.Right - 20, graphY1), new PointF(graphArea.Right - 20, graphY2));
            }
        }

        /// <summary>
        /// Builds a marker readout: the X value in axis units, then one line per Y unit type. The
        /// value is read from each active channel whose signal covers rawValue, at the sample index
        /// given by ConvertX(rawValue).
        /// </summary>
        private static string FormatDifference(double value, double rawValue, Axis axis, IEnumerable<FftLineGraphChannel> graphChannels)
        {
            var yAxisTopValue = graphChannels.Where(a => a is not null && a.YAxisUnits is not null && a.Data is not null && a.Active);
            var yAxisTop = yAxisTopValue
                .OrderBy(a => !AccelerationUnitConverter.IsAcceleration((UnitBase)a.YAxisUnits))
                .Where(a => ((Signal)a.Data).RangeX.Includes(rawValue))
                .Select(a => Tuple.Create(a, a.Data.Data[((Signal)a.Data).ConvertX(rawValue)]))
                .GroupBy(a => a.Item1.YAxisUnits.GetType())
                .Select(a => a.ElementAtMax(b => b.Item2))
                .Select(a => NumericFormatter.FormatValue(((UnitBase)a.Item1.YAxisUnits).Create((double)a.Item2)));
            var yAxisTopString = string.Join(Environment.NewLine, yAxisTop);
            var xUnits = NumericFormatter.FormatValue(axis.Units.Create(value));
            return xUnits + Environment.NewLine + yAxisTopString;
        }

        /// <summary>
        /// Maps one value from the first Y axis range into every Y axis range and formats each
        /// result in that axis's units. Distinct drops repeated strings, so axes that share a unit
        /// and range add only one line.
        /// </summary>
        private static string FormatDifference(double value, IEnumerable<Axis> yAxes)
        {
            RangeD fromRange = yAxes.First().Range;
            var yAxisTop = yAxes.OrderBy(a => !AccelerationUnitConverter.IsAcceleration(a.Units)).Select(a =>
            {
                double mappedValue = fromRange.MappingToRange(a.Range).Invoke(value);
                string yAxisTopString = NumericFormatter.FormatValue(a.Units.Create(mappedValue));
                return yAxisTopString;
            }).Distinct();
            return string.Join(Environment.NewLine, yAxisTop);
        }

        /// <summary>
        /// The "∆@" prefix marks the text as a difference; NumericFormatter.DifferenceString
        /// receives both endpoint values in the axis units.
        /// </summary>
        private static string FormatDifference(Tuple<double, double> values, Axis axis)
        {
            return $"∆@{NumericFormatter.DifferenceString(axis.Units.Create(values.Item1), axis.Units.Create(values.Item2))}";
        }

        /// <summary>
        /// Like the single-value Y formatter, this maps both endpoints from the first axis range
        /// into each axis range, emits one "∆@" line per distinct string, and puts acceleration
        /// units first.
        /// </summary>
        private static string FormatDifference(Tuple<double, double> values, IEnumerable<Axis> yAxes)
        {
            var yAxis = yAxes.First();
            var fromRange = yAxis.Range;
            var yAxisTop = yAxes.OrderBy(a => !AccelerationUnitConverter.IsAcceleration(a.Units)).Select(a =>
            {
                double mappedHighValue = fromRange.MappingToRange(a.Range).Invoke(values.Item1);
                double mappedLowValue = fromRange.MappingToRange(a.Range).Invoke(values.Item2);
                string yAxisTopString = $"∆@{NumericFormatter.DifferenceString(a.Units.Create(mappedHighValue), a.Units.Create(mappedLowValue))}";
                return yAxisTopString;
            }).Distinct();
            return string.Join(Environment.NewLine, yAxisTop);
        }

        /// <summary>
        /// Handle rectangles come from MarkerHandle; handles without an area are dropped.
        /// </summary>
        private static IEnumerable<RectangleF> ForAxis(IEnumerable<Marker> markers, Axis xAxis, RectangleF graphArea)
        {
            var handles = MarkerHandle.ForAxis(markers, xAxis);
            var result = handles.Select(handle => handle.HandleArea(xAxis, graphArea)).WhereNotNull();
            return result.Select(a => a);
        }

        /// <summary>
        /// Each harmonic handle is a 39×39 square starting at the graph bottom, so it sits below
        /// the plot, shifted 7 pixels left of the harmonic's mapped X position.
        /// </summary>
        private static IEnumerable<Tuple<int, RectangleF>> ForAxis(HarmonicMarker marker, Axis axis, RectangleF graphArea)
        {
            return marker.ActiveHarmonicsOnAxis(axis).Select(harmonicAmplitude =>
            {
                float valueMapped = (float)axis.Range.MappingToRange(graphArea.XAxisRange().ToRangeD()).Invoke(harmonicAmplitude.Item2);
                return Tuple.Create(harmonicAmplitude.Item1, new RectangleF(valueMapped - 7, graphArea.Bottom + 0, 39, 39));
            });
        }

        private void RenderLine(LineF line, Pen pen)
        {
            Graphics.SafeDrawLine(pen, line.Start, line.End);
        }

        private void RenderHandle(RectangleF square, Pen borderPen, Brush fillBrush)
        {
            // The border is drawn at the full rectangle. The fill is inset by one pixel at the
            // top-left and shrunk by one, so the border stays visible after the truncating int
            // casts.
            Graphics.SafeDrawRectangle(borderPen, square.ToRectangle());
            Graphics.SafeFillRectangle(fillBrush, new Rectangle((int)square.X + 1, (int)square.Y + 1, (int)square.Width - 1, (int)square.Height - 1));
        }

        private void RenderDifferenceLine(LineF line, Pen pen, Brush brush)
        {
            // Each end of the difference line gets a filled 23-pixel square centred on the
            // endpoint. The squares are drawn before the line, so the line passes over them.
            const float crossSize = 23;
            RectangleF crossStart = new(line.Start.X - crossSize / 2, line.Start.Y - crossSize / 2, crossSize, crossSize);
            RectangleF crossEnd = new(line.End.X - crossSize / 2, line.End.Y - crossSize / 2, crossSize, crossSize);
            Graphics.FillRectangle(brush, crossStart);
            Graphics.FillRectangle(brush, crossEnd);
            Graphics.DrawLine(pen, line.Start, line.End);
        }

        /// <summary>
        /// The anchor flags tell where the label's Position lies on the text box. With Left the
        /// text starts at Position, with Right it ends there, and with neither it is centred. Top
        /// and Bottom work the same way vertically.
        /// </summary>
        private void RenderLabel(MarkerLabel label, Brush brush)
        {
            var size = Graphics.MeasureString(label.Text, LabelFont);
            float width = size.Width;
            float height = size.Height;
            float centerPositionX;
            float centerPositionY;
            // Left is tested before Right, so a label carrying both flags is left-anchored.
            // Example: width 80 with Right at X = 300 draws from X = 220.
            if ((label.Anchor & AnchorStyles.Left) != 0)
                centerPositionX = label.Position.X;
            else if ((label.Anchor & AnchorStyles.Right) != 0)
                centerPositionX = label.Position.X - width;
            else
                centerPositionX = label.Position.X - width / 2;
            if ((label.Anchor & AnchorStyles.Top) != 0)
                centerPositionY = label.Position.Y;
            else if ((label.Anchor & AnchorStyles.Bottom) != 0)
                centerPositionY = label.Position.Y - height;
            else
                centerPositionY = label.Position.Y - height / 2;
            Graphics.DrawString(label.Text, LabelFont, brush, centerPositionX, centerPositionY);
        }

        private MarkerLabel? ForAxis(Marker marker, RectangleF graphArea, Axis xAxis, IEnumerable<FftLineGraphChannel> yChannels)
        {
            if (!marker.IsActiveOnAxis(xAxis))
                return null;
            string label = FormatDifference(marker.ValueInUnits(xAxis.Units), marker.Value, xAxis, yChannels);
            var stringSize = Graphics.MeasureString(label, LabelFont);
            float stringWidth = stringSize.Width;
            float mappedValue = (float)xAxis.Range.MappingToRange(graphArea.XAxisRange().ToRangeD()).Invoke(marker.ValueInUnits(xAxis.Units));
            return new(
                (((mappedValue + stringWidth > graphArea.Right) ? AnchorStyles.Right : AnchorStyles.Left) | AnchorStyles.Bottom),
                new PointF(mappedValue, graphArea.Top + 20),
                label);
        }

        /// <summary>
        /// Single Y-marker label, right-anchored at Right − 20 so the text ends at the difference
        /// connector. It hangs below the marker line unless its height would pass the graph bottom.
        /// </summary>
        private MarkerLabel? ForAxis(Marker marker, RectangleF graphArea, IEnumerable<Axis> yAxes)
        {
            RangeD fromRange = yAxes.First().Range;
            if (!marker.IsActiveOnAxis(yAxes.First()))
                return null;
            string label = FormatDifference(marker.ValueInUnits(yAxes.First().Units), yAxes);
            SizeF stringSize = Graphics.MeasureString(label, LabelFont);
            float stringHeight = stringSize.Height;
            double mappedValue = fromRange.MappingToReverseRange(graphArea.YAxisRange().ToRangeD()).Invoke(marker.ValueInUnits(yAxes.First().Units));
            float graphY = (float)mappedValue;
            return new(
                (((graphY + stringHeight > graphArea.Bottom) ? AnchorStyles.Bottom : AnchorStyles.Top) | AnchorStyles.Right),
                new PointF(graphArea.Right - 20, graphY),
                label);
        }

        /// <summary>
        /// Labels for the two X markers as a pair. If either marker is inactive, each marker is
        /// labelled on its own and either result may be null.
        /// </summary>
        private Tuple<MarkerLabel, MarkerLabel> ForAxis(Tuple<Marker, Marker> markers, RectangleF graphArea, Axis xAxis, IEnumerable<FftLineGraphChannel> yChannels)
        {
            if (markers.Item1.Orientation != markers.Item2.Orientation) throw new ArgumentException("The two difference markers must have the same orientation.", nameof(markers));
            var fromRange = xAxis.Range;
            if (!markers.Item1.IsActiveOnAxis(xAxis) || !markers.Item2.IsActiveOnAxis(xAxis))
                return Tuple.Create(ForAxis(markers.Item1, graphArea, xAxis, yChannels), ForAxis(markers.Item2, graphArea, xAxis, yChannels));
            // Low and high are sorted separately for the raw values (used to read channel samples)
            // and for the unit values (used for position and the X text), so each label gets a
            // matching pair.
            double valueLow = Math.Min(markers.Item1.Value, markers.Item2.Value);
            double valueHigh = Math.Max(markers.Item1.Value, markers.Item2.Value);
            double unitsLow = Math.Min(markers.Item1.ValueInUnits(xAxis.Units), markers.Item2.ValueInUnits(xAxis.Units));
            double unitsHigh = Math.Max(markers.Item1.ValueInUnits(xAxis.Units), markers.Item2.ValueInUnits(xAxis.Units));

            string label1 = FormatDifference(unitsLow, valueLow, xAxis, yChannels);
            string label2 = FormatDifference(unitsHigh, valueHigh, xAxis, yChannels);
            float label1Mapped = (float)fromRange.MappingToRange(graphArea.XAxisRange().ToRangeD()).Invoke(unitsLow);
            float label2Mapped = (float)fromRange.MappingToRange(graphArea.XAxisRange().ToRangeD()).Invoke(unitsHigh);
            var labelSize = Graphics.MeasureString(label1, LabelFont);
            float label1Width = labelSize.Width;
            var label2Size = Graphics.MeasureString(label2, LabelFont);
            float label2Width = label2Size.Width;
            // The labels spread away from each other: the low label sits to the left of its marker
            // unless that would cross the left edge, and the high label sits to the right unless
            // that would cross the right edge.
            return Tuple.Create(new MarkerLabel(
                    ((label1Mapped - label1Width < graphArea.Left) ? AnchorStyles.Left : AnchorStyles.Right) | AnchorStyles.Bottom,
                    new PointF(label1Mapped, graphArea.Top + 20),
                    label1), new MarkerLabel(
                    ((label2Mapped + label2Width > graphArea.Right) ? AnchorStyles.Right : AnchorStyles.Left) | AnchorStyles.Bottom,
                    new PointF(label2Mapped, graphArea.Top + 20),
                    label2));
        }

        /// <summary>
        /// Paired labels for the two Y markers, positioned like the single Y labels. The low
        /// value's label defaults to Top and the high value's label defaults to Bottom. Each flips
        /// when the mapped point plus or minus its measured width crosses the graph bottom or top.
        /// </summary>
        private Tuple<MarkerLabel, MarkerLabel> ForAxisDifference(Tuple<Marker, Marker> markers, RectangleF graphArea, IEnumerable<Axis> yAxes)
        {
            if (markers.Item1.Orientation != markers.Item2.Orientation)
                throw new ArgumentException("The two difference markers must have the same orientation.", nameof(markers));
            var axis = yAxes.First();
            var fromRange = axis.Range;
            if (!markers.Item1.IsActiveOnAxis(axis) || !markers.Item2.IsActiveOnAxis(axis))
                return Tuple.Create(ForAxis(markers.Item1, graphArea, yAxes), ForAxis(markers.Item2, graphArea, yAxes));
            double valueLow = Math.Min(markers.Item1.ValueInUnits(axis.Units), markers.Item2.ValueInUnits(axis.Units));
            double valueHigh = Math.Max(markers.Item1.ValueInUnits(axis.Units), markers.Item2.ValueInUnits(axis.Units));
            string label1 = FormatDifference(valueLow, yAxes);
            string label2 = FormatDifference(valueHigh, yAxes);
            float label1Mapped = (float)fromRange.MappingToReverseRange(graphArea.YAxisRange().ToRangeD()).Invoke(valueLow);
            float label2Mapped = (float)fromRange.MappingToReverseRange(graphArea.YAxisRange().ToRangeD()).Invoke(valueHigh);
            var label1Size = Graphics.MeasureString(label1, LabelFont);
            float label1Width = label1Size.Width;
            var label2Size = Graphics.MeasureString(label2, LabelFont);
            float label2Width = label2Size.Width;
            return Tuple.Create(new MarkerLabel(
                    ((label1Mapped + label1Width > graphArea.Bottom) ? AnchorStyles.Bottom : AnchorStyles.Top) | AnchorStyles.Right,
                    new PointF(graphArea.Right - 20, label1Mapped),
                    label1), new MarkerLabel(
                    ((label2Mapped - label2Width < graphArea.Top) ? AnchorStyles.Top : AnchorStyles.Bottom) | AnchorStyles.Right,
                    new PointF(graphArea.Right - 20, label2Mapped),
                    label2));
        }

        /// <summary>
        /// Label for the X difference line. Returns null whenever ForAxisDifference returns no
        /// line.
        /// </summary>
        private MarkerLabel? ForAxisDifference(Tuple<Marker, Marker> markers, Axis xAxis, RectangleF graphArea)
        {
            if (markers.Item1.Orientation != markers.Item2.Orientation)
                throw new ArgumentException("The two difference markers must have the same orientation.", nameof(markers));
            var differenceLine = ForAxisDifference(markers, graphArea, xAxis);
            if (differenceLine is null)
                return null;
            string label = FormatDifference(Tuple.Create(markers.Item1.ValueInUnits(xAxis.Units), markers.Item2.ValueInUnits(xAxis.Units)), xAxis);
            PointF center = new((differenceLine.Start.X + differenceLine.End.X) / 2, (differenceLine.Start.Y + differenceLine.End.Y) / 2);
            float lowX = Math.Min(differenceLine.Start.X, differenceLine.End.X);
            float highX = Math.Max(differenceLine.Start.X, differenceLine.End.X);
            var stringSize = Graphics.MeasureString(label, LabelFont);
            float width = stringSize.Width;
            // If the text fits between the endpoints, it is centred under the midpoint. Example:
            // ends at 100 and 300 with width 80 place it at X = 200.
            if (width <= Math.Abs(differenceLine.Start.X - differenceLine.End.X))
                return new MarkerLabel(AnchorStyles.Top, center, label);
            // A label too wide for the gap goes to the right of the higher end unless it would
            // pass the right edge, in which case it ends at the lower end. Example: ends at 100
            // and 300, width 250 and right edge 500 give 300 + 250 > 500, so the label is
            // right-anchored at X = 100.
            if (highX + width > graphArea.Right)
                return new MarkerLabel(AnchorStyles.Right | AnchorStyles.Top, new PointF(lowX, center.Y), label);
            else
                return new MarkerLabel(AnchorStyles.Left | AnchorStyles.Top, new PointF(highX, center.Y), label);
        }

        /// <summary>
        /// Vertical counterpart of the X difference label, comparing text height with the line
        /// length. A label that fits is centred on the connector and right-anchored, so it ends at
        /// the line.
        /// </summary>
        private MarkerLabel? ForAxisDifference(Tuple<Marker, Marker> markers, IEnumerable<Axis> yAxes, RectangleF graphArea)
        {
            if (markers.Item1.Orientation != markers.Item2.Orientation)
                throw new ArgumentException("The two difference markers must have the same orientation.", nameof(markers));
            var axis = yAxes.First();
            var differenceLine = ForAxisDifference(markers, graphArea, axis);
            if (differenceLine is null)
                return null;
            string label = FormatDifference(Tuple.Create(markers.Item1.ValueInUnits(axis.Units), markers.Item2.ValueInUnits(axis.Units)), yAxes);
            PointF center;
            float lowY;
            float highY;
            center = new((differenceLine.Start.X + differenceLine.End.X) / 2, (differenceLine.Start.Y + differenceLine.End.Y) / 2);
            lowY = Math.Min(differenceLine.Start.Y, differenceLine.End.Y);
            highY = Math.Max(differenceLine.Start.Y, differenceLine.End.Y);
            var stringSize = Graphics.MeasureString(label, LabelFont);
            float height = stringSize.Height;
            if (height <= Math.Abs(differenceLine.Start.Y - differenceLine.End.Y))
                return new MarkerLabel(AnchorStyles.Right, center, label);
            // A label too tall for the gap goes below the lower-on-screen end unless it would pass
            // the bottom edge, in which case it is placed above the higher-on-screen end.
            if (highY + height > graphArea.Bottom)
                return new MarkerLabel(AnchorStyles.Bottom | AnchorStyles.Right, new PointF(center.X, lowY), label);
            else
                return new MarkerLabel(AnchorStyles.Top | AnchorStyles.Right, new PointF(center.X, highY), label);
        }

        /// <summary>
        /// Only harmonics numbered below handleCount get a label on their own step. A dragged
        /// harmonic at or beyond the count gets one extra label on step handleCount − 1, which
        /// matches the capped line top.
        /// </summary>
        private IEnumerable<MarkerLabel> ForAxis(HarmonicMarker marker, Axis axis, RectangleF graphArea, Point mousePosition, Marker currentlySelectedMarker)
        {
            var handleTop = HarmonicHandleWidth(graphArea);
            int handleCount = HarmonicHandleCount(graphArea);
            var dragging = HarmonicMarkerDragging(marker, graphArea, axis, mousePosition, currentlySelectedMarker);
            foreach (var harmonicAmplitude in marker.ActiveHarmonicsOnAxis(axis).Where(a => a.Item1 < handleCount))
                yield return HarmonicLabel(marker, axis, graphArea, handleTop, harmonicAmplitude.Item1, (harmonicAmplitude.Item1 - 1) * (2f - 1f / 8f));
            if (dragging is not null && dragging.Item1 >= handleCount)
                yield return HarmonicLabel(marker, axis, graphArea, handleTop, dragging.Item1, (handleCount - 1) * (2f - 1f / 8f));
        }

        private MarkerLabel HarmonicLabel(HarmonicMarker marker, Axis axis, RectangleF graphArea, float handleTop, int harmonic, float graphTopY)
        {
            // The X position is the harmonic number times the marker's value, not the harmonic's
            // stored value. The text comes from MultipleString with the marker value and the
            // harmonic number.
            float mappedValue = (float)axis.Range.MappingToRange(graphArea.XAxisRange().ToRangeD()).Invoke(harmonic * marker.ValueInUnits(axis.Units));
            string descriptiveLabel = NumericFormatter.MultipleString(axis.Units.Create(marker.ValueInUnits(axis.Units)), harmonic);
            var labelSize = Graphics.MeasureString(descriptiveLabel, LabelFont);
            float stringWidth = labelSize.Width;
            // The label hangs below its step. It is left-anchored unless its width would pass the
            // right edge, in which case it flips to the left of the line.
            return new MarkerLabel(AnchorStyles.Top | ((mappedValue + stringWidth > graphArea.Right) ? AnchorStyles.Right : AnchorStyles.Left),
                new PointF(mappedValue, graphArea.Top + handleTop + graphTopY),
                descriptiveLabel);
        }

        /// <summary>
        /// Anchor uses the AnchorStyles flags as RenderLabel interprets them, so Position is a
        /// reference point on the text box rather than always its top-left corner.
        /// </summary>
        public record MarkerLabel(AnchorStyles Anchor, PointF Position, string Text);

        /// <summary>
        /// As a record, LineF compares by its two endpoints. The nullable return types use null to
        /// mean that no line exists.
        /// </summary>
        public record LineF(PointF Start, PointF End);
    }
}
