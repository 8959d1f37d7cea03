using System.Drawing;

using MelnoZa.Common;

using NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls.FFTLineGraph;

using BrivaVik.Ranges;

using System.Windows.Forms;

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls.FFTLineGraph
{
    public class MarkerHandle
    {
        /// <summary>
        /// With HandleSize 6, HandleArea is an 18 by 18 square whose top-left corner is 6 px left
        /// of and above the handle centre.
        /// </summary>
        public const float HandleSize = 6;
        /// <summary>
        /// A hit box around a handle is 2 * 6 + 10 = 22 px wide and starts 11 px before the centre,
        /// so it is centred on the handle.
        /// </summary>
        public const float HitAreaBreadth = 10;

        public required Marker Marker { get; set; }

        /// <summary>
        /// One handle per displayed value on the axis. Inactive markers come first, then those closest to the axis range.
        /// </summary>
        public static IEnumerable<MarkerHandle> ForAxis(IEnumerable<Marker> axisMarkers, Axis axis)
            => axisMarkers.OrderBy(a => a.Active)
                .ThenBy(a => Math.Abs(a.Value - axis.Range.Limit(a.ValueInUnits(axis.Units))))
                .Select(a => new MarkerHandle { Marker = a })
                .GroupBy(a => a.Marker.DisplayValueOnAxis(axis)) // group markers
                .Select(a => a.First());

        public PointF? HandleCentre(Axis axis, RectangleF graphArea)
        {
            // An inactive harmonic marker has no handle, so HandleArea also returns null for it.
            if (Marker is HarmonicMarker && !Marker.Active)
                return null;

            double frequency = Marker.DisplayValueOnAxis(axis);

            if (Marker.Orientation == Orientation.Horizontal)
            {
                // A horizontal marker's handle sits below the graph, at Bottom + 9, with x rounded
                // to a whole pixel.
                float x = (float)Math.Round(axis.Range.MappingToRange(graphArea.XAxisRange().ToRangeD()).Invoke(frequency));

                return new PointF(x, graphArea.Bottom + HandleSize + HandleSize / 2);
            }
            else // Vertical
            {
                // A reversed mapping is used because screen y grows downwards; the handle sits at
                // Left - 9.
                float y = (float)Math.Round(axis.Range.MappingToReverseRange(graphArea.YAxisRange().ToRangeD()).Invoke(frequency));

                return new PointF(graphArea.Left - HandleSize - HandleSize / 2, y);
            }
        }

        /// <summary>
        /// The hit area for grabbing a valid handle of a marker
        /// </summary>
        public RectangleF? HandleArea(Axis axis, RectangleF graphArea)
        {
            if (HandleCentre(axis, graphArea) is not PointF handleCentre)
                return null;

            return new RectangleF(
                    handleCentre.X - HandleSize,
                    handleCentre.Y - HandleSize,
                    HandleSize * 2 + 6, HandleSize * 2 + 6
                );
        }

        /// <summary>
        /// The area in which the mouse cursor should be in to be able to click on and grab the handle of a Marker
        /// </summary>
        public RectangleF HitArea(Axis axis, RectangleF graphArea)
        {
            // For harmonic markers, the whole graph area is the hit area
            if (Marker is HarmonicMarker)
                return graphArea;

            // Only harmonic markers can get a null centre, and they returned above, so the
            // null-forgiving access holds here.
            PointF handleCentre = HandleCentre(axis, graphArea)!.Value;
            if (!Marker.IsActiveOnAxis(axis))
            {
                // Hit area around the handle only
                return new RectangleF(
                        handleCentre.X - HandleSize - HitAreaBreadth / 2,
                        handleCentre.Y - HandleSize - HitAreaBreadth / 2,
                        HandleSize * 2 + HitAreaBreadth, HandleSize * 2 + HitAreaBreadth
                    );
            }
            else if (Marker.Orientation == Orientation.Horizontal)
            {
                // This is a 22 px column from the graph top to Bottom + 18, which covers the
                // handle centred at Bottom + 9.
                return new RectangleF(
                        handleCentre.X - HandleSize - HitAreaBreadth / 2, graphArea.Top,
                        HandleSize * 2 + HitAreaBreadth, graphArea.Height + 2 * HandleSize + 6
                    );
            }
            else // Vertical
            {
                // This is a row from Left - 15 to Right + 3, which covers the handle at Left - 9.
                return new RectangleF(
                        handleCentre.X - HandleSize, handleCentre.Y - HandleSize - HitAreaBreadth / 2,
                        graphArea.Width + 2 * HandleSize + 6, HandleSize * 2 + HitAreaBreadth
                    );
            }
        }
    }
}
