using System;
using Velbebex.Numerics;

namespace NoiseVibrationHarshness
{
    /// <summary>
    /// Event data carrying the location of a signal marker.
    /// </summary>
    public class SignalMarkerEventArgs : EventArgs
    {
        /// <summary>
        /// The field is readonly and set only in the constructor, so handlers read the location the
        /// event was raised with.
        /// </summary>
        private readonly NumericRange<double> markerLocation;

        /// <summary>
        /// The <see cref="SignalMarkerEventArgs"/> constructor.
        /// </summary>
        /// <param name="markerLocation">The location of the marker.</param>
        public SignalMarkerEventArgs(NumericRange<double> markerLocation)
        {
            this.markerLocation = markerLocation;
        }

        /// <summary>
        /// The location of the marker.
        /// </summary>
        public NumericRange<double> MarkerLocation
        {
            get { return markerLocation; }
        }
    }
}
