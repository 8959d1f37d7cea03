/*
 * Keeps one bobbing harmonic marker per vibration source. It refreshes the marker's frequency,
 * code, colour and unit as new values arrive, and gives callers the same dictionary. Clear drops
 * every entry.
 */
using System.Drawing;

using NoiseVibrationHarshness.Vibrations;

using Velbebex.Common;

using BrivaVik.Units;

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls.FFTLineGraph
{
    public class RealTimeFrequencyMarkers
    {
        private readonly Dictionary<Vibration, BobbingHarmonicMarker> _frequencyMarkers = new();

        /// <summary>
        /// Returns the live dictionary itself, so changes made by callers affect this instance.
        /// </summary>
        public Dictionary<Vibration, BobbingHarmonicMarker> FrequencyMarkers => _frequencyMarkers;

        public void UpdateFrequencyPoint(Vibration id, float frequency, string code, Color color, UnitBase unit)
        {
            try
            {
                _frequencyMarkers.TryGetValue(id, out BobbingHarmonicMarker frequencyPoint);

                frequencyPoint.Id = id;
                frequencyPoint.Frequency = frequency;
                frequencyPoint.Code = code;
                frequencyPoint.Color = color;
                frequencyPoint.Unit = unit;

                // The indexer assignment stores the updated marker under id and adds the key if it
                // is absent.
                _frequencyMarkers[id] = frequencyPoint;
            }
            catch (KeyNotFoundException e)
            {
                Tracer.WriteInfo("Warn: " + e);
            }
        }

        public void Clear()
        {
            _frequencyMarkers.Clear();
        }
    }
}
