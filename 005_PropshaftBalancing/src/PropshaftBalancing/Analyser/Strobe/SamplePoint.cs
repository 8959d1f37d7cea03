/*
 * Cuts one fixed-length window out of a signal: PopField copies it from the output data, resamples
 * it with the row rate and keeps its peak-to-peak value, which Magnitude and SubCycle then expose.
 */
using System;
using Velbebex.Automotive.DSP;
using BrivaVik.Signals;
using SignalF = BrivaVik.Signals.SignalF;

namespace PropshaftBalancing.Analyser.Strobe
{
    internal sealed class SamplePoint
    {
        private int _winStart;
        private float[] _data;
        private float _filterCenterValue;
        private readonly int _winLength;

        public SamplePoint(int winStart, int winLength)
        {
            _winStart = winStart;
            _winLength = winLength;
        }

        public float Magnitude=> _filterCenterValue;

        private void F_FilterCenterValue_EC(float value) => _filterCenterValue = value;
        public int Length => _winLength;
        public float[] PopField(SignalF output, int rowRate)
        {
            // Copies only if the window ends strictly before the data does (start 100, length 50
            // needs at least 151 samples); otherwise it returns null and leaves earlier values
            // unchanged.
            if ((_winStart + Length) < output.Data.Length)
            {
                _data = new float[Length];
                Array.Copy(output.Data, _winStart, _data, 0, Length);
                _data = Velbebex.Automotive.DSP.Resample.LinearResample.Resample(_data, rowRate);
                F_FilterCenterValue_EC(ProcessingFunctions.PeakToPeak(_data));
                return _data;
            }
            return null;
        }

        /// <summary>
        /// Gives an empty array, not null, until a PopField call succeeds.
        /// </summary>
        public float[] SubCycle => _data ?? Array.Empty<float>();
    }
}
