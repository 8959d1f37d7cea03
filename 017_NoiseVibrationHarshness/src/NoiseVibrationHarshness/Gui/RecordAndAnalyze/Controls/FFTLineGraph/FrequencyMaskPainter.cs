/*
 * Shades a translucent grey region on an FFT line graph for one frequency mask, bounded below by
 * the mask's limit line. Paint fetches the mask points in the x-axis units and stores them with
 * the drawing bounds. It returns early if the mask is hidden or empty, if either axis has no
 * positive span, if no active channel is found, or if the visible index range holds fewer than two
 * points. Two lazily cached lookups feed the drawing: the first active channel supplies the y
 * range, and a from/to index pair brackets the visible points. GetPointsOnScreen maps those points
 * to pixels, and CreateFillPath closes them into a polygon.
 */
namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls.FFTLineGraph
{
    using System;
    using System.Collections.Immutable;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Linq;
    using NoiseVibrationHarshness.FrequencyMasks;

    using Velbebex.Collections.Generic.SparseArrayTools;

    using BrivaVik.Units;

    public class FrequencyMaskPainter
    {
        private FrequencyMask _mask;
        private UnitBase _xAxisUnits;
        private double _leftmostXAxisValue;
        private double _rightmostXAxisValue;
        /// <summary>
        /// Once either flag is true, its cached result is reused for the rest of the instance's
        /// life, because nothing shown sets the flag back to false.
        /// </summary>
        private bool _findFirstActiveLineGraphChannelComplete = false;
        private bool _findPointsOnScreenComplete = false;
        private ImmutableArray<MaskPoint> _maskPoints;
        private RectangleF _drawingBounds;
        private readonly SparseArray<FftLineGraphChannel> _lineGraphChannels;
        private FftLineGraphChannel? _firstActiveLineGraphChannel;
        /// <summary>
        /// Both indices are -1 when no mask point lies on the relevant side of the visible x range.
        /// </summary>
        private int _fromIndex;
        private int _toIndex;

        public FrequencyMaskPainter(
            FrequencyMask mask,
            SparseArray<FftLineGraphChannel> lineGraphChannels,
            UnitBase xAxisUnits,
            double leftmostXAxisValue,
            double rightmostXAxisValue)
        {
            _mask = mask;
            _xAxisUnits = xAxisUnits;
            _leftmostXAxisValue = leftmostXAxisValue;
            _rightmostXAxisValue = rightmostXAxisValue;
            _lineGraphChannels = lineGraphChannels;
        }

        public ImmutableArray<MaskPoint> MaskPoints
        {
            get { return _maskPoints; }
            private set { _maskPoints = value; }
        }

        public RectangleF DrawingBounds
        {
            get { return _drawingBounds; }
            private set { _drawingBounds = value; }
        }

        public SparseArray<FftLineGraphChannel> LineGraphChannels
        {
            get { return _lineGraphChannels; }
        }

        private double XAxisRange()
        {
            return _rightmostXAxisValue - _leftmostXAxisValue;
        }

        private double YAxisRange()
        {
            return YAxisHigh() - YAxisLow();
        }

        private bool HasValidAxisRanges()
        {
            return XAxisRange() > 0 && YAxisRange() > 0;
        }

        /// <summary>
        /// The result is cached even when it is null, so a missing channel is not searched for
        /// again on later y-range queries.
        /// </summary>
        private FftLineGraphChannel? FirstActiveLineGraphChannel()
        {
            if (!_findFirstActiveLineGraphChannelComplete)
            {
                // Searches the channel values, without their sparse indexes, using the mask's y
                // limit units.
                _firstActiveLineGraphChannel = LineGraphChannels.SparseValuesWithoutIndexes.FirstOrDefaultActiveChannelUsingYUnits(
                    _mask.YLimitValueUnits);
                _findFirstActiveLineGraphChannelComplete = true;
            }

            return _firstActiveLineGraphChannel;
        }

        private double YAxisHigh()
        {
            if (FirstActiveLineGraphChannel() is null)
                return 0;
            return FirstActiveLineGraphChannel().RangeY.High;
        }

        private double YAxisLow()
        {
            if (FirstActiveLineGraphChannel() is null)
                return 0;
            return FirstActiveLineGraphChannel().RangeY.Low;
        }

        /// <summary>
        /// Reading either index runs the one-time search over MaskPoints, so it must not happen
        /// before Paint has assigned MaskPoints.
        /// </summary>
        private int FromIndex()
        {
            FindPointsOnScreen();

            return _fromIndex;
        }

        private void SetFromIndex(int value)
        {
            _fromIndex = value;
        }

        private int ToIndex()
        {
            FindPointsOnScreen();

            return _toIndex;
        }

        private void SetToIndex(int value)
        {
            _toIndex = value;
        }

        private bool HasPointsOnScreen()
        {
            return FromIndex() >= 0 && ToIndex() >= 0;
        }

        private bool HasPointsToDraw()
        {
            if (!HasPointsOnScreen())
                return false;

            // Requires at least two indices in the range, since a single point cannot form a fill.
            return FromIndex() < ToIndex();
        }

        public void Paint(
            Graphics graphics,
            RectangleF drawingBounds)
        {
            // These early returns leave MaskPoints and DrawingBounds untouched.
            if (!_mask.Visible)
            {
                return;
            }

            var maskPoints = _mask.GetMaskPointsInPreferredFrequencyUnits(_xAxisUnits);
            if (!maskPoints.Any())
            {
                return;
            }

            // Both must be set before the checks below, because the index search reads MaskPoints
            // and the coordinate mappings read DrawingBounds.
            DrawingBounds = drawingBounds;
            MaskPoints = maskPoints;

            if (!HasValidAxisRanges())
                return;

            if (FirstActiveLineGraphChannel() is null)
                return;

            if (!HasPointsToDraw())
                return;

            var originalSmoothing = graphics.SmoothingMode;

            try
            {
                graphics.SmoothingMode = SmoothingMode.HighQuality;

                // The fill extends to neighbour points beyond the left and right edges and above
                // the top, so clipping keeps it inside the plot area.
                graphics.SetClip(DrawingBounds);

                using (var fillPath = CreateFillPath())
                {
                    using (var backcolorBrush = new SolidBrush(
                                                 Color.FromArgb(80, 200, 200, 200)))
                    {
                        graphics.FillPath(backcolorBrush, fillPath);
                    }
                }

                graphics.ResetClip();
                graphics.SmoothingMode = originalSmoothing;
            }
            catch (System.OverflowException)
            {
                // on some conditions graphics transformation is calculated to values out of float range
                // do not paint that mask in that case
            }
        }

        private double FrequencyToScreenX(double frequencyValue)
        {
            // For example, with axis 0 to 1000, bounds Left 10 and Width 500, a frequency of 250
            // gives a fraction of 0.25 and a screen x of 135.
            var frequencyFractionOfScreen = (frequencyValue - _leftmostXAxisValue) / XAxisRange();
            return DrawingBounds.Width * frequencyFractionOfScreen + DrawingBounds.Left;
        }

        private double YValueToScreenY(double yValue)
        {
            var yFractionOfScreen = (yValue - YAxisLow()) / YAxisRange();
            // Screen y grows downward, so the fraction is subtracted from the bottom. For example,
            // with Top 0, Height 200 and y range 0 to 100, a y of 50 maps to 200 - 2 - 100 = 98.
            return DrawingBounds.Bottom - SpaceBelowXAxis - DrawingBounds.Height * yFractionOfScreen;
        }

        private int FirstPointOnScreen()
        {
            int firstPointOnScreenIndex = -1;

            var maskPoints = MaskPoints;

            for (int index = 0; index < maskPoints.Length; ++index)
            {
                MaskPoint maskPoint = maskPoints[index];

                if (maskPoint.FrequencyValue >= _leftmostXAxisValue)
                {
                    // Steps back one point so the segment crossing the left edge is included,
                    // clamped at 0. For example, with frequencies 100, 200, 300 and a left edge of
                    // 150, the match at index 1 yields 0.
                    firstPointOnScreenIndex = Math.Max(index - 1, 0);
                    break;
                }
            }

            return firstPointOnScreenIndex;
        }

        private int LastPointOnScreen()
        {
            int lastPointOnScreenIndex = -1;
            var maskPoints = MaskPoints;

            int evaluationStartIndex = maskPoints.Length - 1;

            for (int index = evaluationStartIndex; index >= 0; --index)
            {
                MaskPoint maskPoint = maskPoints[index];

                if (maskPoint.FrequencyValue <= _rightmostXAxisValue)
                {
                    // Mirrors FirstPointOnScreen by stepping one point right, clamped to the last
                    // index. With frequencies 100, 200, 300 and a right edge of 250, the match at
                    // index 1 yields 2.
                    lastPointOnScreenIndex = Math.Min(index + 1, evaluationStartIndex);
                    break;
                }
            }

            return lastPointOnScreenIndex;
        }

        private void FindPointsOnScreen()
        {
            if (!_findPointsOnScreenComplete)
            {
                SetFromIndex(FirstPointOnScreen());
                SetToIndex(LastPointOnScreen());
                _findPointsOnScreenComplete = true;
            }
        }

        private PointF[] GetPointsOnScreen()
        {
            int toIndex = ToIndex();
            int fromIndex = FromIndex();

            PointF[] pointsOnScreen = new PointF[toIndex - fromIndex + 3];

            var maskPoints = MaskPoints;

            // data starts from index 1, index 0 and the index after the data hold the extended points.
            int pointsOnScreenIndex = 1;

            for (int index = fromIndex; index <= toIndex; ++index)
            {
                MaskPoint maskPoint = maskPoints[index];

                double screenXValue = FrequencyToScreenX(maskPoint.FrequencyValue);
                double screenYValue = YValueToScreenY(maskPoint.LimitYValue);

                PointF point = new PointF((float)screenXValue, (float)screenYValue);

                pointsOnScreen[pointsOnScreenIndex] = point;
                pointsOnScreenIndex++;
            }

            PointF firstDrawnPoint = pointsOnScreen[1];
            PointF lastDrawnPoint = pointsOnScreen[pointsOnScreenIndex - 1];

            // This is the same pixel row that YValueToScreenY gives for the y range's high value
            // (Bottom - 2 - Height equals Top - 2).
            float yValueCorrespondingToTop = DrawingBounds.Top - SpaceBelowXAxis;

            PointF extendFirstPointToTop = new PointF(firstDrawnPoint.X, yValueCorrespondingToTop);
            PointF extendLastPointToTop = new PointF(lastDrawnPoint.X, yValueCorrespondingToTop);

            // These two points add vertical edges from the first and last drawn limit points up to
            // the top row, bounding the shaded area above the limit line.
            pointsOnScreen[0] = extendFirstPointToTop;
            pointsOnScreen[pointsOnScreenIndex] = extendLastPointToTop;

            return pointsOnScreen;
        }

        private GraphicsPath? CreateFillPath()
        {
            byte[] types;
            int index, lastIndex;
            var points = GetPointsOnScreen();

            {
                var count = points.Length;
                types = new byte[count];
                lastIndex = count - 1;
            }

            // Every point starts as a straight line segment from its predecessor.
            for (index = 0; index < types.Length; index++)
            {
                types[index] = (byte)PathPointType.Line;
            }

            // The first point opens the figure, and the last point's CloseSubpath flag joins it
            // back to that first point.
            types[0] = (byte)PathPointType.Start;
            types[lastIndex] = (byte)(PathPointType.Line | PathPointType.CloseSubpath);

            return new GraphicsPath(points, types);
        }

        /// <summary>
        /// Pixel offset subtracted in both the y mapping and the top row, so the two stay aligned.
        /// </summary>
        private const int SpaceBelowXAxis = 2;
    }
}
