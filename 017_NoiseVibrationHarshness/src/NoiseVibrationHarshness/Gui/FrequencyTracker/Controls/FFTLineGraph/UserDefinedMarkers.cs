/*
 * Holds the user's markers plus an optional harmonic marker, and finds the one under the cursor by
 * testing handle hit areas in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph
{
	public class UserDefinedMarkers
	{
		/// <summary>Gets or sets the horizontal graph markers displayed. </summary>
		public Marker[] HorizontalMarkers { get; set; }

		/// <summary>Gets or sets the vertical graph markers displayed. </summary>
		public Marker[] VerticalMarkers { get; set; }
		
		public HarmonicMarker HarmonicMarker { get; set; }

		/// <summary>
		/// VerticalMarkers come first on the y axis, then the harmonic marker on the x axis, then
		/// HorizontalMarkers on the x axis.
		/// </summary>
		public IEnumerable<System.Tuple<MarkerHandle, Axis>> MarkerHandles(Axis xAxis, Axis yAxis)
		{
			foreach(var horizontalHandle in MarkerHandle.ForAxis(VerticalMarkers, yAxis).Select(a => Tuple.Create(a, yAxis)))
			{
				yield return horizontalHandle;
			}
			
			// virtual marker to display harmonic component
			if(HarmonicMarker != null)
				yield return Tuple.Create(new MarkerHandle{Marker = HarmonicMarker}, xAxis);

			foreach (var verticalHandle in MarkerHandle.ForAxis(HorizontalMarkers, xAxis).Select(a => Tuple.Create(a, xAxis)))
			{
				yield return verticalHandle;
			}			
		}

		public Marker MarkerToHandle(PointF cursor, RectangleF graphArea, Axis xAxis, Axis yAxis)
		{
			// FirstOrDefault takes the earliest hit. A set HarmonicMarker, whose hit area is the
			// whole graph, claims any cursor inside it before HorizontalMarkers are tried. Null
			// means nothing was hit.
			var overMarker = MarkerHandles(xAxis, yAxis).FirstOrDefault(a => a.Item1.HitArea(a.Item2, graphArea).Contains(cursor));
			return overMarker == null ? null : overMarker.Item1.Marker;
		}
	}
}
