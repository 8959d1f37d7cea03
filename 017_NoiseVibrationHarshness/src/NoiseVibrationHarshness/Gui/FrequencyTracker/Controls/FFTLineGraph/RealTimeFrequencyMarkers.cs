/*
 * Keeps one BobbingHarmonicMarker per Vibration and refreshes its frequency, colour, code, id and
 * unit as live values arrive; Clear drops all of them.
 */
using System.Collections.Generic;
using System.Drawing;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Common;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph
{
	public class RealTimeFrequencyMarkers
	{
		private readonly Dictionary<Vibration, BobbingHarmonicMarker> _frequencyMarkers = new Dictionary<Vibration, BobbingHarmonicMarker>();
		
		public Dictionary<Vibration, BobbingHarmonicMarker> FrequencyMarkers { get { return _frequencyMarkers; } }

		public void UpdateFrequencyPoint(Vibration id, float frequency, string code, Color color, UnitBase unit)
		{
			try
			{
				// The marker is read with TryGetValue and stored back under the same key. A
				// KeyNotFoundException raised in this block is logged through Tracer instead of
				// propagating.
				BobbingHarmonicMarker marker;
				_frequencyMarkers.TryGetValue(id, out marker);
				marker.Frequency = frequency;
				marker.Color = color;
				marker.Code = code;

				_frequencyMarkers[id] = marker;
				marker.Id = id;
				marker.Unit = unit;
			}
			catch(KeyNotFoundException ex)
			{
				Tracer.WriteInfo("Key not found exception in FrequencyMarkers : " + ex.ToString());
			}
		}

		public void Clear()
		{
			_frequencyMarkers.Clear();
		}
	}
}
