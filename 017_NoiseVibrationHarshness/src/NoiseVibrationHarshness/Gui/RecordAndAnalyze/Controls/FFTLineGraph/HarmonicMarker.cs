namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls.FFTLineGraph
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// HarmonicMarker keeps track of the harmonic locations.
    /// </summary>
    public class HarmonicMarker : Marker
    {
        /// <summary>
        /// The number of harmonics to display, starting from the first harmonic.
        /// </summary>
        private int _displayHarmonics;
        /// <summary>
        /// With the marker at 50 and a count of 3, harmonics 50, 100 and 150 are produced before
        /// the axis range filter is applied.
        /// </summary>
        public int DisplayHarmonics
        {
            get { return _displayHarmonics; }
            // No check here: zero yields no harmonics, and a negative count makes
            // ActiveHarmonicsOnAxis throw while the marker is active.
            set { _displayHarmonics = value; }
        }

        /// <summary>
        /// Gets an harmonic of this Marker.
        /// </summary>
        /// <param name="n">The nth harmonic, starting at 1.</param>
        public double Harmonic(int n, Axis axis) => n * ValueInUnits(axis.Units);

        /// <summary>
        /// Gets an enumerable containing the active harmonics within the specified axis's range. 
        /// The harmonic number and its value are contained in the tuple. 
        /// </summary>
        public IEnumerable<(int n, double value)> ActiveHarmonicsOnAxis(Axis axis)
            => !Active ? Array.Empty<(int, double)>() : 
               Enumerable.Range(1, DisplayHarmonics).
               Select(a => (a, Harmonic(a, axis))).
               Where(a => axis.Range.Includes(a.Item2));
    }
}
