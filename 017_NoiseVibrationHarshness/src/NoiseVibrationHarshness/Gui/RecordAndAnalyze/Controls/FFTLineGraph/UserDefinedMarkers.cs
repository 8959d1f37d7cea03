/*
 * Holds the user's horizontal, vertical and harmonic markers and turns them into draggable handles
 * for hit testing. MarkerHandles yields the x-axis handles, then the y-axis handles, and the
 * harmonic handle last. MarkerToHandle takes the first handle in that order whose hit area
 * contains the cursor. A harmonic marker's hit area is the whole graph area, so it is picked only
 * when no individual handle is under the cursor.
 */
using System.Drawing;

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls.FFTLineGraph
{
    public class UserDefinedMarkers
    {
        /// <summary>Markers whose members the caller sets after construction (as a loaded file gives them).</summary>
        [System.Diagnostics.CodeAnalysis.SetsRequiredMembers]
        public UserDefinedMarkers()
        {
        }

        public required Marker[] HorizontalMarkers { get; set; }
        public required Marker[] VerticalMarkers { get; set; }

        public required HarmonicMarker HarmonicMarker { get; set; }

        /// <summary>
        /// Individual markers and their draggable handles
        /// </summary>
        public IEnumerable<Tuple<MarkerHandle, Axis>> MarkerHandles(Axis xAxis, Axis yAxis)
        {
            // ForAxis keeps one handle per displayed value, so stacked markers give a single
            // handle to grab.
            IEnumerable<Tuple<MarkerHandle, Axis>> query = 
                             MarkerHandle.ForAxis(HorizontalMarkers, xAxis)
                                .Select(a => Tuple.Create(a, xAxis));

            IEnumerable<Tuple<MarkerHandle, Axis>> query2 =
                             MarkerHandle.ForAxis(VerticalMarkers, yAxis)
                                .Select(a => Tuple.Create(a, yAxis));

            foreach (Tuple<MarkerHandle, Axis> h in query)
                yield return h;
            foreach (Tuple<MarkerHandle, Axis> v in query2)
                yield return v;
            {
                // The harmonic handle is paired with the x axis.
                var h = new MarkerHandle { Marker = HarmonicMarker };
                yield return Tuple.Create(h, xAxis);
            }
        }

        public Marker? MarkerToHandle(PointF cursor, RectangleF graphArea, Axis xAxis, Axis yAxis)
        {
            Tuple<MarkerHandle, Axis>? markerTuple = MarkerHandles(xAxis, yAxis)
                                        .FirstOrDefault(m => m.Item1.HitArea(m.Item2, graphArea).Contains(cursor));
            // This happens when the cursor is outside the graph area and away from every handle.
            if (markerTuple is null)
                return null;
            return markerTuple.Item1.Marker;
        }
    }
}
