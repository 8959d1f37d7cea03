/*
 * Wraps an FIR filter whose coefficients are designed by an IFilters service and whose running
 * state lives in an IFIR64State, both resolved from Velbebex.SimpleIoC. The factory methods divide
 * frequencies by the sampling rate and pick the tap count, a Hamming window and normalisation. The
 * constructors validate, design the taps into a fresh array and hand it to the state through
 * Alloc. Run and ClearDelayLine then go through that state, and the finalizer disposes it.
 */
using System;
using System.Linq;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using Velbebex.Interfaces.Performance;

namespace BrivaVik.Filters
{
    public class FilterD
    {
        protected IFIR64State pState;

        protected int tapCount;
        protected WindowType windowType;

        #region factory methods
        /// <summary>
        /// Tap count scales with the ratio of sampling to corner frequency: 48000/100/30 truncates
        /// to 16 taps, while 48000/1000/30 = 1.6 becomes 1 and is raised to the minimum of 8.
        /// </summary>
        public static FilterD LowPass(double CornerFrequency, double SamplingFrequency)
        {
            return new FilterD(FilterKind.LowPass, CornerFrequency/SamplingFrequency, Math.Max((int)(SamplingFrequency / CornerFrequency / 30), 8), WindowTypes.Hamming, true);
        }

        /// <summary>
        /// High-pass, band-pass and band-stop all use a fixed 32 taps.
        /// </summary>
        public static FilterD HighPass(double CornerFrequency, double SamplingFrequency)
        {
            return new FilterD(FilterKind.HighPass, CornerFrequency / SamplingFrequency, 32, WindowTypes.Hamming, true);
        }

        public static FilterD BandPass(RangeD Band, double SamplingFrequency)
        {
            var band = new RangeD(Band.Low / SamplingFrequency, Band.High / SamplingFrequency);
            return new FilterD(FilterKind.BandPass, band, 32, WindowTypes.Hamming, true);
        }

        public static FilterD BandStop(RangeD Band, double SamplingFrequency)
        {
            var band = new RangeD(Band.Low / SamplingFrequency, Band.High / SamplingFrequency);
            return new FilterD(FilterKind.BandStop, band, 32, WindowTypes.Hamming, true);
        }
        #endregion

        // for lowpass and highpass
        public FilterD(FilterKind type, double rFreq, int tapCount, WindowTypes windowType, bool normalise)
        {
            // rFreq is relative to the sampling rate, so it must lie strictly between 0 and 0.5,
            // the Nyquist limit; for example, 1000 Hz at 8000 Hz gives 0.125.
            if (rFreq <= 0.0)
                throw new ArgumentOutOfRangeException("rFreq", "low frequency must be greater than 0.");

            if (rFreq >= 0.5)
                throw new ArgumentOutOfRangeException("rFreq", "low frequency must be less than 0.5.");

            if (tapCount < 8) // "taps" is the count of the filter coefficients
                throw new ArgumentOutOfRangeException("tapCount", "size must be as least eight.");

            
            this.tapCount = tapCount;
            double[] coefficeints = new double[tapCount];
            // The window is stored in converted form for use by the design call below.
            this.windowType = Filter.ConvertWindowType(windowType);
            if (type == FilterKind.LowPass)
                Velbebex.SimpleIoC.Current.Resolve<IFilters>().FIRGenLowpass(rFreq, coefficeints, this.windowType, normalise);
            else if (type == FilterKind.HighPass)
                Velbebex.SimpleIoC.Current.Resolve<IFilters>().FIRGenHighpass(rFreq, coefficeints, this.windowType, normalise);
            else
                throw new NotSupportedException(string.Format("Request for unsupported filter type {0}.", type));

            pState = Velbebex.SimpleIoC.Current.Resolve<IFIR64State>();
            pState.Alloc(coefficeints);
        }

        // for bandpass and bandstop
        public FilterD(FilterKind type, RangeD rRange, int tapCount, WindowTypes windowType, bool normalise)
        {
            // Only the outer edges are checked, and each edge is a fraction of the sampling rate.
            if (rRange.Low <= 0.0)
                throw new ArgumentOutOfRangeException("Low", "The starting edge must be greater than zero.");

            if (rRange.High >= 0.5)
                throw new ArgumentOutOfRangeException("High", "The ending edge must be less than the Nyquist frequency.");

            if (tapCount < 8) // "taps" is the count of the filter coefficients
                throw new ArgumentOutOfRangeException("tapCount", "size must be as least eight.");

            this.tapCount = tapCount;
            double[] coefficeints = new double[tapCount];
            this.windowType = Filter.ConvertWindowType(windowType);

            if (type == FilterKind.BandPass)
                Velbebex.SimpleIoC.Current.Resolve<IFilters>().FIRGenBandpass(rRange.Low, rRange.High, coefficeints, this.windowType, normalise);
            else if (type == FilterKind.BandStop)
                Velbebex.SimpleIoC.Current.Resolve<IFilters>().FIRGenBandstop(rRange.Low, rRange.High, coefficeints, this.windowType, normalise);
            else
                throw new NotSupportedException(string.Format("Request for unsupported filter type {0}.", type));

            pState = Velbebex.SimpleIoC.Current.Resolve<IFIR64State>();
            pState.Alloc(coefficeints);
        }

        /// <summary>
        /// pState stays null when a constructor throws before resolving it, and the finalizer still
        /// runs for that object, so the null check is needed.
        /// </summary>
        ~FilterD()
        {
            if (pState != null)
                ((IDisposable)pState).Dispose();
        }

        public SignalD Run(SignalD signal)
        {
            // If CloneEmpty does not give a SignalD, null is returned and nothing is filtered.
            var ret = signal.CloneEmpty() as SignalD;
            if(ret != null)
            {
                ret.Data = new double[signal.Data.Length];
                pState.Run(signal.Data, ret.Data);
                // tapCount / 2 is integer division, so 32 and 33 taps both shift the start back by
                // 16 steps of ScaleX.
                ret.OffsetX -= tapCount / 2 * ret.ScaleX; // correct the translation in FIR filtering
                ret.Invalidate();
            }
            return ret;
        }

        public void ClearDelayLine()
        {
            ClearDelayLine(0.0);
        }

        public void ClearDelayLine(double value)
        {
            // The delay line handed to the state has one slot per tap, each set to value;
            // ClearDelayLine() passes 0.0.
            double[] data = new double[tapCount];
            ArrayTools.SetValue(data, value);
            pState.SetDelayLine(data);
        }
    }
}
