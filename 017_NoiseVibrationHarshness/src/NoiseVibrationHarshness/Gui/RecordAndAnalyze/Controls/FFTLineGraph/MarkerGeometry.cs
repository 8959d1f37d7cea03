/*
 * Works out the screen geometry of the user markers on a line graph and draws it: marker lines,
 * difference spans between marker pairs, drag handles, harmonic lines and text labels. The
 * constructor maps marker values through the x axis and the first y axis onto the plot rectangle
 * and stores the results in the public properties. Render later draws them in a fixed order
 * through the same Graphics the constructor was given. Most properties are deferred LINQ queries,
 * and one label source is an iterator, so much of the mapping and text measuring actually runs
 * when Render, or any other caller, enumerates them. The Graphics must therefore still be usable
 * at that point.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MelnoZa.Common;
using Velbebex.Automotive.DSP;
using BrivaVik.Ranges;
using static MelnoZa.Common.GeometryExtensions;
using static MelnoZa.Common.GraphicsExtensionMethods;
using static MelnoZa.Common.RangeExtensions;
using static MelnoZa.Common.NumericFormatter;
using static Velbebex.Collections.Generic.IEnumerableExtensions;

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls.FFTLineGraph
{
    /// <summary>
    /// Holds one snapshot of marker geometry for a single paint; nothing is recomputed when
    /// markers, axes or the mouse move, so a new instance is needed for each change.
    /// </summary>
    public class MarkerGeometry
    {
        /// <summary>
        /// Pens, brushes and the font are static and shared by every instance; the Horizontal pen
        /// outlines all three kinds of handle, not only horizontal ones.
        /// </summary>
        private static readonly Pen Horizontal = new Pen(Color.Black, 4);
        private static readonly Brush HorizontalFill = new SolidBrush(Color.FromArgb(200, 225, 225, 225));
        private static readonly Brush BaseHandleFill = new SolidBrush(Color.FromArgb(255, 255, 255, 255));
        private static readonly Pen Difference = new Pen(Color.Black, 2) { DashPattern = new float[] { 2, 1 } };
        private static readonly Brush DifferenceFill = new SolidBrush(Color.FromArgb(200, 225, 225, 225));
        private static readonly Pen Base = new Pen(Color.Black, 2);
        private static readonly Pen Vertical = new Pen(Color.Black, 2) { DashPattern = new float[] { 6.0f, 2.0f } };
        private static readonly Pen Harmonic = new Pen(Color.Black, 2) { DashPattern = new float[] { 4.0f, 1.0f } };
        /// <summary>
        /// A 7-point sans-serif font used both to measure label text during layout and to draw it
        /// in RenderLabel, so the placement decisions match what is drawn.
        /// </summary>
        private static readonly Font LabelFont = new Font(FontFamily.GenericSansSerif, 07);
        /// <summary>
        /// Despite its name, this brush fills the label text in DrawString; no border is drawn.
        /// </summary>
        private static readonly Brush LabelBorder = new SolidBrush(Color.Black);

        /// <summary>
        /// Set once in the constructor and used by every measuring and drawing call, including the
        /// deferred ones run during Render.
        /// </summary>
        private Graphics _graphics;

        /// <summary>
        /// Indexes HorizontalMarkers and VerticalMarkers at 0 and 1, so each must hold at least two
        /// entries; yChannels must yield at least one channel because the vertical geometry uses
        /// yAxes.First().
        /// </summary>
        public MarkerGeometry(UserDefinedMarkers markers, Axis xAxis, IEnumerable<FftLineGraphChannel> yChannels, RectangleF graphArea,
            Graphics graphics, Point mousePosition, Marker selectedMarker)
        {
            // A lazy projection that builds a new Axis per channel every time it is enumerated;
            // only the first axis positions vertical markers, and the others only add extra value
            // lines to the vertical labels.
            var yAxes = yChannels.Select(channel => new Axis(channel.RangeY, channel.YAxisUnits));
            Graphics = graphics;

            // Both helpers return null for a marker that is inactive on the given axis, and
            // WhereNotNull below drops those, so inactive markers draw nothing.
            var horizontalMarkerLineFor = (Marker marker) => MarkerLineFor(marker, graphArea, xAxis);
            var verticalMarkerLineFor = (Marker marker) => MarkerLineFor(marker, graphArea, yAxes.First());

            // Only the first two markers of each orientation form the pair that gets a difference
            // span and paired labels.
            var horizontalMarker = Tuple.Create(markers.HorizontalMarkers[0], markers.HorizontalMarkers[1]);
            var verticalMarker = Tuple.Create(markers.VerticalMarkers[0], markers.VerticalMarkers[1]);

            HorizontalMarkerLines = markers.HorizontalMarkers.Select(horizontalMarkerLineFor).WhereNotNull();
            VerticalMarkerLines = markers.VerticalMarkers.Select(verticalMarkerLineFor).WhereNotNull();
            // Hover state, meaning the mouse position and selected marker, only changes how
            // harmonic lines and labels are laid out; the other markers ignore it.
            HarmonicMarkerLines = HarmonicMarkerLineFor(markers.HarmonicMarker, graphArea, xAxis, mousePosition, selectedMarker);
            // Each entry is null when either marker of its pair is inactive, so this holds zero,
            // one or two spans.
            DifferenceMarkerLines = new LineF[] {
                DifferenceMarkerLineFor(horizontalMarker, graphArea, xAxis),
                DifferenceMarkerLineFor(verticalMarker, graphArea, yAxes.First()),
            }.WhereNotNull();

            // Handle rectangles are mapped through the same axes as the lines, so a handle sits at
            // its line's position.
            HorizontalMarkerHandles = HandleAreasForAxis(markers.HorizontalMarkers, xAxis, graphArea);
            VerticalMarkerHandles = HandleAreasForAxis(markers.VerticalMarkers, yAxes.First(), graphArea);
            HarmonicMarkerHandles = HandleAreasForAxis(markers.HarmonicMarker, xAxis, graphArea);
            // The pair methods are called once per element and one label is taken from each call;
            // any null entry, from an inactive marker or pair, is dropped at the end, after the
            // lazy harmonic labels are appended.
            MarkerLabels = new MarkerLabel[]
            {
                MarkerLabelFor(horizontalMarker, graphArea, xAxis, yChannels)?.Item1,
                MarkerLabelFor(horizontalMarker, graphArea, xAxis, yChannels)?.Item2,
                MarkerLabelFor(verticalMarker, graphArea, yAxes)?.Item1, MarkerLabelFor(verticalMarker, graphArea, yAxes)?.Item2,
                DifferenceMarkerValueString(horizontalMarker, xAxis, graphArea),
                DifferenceMarkerValueString(verticalMarker, yAxes, graphArea),
            }.Concat(HarmonicMarkerLabelsFor(markers.HarmonicMarker, xAxis, graphArea, mousePosition, selectedMarker)).WhereNotNull();
        }

        /// <summary>
        /// Each line spans the plot vertically at the marker's x position.
        /// </summary>
        public IEnumerable<LineF> HorizontalMarkerLines { get; private set; }

        /// <summary>
        /// Each line spans the plot horizontally at the marker's y position on the first y axis.
        /// </summary>
        public IEnumerable<LineF> VerticalMarkerLines { get; private set; }

        public IEnumerable<LineF> HarmonicMarkerLines { get; private set; }

        public IEnumerable<LineF> DifferenceMarkerLines { get; private set; }

        public IEnumerable<RectangleF> HorizontalMarkerHandles { get; private set; }

        public IEnumerable<RectangleF> VerticalMarkerHandles { get; private set; }

        /// <summary>
        /// Item1 is the harmonic number and Item2 is the handle rectangle below the plot.
        /// </summary>
        public IEnumerable<Tuple<int, RectangleF>> HarmonicMarkerHandles { get; private set; }

        public IEnumerable<MarkerLabel> MarkerLabels { get; private set; }

        /// <summary>
        /// A plain wrapper over _graphics with no logic of its own.
        /// </summary>
        private Graphics Graphics
        {
            get => _graphics;
            set => _graphics = value;
        }

        /// <summary>
        /// Later draws paint over earlier ones, so lines go first, then difference spans, handles
        /// and finally labels on top; enumerating the deferred properties here is what performs
        /// most of the layout work.
        /// </summary>
        public void Render()
        {
            foreach (var markerLine in HorizontalMarkerLines)
            {
                RenderLine(markerLine, Base);
            }

            foreach (var markerLine in VerticalMarkerLines)
            {
                RenderLine(markerLine, Vertical);
            }

            foreach (var markerLine in HarmonicMarkerLines)
            {
                RenderLine(markerLine, Harmonic);
            }

            foreach (var markerLine in DifferenceMarkerLines)
            {
                RenderDifferenceLine(markerLine, Difference, DifferenceFill);
            }

            foreach (var markerHandle in HorizontalMarkerHandles)
            {
                RenderHandle(markerHandle, Horizontal, HorizontalFill);
            }

            // Vertical handles use the same pen and translucent fill as horizontal ones; only
            // harmonic handles below use an opaque white fill.
            foreach (var markerHandle in VerticalMarkerHandles)
            {
                RenderHandle(markerHandle, Horizontal, HorizontalFill);
            }

            foreach (var markerHandle in HarmonicMarkerHandles)
            {
                RenderHandle(markerHandle.Item2, Horizontal, BaseHandleFill);
            }

            foreach (var markerLabel in MarkerLabels)
            {
                RenderLabel(markerLabel, LabelBorder);
            }
        }

        /// <summary>
        /// A constant 42 pixels whatever the area; the stack of harmonic labels and line ends
        /// starts this far below area.Top.
        /// </summary>
        private static float Height(RectangleF area) => 12.0f + 30;

        /// <summary>
        /// The bottom tenth of the plot is kept free of harmonic labels; with a height of 300 this
        /// is 30 pixels.
        /// </summary>
        private static float FarthestFromBackground(RectangleF area) => 0.1f * area.Height;

        /// <summary>
        /// Counts the 12-pixel label slots between the top band and the kept-free bottom; for Top 0
        /// and Bottom 300 this is (300 − 30 − 42) / 12 = 19.
        /// </summary>
        private static int VisibleHarmonics(RectangleF area) =>
            (int)((area.Bottom - FarthestFromBackground(area) - (area.Top + Height(area))) / 12.0f);

        /// <summary>
        /// Returns null when the marker is inactive on this axis; otherwise it returns a
        /// full-height line for a horizontal-orientation marker or a full-width line for any other
        /// orientation.
        /// </summary>
        private static LineF MarkerLineFor(Marker marker, RectangleF area, Axis axis)
        {
            if (marker.IsActiveOnAxis(axis) == false)
            {
                return null;
            }

            if (marker.Orientation == Orientation.Horizontal)
            {
                // The marker value is converted into the axis units before it is mapped from the
                // axis range onto the pixel span of the area.
                var x = (float)axis.Range.MappingToRange(area.XAxisRange().ToRangeD()).Invoke(marker.ValueInUnits(axis.Units));

                return new LineF(new PointF(x, area.Bottom), new PointF(x, area.Top));
            }
            else
            {
                // Vertical positions use the reversed mapping onto the area's y span, as every
                // vertical computation in this class does.
                var y = (float)axis.Range.MappingToReverseRange(area.YAxisRange().ToRangeD()).Invoke(marker.ValueInUnits(axis.Units));

                return new LineF(new PointF(area.Left, y), new PointF(area.Right, y));
            }
        }

        /// <summary>
        /// Each active harmonic becomes a line from the plot bottom up to its own label slot, so
        /// its top meets the label that HarmonicMarkerLabelFor places there.
        /// </summary>
        private static IEnumerable<LineF> HarmonicMarkerLineFor(HarmonicMarker marker, RectangleF area, Axis axis, Point mousePosition, Marker selectedMarker)
        {
            var height = Height(area);
            var visibleHarmonics = VisibleHarmonics(area);
            var markerOverMouse = HarmonicFor(marker, area, axis, mousePosition, selectedMarker);

            return marker.ActiveHarmonicsOnAxis(axis)
                .Select((harmonicPair) =>
                {
                    var harmonic = harmonicPair.Item1;
                    var x = (float)axis.Range.MappingToRange(area.XAxisRange().ToRangeD()).Invoke(harmonicPair.Item2);
                    // Line ends step down 12 pixels per harmonic and are capped at the visible
                    // slot count; with 19 visible slots, harmonic 25 gives min(24, 19) × 12 = 228,
                    // so endY is Top + 42 + 228.
                    var endMarkerOffset = Math.Min(harmonic - 1, visibleHarmonics) * 12.0f;
                    var endY = area.Top + height + endMarkerOffset;

                    // The harmonic under the mouse is pulled up to the last visible slot, (visible
                    // − 1) × 12; in the example above that is Top + 42 + 216, which matches the
                    // extra label drawn for it in HarmonicMarkerLabelsFor.
                    return new LineF(new PointF(x, area.Bottom),
                        new PointF(x, harmonicPair.Equals(markerOverMouse) ? Math.Min(endY, area.Top + height + (visibleHarmonics - 1) * 12.0f) : endY));
                });
        }

        /// <summary>
        /// Finds the harmonic the mouse is over, or null when there is none: the selected harmonic
        /// marker reports its first active harmonic, any other selection suppresses hovering, and
        /// otherwise the pointer must be in the bottom label band and within 11 pixels of a
        /// harmonic.
        /// </summary>
        private static (int harmonic, double value)? HarmonicFor(HarmonicMarker marker, RectangleF area, Axis axis, Point position, Marker selectedMarker)
        {
            var height = Height(area);
            var farthestFromBackground = FarthestFromBackground(area);

            if (marker.Equals(selectedMarker))
            {
                return marker.ActiveHarmonicsOnAxis(axis).FirstOrDefault();
            }

            if (selectedMarker != null)
            {
                return (null);
            }

            // This equals VisibleHarmonics(area) + 1, so the hover band below starts at Top + 42 +
            // visible × 12; for the 0–300 example it covers y from 270 to 300.
            var desiredVisibleHarmonic = (int)((area.Bottom - farthestFromBackground - (area.Top + height)) / 12.0f) + 1;
            // Maps the pointer's pixel x back into axis units so it can be compared with the
            // harmonic values.
            var positionValueInXAxisUnits = area.XAxisRange().ToRangeD().MappingToRange(axis.Range).Invoke(position.X);
            var visibleHarmonics = marker.ActiveHarmonicsOnAxis(axis);
            if (visibleHarmonics.Any() == false)
            {
                return (null);
            }

            var harmonicLabelArea = new RangeD(area.Top + height + (desiredVisibleHarmonic - 1) * 12.0f, area.Bottom);
            if (harmonicLabelArea.Includes(position.Y) == false)
            {
                return (null);
            }

            // The nearest harmonic is chosen in axis units, but the acceptance test below is in
            // pixels, so the hit tolerance stays 11 pixels at any zoom.
            var nearest = visibleHarmonics.ElementAtMin(h => Math.Abs(h.Item2 - positionValueInXAxisUnits));

            return (Math.Abs(axis.Range.MappingToRange(area.XAxisRange().ToRangeD()).Invoke(nearest.Item2) - position.X) < 11)
                ? nearest
                : (null);
        }

        /// <summary>
        /// Throws when the two markers differ in orientation and returns null when either is
        /// inactive on the axis; otherwise it returns the segment joining the two marker positions.
        /// </summary>
        private static LineF DifferenceMarkerLineFor(Tuple<Marker, Marker> markers, RectangleF area, Axis axis)
        {
            if (markers.Item1.Orientation != markers.Item2.Orientation)
            {
                throw new ArgumentException("Markers being considered as a pair to find a diff are not in the same orientation", nameof(markers));
            }

            if (markers.Item1.IsActiveOnAxis(axis) == false || markers.Item2.IsActiveOnAxis(axis) == false)
            {
                return (null);
            }

            if (markers.Item1.Orientation == Orientation.Horizontal)
            {
                var x1 = (float)axis.Range.MappingToRange(area.XAxisRange().ToRangeD()).Invoke(markers.Item1.ValueInUnits(axis.Units));
                var x2 = (float)axis.Range.MappingToRange(area.XAxisRange().ToRangeD()).Invoke(markers.Item2.ValueInUnits(axis.Units));

                // Horizontal-orientation pairs are joined 28 pixels below the plot top, the same y
                // at which the x-value labels are anchored.
                return new LineF(new PointF(x1, area.Top + 28), new PointF(x2, area.Top + 28));
            }
            else
            {
                var y1 = (float)axis.Range.MappingToReverseRange(area.YAxisRange().ToRangeD()).Invoke(markers.Item1.ValueInUnits(axis.Units));
                var y2 = (float)axis.Range.MappingToReverseRange(area.YAxisRange().ToRangeD()).Invoke(markers.Item2.ValueInUnits(axis.Units));

                // Vertical-orientation pairs are joined by a vertical segment 20 pixels in from
                // the right edge, the same x at which the y-value labels are anchored.
                return new LineF(new PointF(area.Right - 20, y1), new PointF(area.Right - 20, y2));
            }
        }

        /// <summary>
        /// Builds a multi-line label: the x value in axis units, then for each y-unit type the
        /// largest sample among active channels at that x. valueInUnits is only displayed, while
        /// the raw value selects the sample.
        /// </summary>
        private static string DifferenceMarkerValueString(double valueInUnits, double value, Axis axis, IEnumerable<FftLineGraphChannel> yChannels)
        {
            // Acceleration channels sort first because false orders before true; channels whose x
            // range excludes the value are skipped, and grouping by unit type keeps one maximum
            // line per unit.
            var channelString = yChannels
                .Where(channel => channel != null &&
                                  channel.Data != null &&
                                  channel.Data.Data != null &&
                                  channel.Active)
                .OrderBy(channel => AccelerationUnitConverter.IsAcceleration(channel.YAxisUnits) == false)
                .Where(channel => channel.Data.RangeX.Includes(value))
                .Select(channel => Tuple.Create(channel, channel.Data.Data[channel.Data.ConvertX(value)]))
                .GroupBy(channel => channel.Item1.YAxisUnits.GetType())
                .Select(channel => channel.ElementAtMax(ch => ch.Item2))
                .Select(channel => $"{channel.Item1.YAxisUnits.Create(channel.Item2).FormatValue()}");
            var channelStringJoined = string.Join(Environment.NewLine, channelString);

            // With no matching channels, the label is the x value followed by an empty line.
            return $"{axis.Units.Create(valueInUnits).FormatValue()}{Environment.NewLine}{channelStringJoined}";
        }

        /// <summary>
        /// Lists one value for each axis by mapping the first axis's value linearly onto that
        /// axis's range; Distinct removes lines that format identically.
        /// </summary>
        private static string DifferenceMarkerValueString(double value, IEnumerable<Axis> axes)
        {
            var axesString = axes
                .OrderBy(axis => AccelerationUnitConverter.IsAcceleration(axis.Units) == false)
                .Select(axis =>
                {
                    // For example, a first-axis range of 0–10 and another axis range of 0–100 map
                    // a value of 2.5 to 25 on the second line.
                    var mapped = axes.First().Range.MappingToRange(axis.Range).Invoke(value);
                    return $"{axis.Units.Create(mapped).FormatValue()}";
                })
                .Distinct();
            var axesStringJoined = string.Join(Environment.NewLine, axesString);

            return axesStringJoined;
        }

        /// <summary>
        /// The "d:" prefix marks the text as the difference between the two marker values,
        /// formatted by DifferenceString.
        /// </summary>
        private static string DifferenceMarkerValueString(Tuple<double, double> values, Axis axis)
        {
            return $"d:{NumericFormatter.DifferenceString(axis.Units.Create(values.Item1), axis.Units.Create(values.Item2))}";
        }

        /// <summary>
        /// Same per-axis mapping as the single-value overload, but each of the two values is mapped
        /// and the result is formatted as a "d:" difference line per axis, with duplicates removed.
        /// </summary>
        private static string DifferenceMarkerValueString(Tuple<double, double> values, IEnumerable<Axis> axes)
        {
            var axesString = axes
                .OrderBy(axis => AccelerationUnitConverter.IsAcceleration(axis.Units) == false)
                .Select(axis =>
                {
                    var mappedValues = (axes.First().Range.MappingToRange(axis.Range).Invoke(values.Item1), axes.First().Range.MappingToRange(axis.Range).Invoke(values.Item2));

                    return $"d:{NumericFormatter.DifferenceString(axis.Units.Create(mappedValues.Item1), axis.Units.Create(mappedValues.Item2))}";
                })
                .Distinct();
            var axesStringJoined = string.Join(Environment.NewLine, axesString);

            return axesStringJoined;
        }

        /// <summary>
        /// Delegates hit areas to MarkerHandle, which may yield null for a handle with no area;
        /// those are dropped.
        /// </summary>
        private static IEnumerable<RectangleF> HandleAreasForAxis(IEnumerable<Marker> markers, Axis axis, RectangleF area) =>
            MarkerHandle.ForAxis(markers, axis).Select(handle => handle.HandleArea(axis, area)).WhereNotNull().Select(handleArea => handleArea);

        /// <summary>
        /// Harmonic handles are 38-pixel squares hanging below the plot bottom, starting 7 pixels
        /// left of each harmonic's x, and are tagged with the harmonic number.
        /// </summary>
        private static IEnumerable<Tuple<int, RectangleF>> HandleAreasForAxis(HarmonicMarker marker, Axis axis, RectangleF area)
        {
            return marker.ActiveHarmonicsOnAxis(axis).Select(harmonicPair =>
            {
                var x = (float)axis.Range.MappingToRange(area.XAxisRange().ToRangeD()).Invoke(harmonicPair.Item2);

                return Tuple.Create(harmonicPair.Item1, new RectangleF(x - 7, area.Bottom + 0, 38, 38));
            });
        }

        /// <summary>
        /// Lines go through the Safe drawing extension, whereas RenderDifferenceLine below calls
        /// DrawLine directly.
        /// </summary>
        private void RenderLine(LineF line, Pen pen) => Graphics.SafeDrawLine(pen, line.Start, line.End);

        private void RenderHandle(RectangleF area, Pen pen, Brush brush)
        {
            Graphics.SafeDrawRectangle(pen, area.ToRectangle());
            // The fill starts one pixel inside the outline's top-left corner and is one pixel
            // smaller, so the outline still shows on those sides.
            Graphics.SafeFillRectangle(brush, new Rectangle((int)area.X + 1, (int)area.Y + 1, (int)area.Width - 1, (int)area.Height - 1));
        }

        /// <summary>
        /// Draws the span with 10-pixel square grips centred on both ends by shifting each end
        /// point half a grip up and left.
        /// </summary>
        private void RenderDifferenceLine(LineF line, Pen pen, Brush fill)
        {
            var offset = 10.0f;
            var startGripCenter = line.Start;
            startGripCenter.X -= offset / 2;
            startGripCenter.Y -= offset / 2;
            var startGrip = new RectangleF(startGripCenter.X, startGripCenter.Y, offset, offset);
            var endGripCenter = line.End;
            endGripCenter.X -= offset / 2;
            endGripCenter.Y -= offset / 2;
            var endGrip = new RectangleF(endGripCenter.X, endGripCenter.Y, offset, offset);

            Graphics.DrawLine(pen, line.Start, line.End);
            Graphics.FillRectangle(fill, startGrip);
            Graphics.FillRectangle(fill, endGrip);
        }

        /// <summary>
        /// Turns the label's anchor and point into a top-left draw position from the measured text
        /// size. Left is tested before Right and Top before Bottom, so those flags win when both
        /// are set, and with neither flag set the text is centred on that axis.
        /// </summary>
        private void RenderLabel(MarkerLabel label, Brush border)
        {
            var labelWidth = Graphics.MeasureString(label.Text, LabelFont).Width;
            var labelHeight = Graphics.MeasureString(label.Text, LabelFont).Height;

            // X-axis
            var x = (float)0;
            if ((label.Anchor & AnchorStyles.Left) != 0)
            {
                x = label.Position.X;
            }
            else if ((label.Anchor & AnchorStyles.Right) != 0)
            {
                // A right anchor makes the text end at the point; a 40-pixel-wide label at X = 100
                // starts at 60.
                x = label.Position.X - labelWidth;
            }
            else
            {
                x = label.Position.X - (labelWidth / 2);
            }

            // Y-axis
            var y = (float)0;
            if ((label.Anchor & AnchorStyles.Top) != 0)
            {
                y = label.Position.Y;
            }
            else if ((label.Anchor & AnchorStyles.Bottom) != 0)
            {
                // A bottom anchor puts the text above the point by its full height.
                y = label.Position.Y - labelHeight;
            }
            else
            {
                y = label.Position.Y - (labelHeight / 2);
            }

            Graphics.DrawString(label.Text, LabelFont, border, x, y);
        }

        /// <summary>
        /// Labels a single x-axis marker above the difference-line level at Top + 28, growing
        /// rightward unless the measured text would cross area.Right, in which case it grows
        /// leftward.
        /// </summary>
        private MarkerLabel MarkerLabelFor(Marker marker, RectangleF area, Axis axis, IEnumerable<FftLineGraphChannel> yChannels)
        {
            if (marker.IsActiveOnAxis(axis) == false)
            {
                return null;
            }

            var markerString = DifferenceMarkerValueString(marker.ValueInUnits(axis.Units), marker.Value, axis, yChannels);

            var x = (float)axis.Range.MappingToRange(area.XAxisRange().ToRangeD()).Invoke(marker.ValueInUnits(axis.Units));
            var fontSize = Graphics.MeasureString(markerString, LabelFont);

            // For example, x = 380, a text width of 50 and Right = 400 give 430 > 400, so the
            // label is right-anchored and ends at 380.
            return new MarkerLabel(AnchorStyles.Bottom | (((x + fontSize.Width) > area.Right) ? AnchorStyles.Right : AnchorStyles.Left),
                       new PointF(x, area.Top + 28), markerString);
        }

        /// <summary>
        /// Labels a single y-axis marker with left-anchored text starting 20 pixels in from the
        /// right edge; it hangs below its y unless it would cross area.Bottom, and then it sits
        /// above.
        /// </summary>
        private MarkerLabel MarkerLabelFor(Marker marker, RectangleF area, IEnumerable<Axis> axes)
        {
            var axis = axes.First();

            if (marker.IsActiveOnAxis(axis) == false)
            {
                return null;
            }

            var markerString = DifferenceMarkerValueString(marker.ValueInUnits(axis.Units), axes);

            var y = (float)axis.Range.MappingToReverseRange(area.YAxisRange().ToRangeD()).Invoke(marker.ValueInUnits(axis.Units));
            var fontSize = Graphics.MeasureString(markerString, LabelFont);

            return new MarkerLabel(AnchorStyles.Left | (((y + fontSize.Height) > area.Bottom) ? AnchorStyles.Bottom : AnchorStyles.Top),
                       new PointF(area.Right - 20, y), markerString);
        }

        /// <summary>
        /// Labels an x-axis pair so the two texts grow away from each other, the lower value to the
        /// left and the higher to the right, each flipping inward only when it would cross the plot
        /// edge.
        /// </summary>
        private Tuple<MarkerLabel, MarkerLabel> MarkerLabelFor(Tuple<Marker, Marker> markers, RectangleF area, Axis axis, IEnumerable<FftLineGraphChannel> yChannels)
        {
            if (markers.Item1.Orientation != markers.Item2.Orientation)
            {
                throw new ArgumentException("Markers being considered as a pair to find a diff are not in the same orientation", nameof(markers));
            }

            var range = axis.Range;
            // If either marker is inactive, each marker is labelled independently, and an inactive
            // one yields null.
            if (markers.Item1.IsActiveOnAxis(axis) == false || markers.Item2.IsActiveOnAxis(axis) == false)
            {
                return Tuple.Create(MarkerLabelFor(markers.Item1, area, axis, yChannels), MarkerLabelFor(markers.Item2, area, axis, yChannels));
            }

            // The raw values and the unit values are each ordered with their own Min and Max, so
            // value1 and value1InXLabelUnits come from the same marker only while the unit
            // conversion preserves order.
            var value1 = Math.Min(markers.Item1.Value, markers.Item2.Value);
            var value1InXLabelUnits = Math.Min(markers.Item1.ValueInUnits(axis.Units), markers.Item2.ValueInUnits(axis.Units));
            var markerString1 = DifferenceMarkerValueString(value1InXLabelUnits, value1, axis, yChannels);

            var value2 = Math.Max(markers.Item1.Value, markers.Item2.Value);
            var value2InXLabelUnits = Math.Max(markers.Item1.ValueInUnits(axis.Units), markers.Item2.ValueInUnits(axis.Units));
            var markerString2 = DifferenceMarkerValueString(value2InXLabelUnits, value2, axis, yChannels);

            var x1 = (float)range.MappingToRange(area.XAxisRange().ToRangeD()).Invoke(value1InXLabelUnits);
            var x2 = (float)range.MappingToRange(area.XAxisRange().ToRangeD()).Invoke(value2InXLabelUnits);

            // The lower label is right-anchored, growing leftward, unless its text would cross
            // area.Left, in which case it is left-anchored.
            var marker1 = new MarkerLabel(AnchorStyles.Bottom | (((x1 - Graphics.MeasureString(markerString1, LabelFont).Width) < area.Left) ? AnchorStyles.Left : AnchorStyles.Right),
                new PointF(x1, area.Top + 28), markerString1);
            var marker2 = new MarkerLabel(AnchorStyles.Bottom | (((x2 + Graphics.MeasureString(markerString2, LabelFont).Width) > area.Right) ? AnchorStyles.Right : AnchorStyles.Left),
                new PointF(x2, area.Top + 28), markerString2);

            return Tuple.Create(marker1, marker2);
        }

        /// <summary>
        /// Labels a y-axis pair at the shared x of Right − 20, sending the higher value's text
        /// upward and the lower value's text downward unless an edge would be crossed.
        /// </summary>
        private Tuple<MarkerLabel, MarkerLabel> MarkerLabelFor(Tuple<Marker, Marker> markers, RectangleF area, IEnumerable<Axis> axes)
        {
            if (markers.Item1.Orientation != markers.Item2.Orientation)
            {
                throw new ArgumentException("Markers being considered as a pair to find a diff are not in the same orientation", nameof(markers));
            }

            var axis = axes.First();
            var range = axis.Range;
            if (markers.Item1.IsActiveOnAxis(axis) == false || markers.Item2.IsActiveOnAxis(axis) == false)
            {
                return Tuple.Create(MarkerLabelFor(markers.Item1, area, axes), MarkerLabelFor(markers.Item2, area, axes));
            }

            var value1 = Math.Min(markers.Item1.ValueInUnits(axis.Units), markers.Item2.ValueInUnits(axis.Units));
            var markerString1 = DifferenceMarkerValueString(value1, axes);

            var value2 = Math.Max(markers.Item1.ValueInUnits(axis.Units), markers.Item2.ValueInUnits(axis.Units));
            var markerString2 = DifferenceMarkerValueString(value2, axes);

            var markerX = area.Right - 20;
            var y1 = (float)range.MappingToReverseRange(area.YAxisRange().ToRangeD()).Invoke(value1);
            var y2 = (float)range.MappingToReverseRange(area.YAxisRange().ToRangeD()).Invoke(value2);

            // value2's label sits above its point (Bottom anchor) unless it would cross area.Top,
            // in which case it hangs below.
            var marker2 = new MarkerLabel(AnchorStyles.Left | (((y2 - Graphics.MeasureString(markerString2, LabelFont).Height) < area.Top) ? AnchorStyles.Top : AnchorStyles.Bottom),
                new PointF(markerX, y2), markerString2);
            var marker1 = new MarkerLabel(AnchorStyles.Left | (((y1 + Graphics.MeasureString(markerString1, LabelFont).Height) > area.Bottom) ? AnchorStyles.Bottom : AnchorStyles.Top),
                new PointF(markerX, y1), markerString1);

            return Tuple.Create(marker1, marker2);
        }

        /// <summary>
        /// Places the x-pair difference text: centred below the midpoint of the span when it fits
        /// within the span's width, otherwise beside the span. Throws on mixed orientation and
        /// returns null when the span is absent.
        /// </summary>
        private MarkerLabel DifferenceMarkerValueString(Tuple<Marker, Marker> markers, Axis axis, RectangleF area)
        {
            if (markers.Item1.Orientation != markers.Item2.Orientation)
            {
                throw new ArgumentException("Markers being considered as a pair to find a diff are not in the same orientation", nameof(markers));
            }

            var line = DifferenceMarkerLineFor(markers, area, axis);

            if (line == null)
            {
                return null;
            }

            var differenceString = DifferenceMarkerValueString(Tuple.Create(markers.Item1.ValueInUnits(axis.Units), markers.Item2.ValueInUnits(axis.Units)), axis);

            var midPoint = new PointF((line.Start.X + line.End.X) / 2, (line.Start.Y + line.End.Y) / 2);
            var differentialSpanSize = Graphics.MeasureString(differenceString, LabelFont);

            // For example, a span from 100 to 130 is 30 pixels wide; a 50-pixel text does not fit,
            // and since 130 + 50 stays inside Right = 400 it is left-anchored at x = 130.
            if (differentialSpanSize.Width > Math.Abs(line.Start.X - line.End.X))
            {
                // When text placed past the right end would leave the area, it goes before the
                // left end instead, right-anchored.
                var overflowsRight = Math.Max(line.Start.X, line.End.X) + differentialSpanSize.Width > area.Right;
                var anchor = overflowsRight ? AnchorStyles.Right : AnchorStyles.Left;
                var position = overflowsRight
                            ? new PointF(Math.Min(line.Start.X, line.End.X), midPoint.Y)
                            : new PointF(Math.Max(line.Start.X, line.End.X), midPoint.Y);

                return new MarkerLabel(AnchorStyles.Top | anchor, position, differenceString);
            }
            else
            {
                // The text is centred horizontally on the midpoint and hangs below it.
                return new MarkerLabel(AnchorStyles.Top, midPoint, differenceString);
            }
        }

        /// <summary>
        /// Places the y-pair difference text to the left of the vertical span, ending at its x;
        /// when the text is taller than the span, it moves below the lower end, or above the upper
        /// end if it would cross area.Bottom.
        /// </summary>
        private MarkerLabel DifferenceMarkerValueString(Tuple<Marker, Marker> markers, IEnumerable<Axis> axes, RectangleF area)
        {
            var axis = axes.First();

            if (markers.Item1.Orientation != markers.Item2.Orientation)
            {
                throw new ArgumentException("Markers being considered as a pair to find a diff are not in the same orientation", nameof(markers));
            }

            var line = DifferenceMarkerLineFor(markers, area, axis);

            if (line == null)
            {
                return null;
            }

            var differenceString = DifferenceMarkerValueString(Tuple.Create(markers.Item1.ValueInUnits(axis.Units), markers.Item2.ValueInUnits(axis.Units)), axes);

            var midPoint = new PointF((line.Start.X + line.End.X) / 2, (line.Start.Y + line.End.Y) / 2);
            var differentialSpanSize = Graphics.MeasureString(differenceString, LabelFont);

            // Compares heights here because the span is vertical; the x-pair version compares
            // widths.
            if (differentialSpanSize.Height > Math.Abs(line.Start.Y - line.End.Y))
            {
                var overflowsBottom = Math.Max(line.Start.Y, line.End.Y) + differentialSpanSize.Height > area.Bottom;
                var anchor = overflowsBottom ? AnchorStyles.Bottom : AnchorStyles.Top;
                var position = overflowsBottom
                            ? new PointF(midPoint.X, Math.Min(line.Start.Y, line.End.Y))
                            : new PointF(midPoint.X, Math.Max(line.Start.Y, line.End.Y));

                return new MarkerLabel(AnchorStyles.Right | anchor, position, differenceString);
            }
            else
            {
                return new MarkerLabel(AnchorStyles.Right, midPoint, differenceString);
            }
        }

        /// <summary>
        /// An iterator, so its body, including the hover lookup, runs only when MarkerLabels is
        /// enumerated, normally during Render. It yields a stacked label for each harmonic whose
        /// number is below the visible slot count, then one extra label in the last slot for a
        /// hovered harmonic that would otherwise be off the stack.
        /// </summary>
        private IEnumerable<MarkerLabel> HarmonicMarkerLabelsFor(HarmonicMarker marker, Axis axis, RectangleF area, Point mousePosition, Marker selectedMarker)
        {
            var visibleHarmonics = VisibleHarmonics(area);
            var markerOverMouse = HarmonicFor(marker, area, axis, mousePosition, selectedMarker);

            // With 19 visible slots, harmonics 1 to 18 get labels at offsets 0 to 204; these match
            // their line ends in HarmonicMarkerLineFor.
            foreach (var harmonicPair in marker.ActiveHarmonicsOnAxis(axis)
                .Where(h => h.Item1 < visibleHarmonics))
            {
                var harmonic = harmonicPair.Item1;
                var markerY = (harmonic - 1) * 12.0f;
                yield return HarmonicMarkerLabelFor(marker, axis, area, harmonic, markerY);
            }

            // A hovered harmonic at or beyond the slot count reuses slot visible − 1, the same
            // height to which its line was shortened.
            if (markerOverMouse.HasValue && markerOverMouse.Value.Item1 >= visibleHarmonics)
            {
                yield return HarmonicMarkerLabelFor(marker, axis, area, markerOverMouse.Value.Item1, (visibleHarmonics - 1) * 12.0f);
            }
        }

        /// <summary>
        /// Places the label at the x of harmonic × base value, with its top at Top + 42 + markerY;
        /// the text names the multiple, followed by the harmonic number in parentheses.
        /// </summary>
        private MarkerLabel HarmonicMarkerLabelFor(HarmonicMarker marker, Axis axis, RectangleF area, int harmonic, float markerY)
        {
            var x = (float)axis.Range.MappingToRange(area.XAxisRange().ToRangeD()).Invoke(harmonic * marker.ValueInUnits(axis.Units));
            var height = Height(area);
            var labelString = $"{NumericFormatter.MultipleString(axis.Units.Create(marker.ValueInUnits(axis.Units)), harmonic)} ({harmonic})";
            var fontSize = Graphics.MeasureString(labelString, LabelFont);
            // The text grows leftward from x only when growing rightward would cross area.Right.
            return new MarkerLabel(AnchorStyles.Top | (((x + fontSize.Width) > area.Right) ? AnchorStyles.Right : AnchorStyles.Left),
                                   new PointF(x, area.Top + height + markerY), labelString);
        }

        /// <summary>
        /// A straight segment in pixel coordinates; Start and End keep the order in which they were
        /// built.
        /// </summary>
        public record LineF(PointF Start, PointF End);

        /// <summary>
        /// Text plus the point it hangs from; the Anchor flags tell RenderLabel which side of the
        /// text touches Position.
        /// </summary>
        public record MarkerLabel(AnchorStyles Anchor, PointF Position, string Text);
    }
}
