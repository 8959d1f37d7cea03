using System;
using System.Diagnostics;
using Velbebex.Automotive.DSP;
using BrivaVik.Signals;
using BrivaVik.Units;

namespace Velbebex.Automotive.SignalMeasurements
{
    /// <summary>
    /// Make a frequency measurement based on a signal
    /// </summary>
    public class Frequency : IMeasurement
    {
        private const string _measurementName = "Frequency";
        public string Name => _measurementName;

        private double _result;
        public double Result { get { return _result; } private set { _result = value; } }

        public BrivaVik.Units.SIDerivedUnit Unit => new BrivaVik.Units.Frequency();

        public static double Measurement(SignalF signal)
        {
            return Measurement(signal, 0, signal.Length);
        }

        /// <summary>
        /// Averages the time spanned by every run of 8 consecutive crossings and returns the
        /// reciprocal. For example, crossings 1 ms apart span 8 ms, giving 125 Hz. Crossings are
        /// found on the whole signal and kept when their absolute value lies in [start, end], with
        /// end inclusive. Any exception yields 0.
        /// </summary>
        public static double Measurement(SignalF signal, int start, int end)
        {
            try
            {
                //amount of time in seconds of one event
                double eventTime = 0;

                //length of the total time in seconds of the value
                double totalTime = 0;

                //crossing indexes
                int[] crossings = Velbebex.Automotive.DSP.CrossingPoints.Crossings(signal);

                //keep only the crossings inside the requested range
                crossings = Array.FindAll(crossings, c => Math.Abs(c) >= start && Math.Abs(c) <= end);

                //make sure at least one value has been found
                if (crossings.Length == 0)
                {
                    // No crossing lies in the range.
                    return 0;
                }

                //number of envelope events found
                int numEnvelopes = 0;

                //loop over all of the signals
                for (int i = 0; i + 8 < crossings.Length; i += 1)
                {
                    //the index of the current crossing
                    int envelopeCrossing = Math.Abs(crossings[i + 8]);

                    //the index of the prev crossing
                    int prevCrossing = Math.Abs(crossings[i]);

                    //add the amount of seconds of the one event
                    eventTime += (signal.ConvertX(envelopeCrossing) - signal.ConvertX(prevCrossing));

                    //count the number of events
                    numEnvelopes++;
                }

                // Between 1 and 8 crossings lie in the range, which is too few to span one window.
                if (numEnvelopes == 0)
                {
                    return 0;
                }

                //find averaged time
                totalTime = eventTime / numEnvelopes;

                //find frequency
                return 1 / totalTime;
            }
            catch (Exception ex)
            {
                //catch the exception
                Trace.WriteLine("VelbebexMeasurementFrequency Exception: " + ex);

                //return a zero frequency if there was an exception
                return 0;
            }
        }

        /// <summary>
        /// Returns the ID of this measurement
        /// </summary>
        public static int ID()
        {
            // Comes from string.GetHashCode, which on .NET Core and later is seeded per process,
            // so the value holds only within one run.
            return _measurementName.GetHashCode();
        }

        /// <summary>
        /// Makes a frequency measurement
        /// </summary>
        /// <param name="signal">The signal to measure</param>
        public void PerformMeasurement(SignalF signal)
        {
            Result = Measurement(signal);
        }

        public object Clone()
        {
            throw new NotImplementedException();
        }

        public int CompareTo(IMeasurement other)
        {
            throw new NotImplementedException();
        }
    }
}
