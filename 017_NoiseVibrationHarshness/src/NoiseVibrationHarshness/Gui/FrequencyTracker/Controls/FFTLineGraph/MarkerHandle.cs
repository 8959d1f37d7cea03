/*
 * Turns graph markers into on-screen handles. ForAxis wraps an axis's markers into MarkerHandle
 * objects, one per displayed value. HandleCentre maps a marker's value to a pixel point beside the
 * graph area: below its bottom edge for horizontal orientation, left of its left edge otherwise.
 * HandleArea and HitArea build drawing and mouse-picking rectangles around that point.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MelnoZa.Common;
using BrivaVik.Units;
using Range=BrivaVik.Ranges.Range;

namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph
{
    public partial class MarkerHandle
    {
        public const float HandleSize = 6;
        public const float HitAreaBreadth = 10;
        
        public Marker Marker { get; set; }

        /// <summary>
        /// Inactive markers sort first, then those whose Value lies nearest its axis-range Limit.
        /// Grouping on the displayed value keeps the first of each group, so two markers both shown
        /// at 100 yield one handle, the inactive one if either is.
        /// </summary>
        public static IEnumerable<MarkerHandle> ForAxis(IEnumerable<Marker> axisMarkers, Axis axis)
        {
            // using this to remove horizontal markers with same value and get uniqe markers from it
            return axisMarkers.OrderBy(a => a.Active).ThenBy(a => Math.Abs(a.Value - axis.Range.Limit(a.ValueInUnits(axis.Units)))).Select(a => new MarkerHandle { Marker = a }).GroupBy(a => a.Marker.DisplayValueOnAxis(axis)).Select(a => a.First());
        }
        
        public PointF? HandleCentre(Axis axis, RectangleF graphArea)
        {
            if (Marker is HarmonicMarker && !Marker.Active)
                return null;

			double value = Marker.DisplayValueOnAxis(axis);
			var axisRangeInPixels = graphArea.XAxisRange().ToRangeD();
			var axisRangeMagnitude = graphArea.YAxisRange().ToRangeD();
			if (Marker.Orientation == Orientation.Horizontal)
			{
				return new PointF((float)Math.Round(axis.Range.MappingToRange(axisRangeInPixels)(value)), 
                    graphArea.Bottom + TextRectSize + BevelMargin);
			}
			else
			{
				// Unlike the X case, Y uses the reverse mapping, so the value runs against the
				// direction of the Y pixel range; both coordinates are rounded to whole pixels.
				return new PointF( graphArea.Left - TextRectSize - BevelMargin,
				(float)Math.Round(axis.Range.MappingToReverseRange(axisRangeMagnitude)(value)));
			}
        }
        
        public RectangleF? HandleArea(Axis axis, RectangleF graphArea)
        {
            var p = HandleCentre(axis, graphArea);
            if (p == null)
                return null;
            // With HandleSize 6 the box is 2*TextRectSize+12 on each side, starting TextRectSize
            // up and left of the centre.
            return new RectangleF(p.Value.X - TextRectSize, p.Value.Y - TextRectSize, 2*(TextRectSize+HandleSize), 2*(TextRectSize+HandleSize));
        }
        
        public RectangleF HitArea(Axis axis, RectangleF graphArea)
        {
            // harmonic markers are always active when visible
            if (Marker is HarmonicMarker)
                return graphArea;
            
            // Only an inactive harmonic marker gives a null centre, and harmonics have already
            // returned, so Value is present here.
            var p = HandleCentre(axis, graphArea).Value;
            if (!Marker.IsActiveOnAxis(axis))
            {
                return new RectangleF(p.X - TextRectSize - BevelMargin, p.Y - TextRectSize - BevelMargin,
				(TextRectSize + HitAreaBreadth) * 2,(TextRectSize + HitAreaBreadth) * 2);
            }
            else
            {
                // An active marker gets a strip 2*(TextRectSize+10) thick across the graph. For
                // horizontal orientation it runs from the graph top down past the handle band;
                // otherwise it spans the graph's width.
                if (Marker.Orientation == Orientation.Horizontal)
                    return new RectangleF(p.X - TextRectSize - BevelMargin,
					graphArea.Top,(TextRectSize + HitAreaBreadth) * 2, graphArea.Height + 2*(TextRectSize+HandleSize));
                else
                {
                    return new RectangleF(p.X - TextRectSize, p.Y - TextRectSize - BevelMargin,
				graphArea.Width + 2*(TextRectSize+HandleSize), (TextRectSize + HitAreaBreadth) * 2);
                }
            }
        }
        
        
    }
}
