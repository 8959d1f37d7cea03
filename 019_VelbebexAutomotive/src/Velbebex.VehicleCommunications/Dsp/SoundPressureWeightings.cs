/*
 * Turns voltage readings or a voltage spectrum into sound pressure levels in dB, with an optional
 * A, B or C frequency weighting added. The static ApplyWeighting handles one value at frequency
 * scaleX. The instance ApplyWeighting rescales a whole spectrum to dB against VRef and adds a
 * per-bin weighting curve. Each instance caches one curve per weighting and reuses it while the
 * bin spacing and bin count still fit.
 */
using System;
using Velbebex.Interfaces;
using Velbebex.Interfaces.Performance;
using BrivaVik.Signals;

namespace Velbebex.Automotive.DSP 
{
    /// <summary>
    /// Class to represent sound pressure weighting filtering and returning back either the weighted SPL value
    /// or its spectrum
    /// </summary>
    public class SoundPressureWeightings
    {
        /// <summary>
        /// This is the reference voltage for the spectrum path: a bin of 9E-06 V is ten times VRef
        /// and becomes 20 dB.
        /// </summary>
        public const float VRef = 9E-07f;

        /// <summary>
        /// The method uses the standard distribution formula based sound weighting described here:
        /// http://www.mathworks.com/matlabcentral/fileexchange/46819-c-weighting
        /// </summary>
        public static double ApplyWeighting(double valueInVolts, double scaleX, SPLWeighting splWeighting)
        {
            // Single values go through the Ta144 pascal conversion, not VRef, so this level is
            // referenced to 20 µPa.
            var decibelSpl = SoundPressureConverter.ConvertTa144VoltsToDecibels(valueInVolts);
            double weightedSpl;
            switch (splWeighting)
            {
                case SPLWeighting.A:
                    // Index 1 makes the weighting frequency equal scaleX, so pass hertz; at 1000
                    // Hz the A correction is about zero dB.
                    weightedSpl = decibelSpl + CalculateAWeightingAtIndex(1, scaleX);
                    break;
                case SPLWeighting.B:
                    weightedSpl = decibelSpl + CalculateBWeightingAtIndex(1, scaleX);
                    break;
                case SPLWeighting.C:
                    weightedSpl = decibelSpl + CalculateCWeightingAtIndex(1, scaleX);
                    break;
                // Any other SPLWeighting value returns the unweighted level.
                default:
                    weightedSpl = decibelSpl;
                    break;
            }

            return weightedSpl;
        }

        public void ApplyWeighting(SignalF spectrum, SPLWeighting splWeighting)
        {
            // The data must hold linear voltages; after this call it holds dB values, and the
            // weighting curve is added to those.
            ConvertToSpl(spectrum.Data); // convert the data 

            // With no matching weighting, the spectrum stays in unweighted dB.
            switch (splWeighting)
            {
                case SPLWeighting.A:
                    ApplyWeightingG(CalculateAWeighting(spectrum.Length, spectrum.ScaleX), spectrum.Data);
                    break;

                case SPLWeighting.B:
                    ApplyWeightingG(CalculateBWeighting(spectrum.Length, spectrum.ScaleX), spectrum.Data);
                    break;

                case SPLWeighting.C:
                    ApplyWeightingG(CalculateCWeighting(spectrum.Length, spectrum.ScaleX), spectrum.Data);
                    break;
            }
        }

        private static float CalculateAWeightingAtIndex(int index, double scaleX)
        {
            // Bin index times bin spacing gives hertz; at bin 0, a is zero and the log gives
            // negative infinity.
            var x = index * scaleX;
            var a = (Math.Pow(12194.217, 2) * Math.Pow(x, 4)) / (
                                                                (Math.Pow(x, 2) + Math.Pow(20.598997, 2)) *
                                                                Math.Sqrt((Math.Pow(x, 2) + Math.Pow(107.65265, 2)) * (Math.Pow(x, 2) + Math.Pow(737.86223, 2))) *
                                                                (Math.Pow(x, 2) + Math.Pow(12194.217, 2)));
            // The 2.0 dB offset lifts the A curve to about 0 dB at 1 kHz.
            return (float)(2.0 + (20 * Math.Log10(a)));
        }

        private static float CalculateBWeightingAtIndex(int index, double scaleX)
        {
            var x = index * scaleX;
            // The B curve uses a cubic numerator and a single square-root term at 158.5.
            var b = (Math.Pow(12194.217, 2) * Math.Pow(x, 3)) / (
                                                                (Math.Pow(x, 2) + Math.Pow(20.598997, 2)) *
                                                                Math.Sqrt(Math.Pow(x, 2) + Math.Pow(158.5, 2)) *
                                                                (Math.Pow(x, 2) + Math.Pow(12194.217, 2)));
            return (float)(0.17 + (20 * Math.Log10(b)));
        }

        private static float CalculateCWeightingAtIndex(int index, double scaleX)
        {
            // IEC 651 - setion 4.5 - formula 1.14
            var x = index * scaleX;
            // The C curve keeps only the two outer terms with a squared numerator, and it is also
            // negative infinity at 0 Hz.
            var a = (Math.Pow(12194.217, 2) * Math.Pow(x, 2)) / 
                    ((Math.Pow(x, 2) + Math.Pow(20.598997, 2)) * (Math.Pow(x, 2) + Math.Pow(12194.217, 2)));
            return (float)(0.062 + (20 * Math.Log10(a)));
        }

        private static void ApplyWeightingG(float[] temp, float[] data)
        {
            // The math service is resolved on each call, and the dB curve is combined with the
            // bins through IMaths.Add.
            var maths = SimpleIoC.Current.Resolve<IMaths>();
            maths.Add(temp, data);
        }

        private static void ConvertToSpl(float[] data)
        {
            IMaths maths = SimpleIoC.Current.Resolve<IMaths>();
            // The order matters: dividing by VRef before Log10 and scaling by 20 afterwards yields
            // 20·log10(v/VRef) per bin.
            maths.MultiplyConstant(data, 1.0f / VRef); // divide by reference value
            maths.Log10(data); // convert to log
            maths.MultiplyConstant(data, 20.0f); // convert to dB
	    }

        private float[] CalculateAWeighting(int size, double scaleX)
        {
            // The curve is rebuilt when none exists, the cached one is too short, or scaleX
            // differs by exact comparison. A longer cached curve is returned as is, so it may hold
            // more bins than the spectrum.
            if (this.aWeighting == null || this.aWeighting.Length < size || this.aScaleX != scaleX)
            {
                this.aScaleX = scaleX;
                this.aWeighting = new float[size];
                for (var i = 0; i < size; ++i)
                {
                    this.aWeighting[i] = CalculateAWeightingAtIndex(i, scaleX);
                }
            }

            return this.aWeighting;
        }

        private float[] CalculateBWeighting(int size, double scaleX)
        {
            // The B curve follows the same cache rule, in separate fields, so switching weightings
            // keeps the other curves.
            if (this.bWeighting == null || this.bWeighting.Length < size || this.bScaleX != scaleX)
            {
                this.bScaleX = scaleX;
                this.bWeighting = new float[size];
                for (var i = 0; i < size; ++i)
                {
                    this.bWeighting[i] = CalculateBWeightingAtIndex(i, scaleX);
                }
            }

            return this.bWeighting;
        }

        private float[] CalculateCWeighting(int size, double scaleX)
        {
            if (this.cWeighting == null || this.cWeighting.Length < size || this.cScaleX != scaleX)
            {
                this.cScaleX = scaleX;
                this.cWeighting = new float[size];
                for (var i = 0; i < size; ++i)
                {
                    this.cWeighting[i] = CalculateCWeightingAtIndex(i, scaleX);
                }
            }

            return this.cWeighting;
        }

        /// <summary>
        /// These are cached dB curves, one per weighting, indexed by bin and null until first use.
        /// </summary>
        private float[] aWeighting;
        private float[] bWeighting;
        private float[] cWeighting;
        /// <summary>
        /// These hold the bin spacing each cached curve was built for, compared exactly against the
        /// next request.
        /// </summary>
        private double aScaleX;
        private double bScaleX;
        private double cScaleX;
    }
}
