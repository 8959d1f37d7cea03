using System;

namespace Velbebex.Interfaces.Performance
{
    /// <summary>A complex number of two 32-bit floats, laid out as Intel IPP's Ipp32fc.</summary>
    public struct Ipp32fc
    {
        public float re;
        public float im;

        public Ipp32fc(float re, float im)
        {
            this.re = re;
            this.im = im;
        }
    }

    /// <summary>The window applied to a designed FIR filter.</summary>
    public enum WindowType
    {
        Bartlett,
        Blackman,
        Hamming,
        Hann,
        Rectangular,
    }

    /// <summary>How the FFT results are scaled.</summary>
    public enum IppsFFTFlagArgs
    {
        /// <summary>The forward transform is divided by the length.</summary>
        IPP_FFT_DIV_FWD_BY_N = 1,
    }

    /// <summary>Speed or accuracy hint of IPP.</summary>
    public enum IppHintAlgorithm
    {
        FFT_ippAlgHintNone = 0,
    }

    /// <summary>Element-wise array arithmetic (in place on the last array unless said otherwise).</summary>
    public interface IMathsArray
    {
        /// <summary>srcDst[i] += src[i].</summary>
        void Add(float[] src, float[] srcDst);

        /// <summary>data[i] = data[i]² for i in [start, start + length).</summary>
        void Square(int start, int length, float[] data);

        /// <summary>dst[i] = √src[i].</summary>
        void SquareRoot(float[] src, out float[] dst);

        /// <summary>dst[i] = |src[i]|.</summary>
        void Abs(float[] src, out float[] dst);
    }

    /// <summary>Arithmetic with a constant, in place.</summary>
    public interface IMathsConstant
    {
        void MultiplyConstant(float[] srcDst, float value);

        void DivideByConstant(float[] srcDst, float value);
    }

    /// <summary>The vector maths of the signal code.</summary>
    public interface IMaths : IMathsArray, IMathsConstant
    {
        /// <summary>dst[i] = |src[i]| for the first <paramref name="length"/> values.</summary>
        void Magnitude(Ipp32fc[] src, float[] dst, int length);

        /// <summary>srcDst[i] = log10(srcDst[i]).</summary>
        void Log10(float[] srcDst);

        /// <summary>srcDst[i] *= src[i] for the first <paramref name="length"/> values.</summary>
        void Multiply(float[] src, float[] srcDst, int length);

        /// <summary>The sample standard deviation (divided by n − 1).</summary>
        float StandardDeviation(float[] data);

        /// <summary>The standard deviation of data[start .. start + length), divided by n − 1 when <paramref name="sample"/>, else by n.</summary>
        float StandardDeviation(int start, int length, float[] data, bool sample);

        /// <summary>The mean of data[start .. start + length).</summary>
        float Mean(int start, int length, float[] data);
    }

    /// <summary>Type conversions of arrays.</summary>
    public interface IConvert
    {
    }

    /// <summary>Block copies.</summary>
    public interface IArray
    {
        /// <summary>Copies <paramref name="length"/> 32-bit values.</summary>
        void Copy32(IntPtr src, IntPtr dst, int length);
    }

    /// <summary>Levels of signals: minimum, maximum, crossings.</summary>
    public interface ILevels
    {
        void MinMax(short[] data, out short min, out short max);

        void MinMax(float[] data, out float min, out float max);

        void MinMax(int start, int length, short[] data, out short min, out short max);

        void MinMax(int start, int length, float[] data, out float min, out float max);

        /// <summary>The largest value of data[start .. start + length).</summary>
        float Max(int start, int length, float[] data);

        /// <summary>The index (into <paramref name="data"/>) of the largest value of data[start .. start + length), and that value.</summary>
        int MaxIndex(int start, int length, float[] data, out float max);

        /// <summary>srcDst[i] = max(src[i], srcDst[i]).</summary>
        void MaxEvery(float[] src, float[] srcDst);

        /// <summary>The number of sign changes in the first <paramref name="length"/> values (as ippsZeroCrossing with ippZCR: a value >= 0 counts as positive).</summary>
        void ZeroCrossingIppZCR(float[] values, int length, out float count);
    }

    /// <summary>Window functions, applied in place.</summary>
    public interface IWindowingFunctions
    {
        void ApplyStandardBlackmanWindowing(float[] data);

        void ApplyHannWindowing(float[] data);

        void ApplyHammingWindowing(float[] data);

        void ApplyBartlettWindowing(float[] data);
    }

    /// <summary>FIR filter design and convolution.</summary>
    public interface IFilters
    {
        /// <summary>Designs a lowpass FIR filter; <paramref name="relativeFrequency"/> is the cut-off over the sampling rate (0 .. 0.5).</summary>
        void FIRGenLowpass(double relativeFrequency, double[] taps, WindowType windowType, bool normalise);

        void FIRGenHighpass(double relativeFrequency, double[] taps, WindowType windowType, bool normalise);

        void FIRGenBandpass(double relativeLowFrequency, double relativeHighFrequency, double[] taps, WindowType windowType, bool normalise);

        void FIRGenBandstop(double relativeLowFrequency, double relativeHighFrequency, double[] taps, WindowType windowType, bool normalise);

        /// <summary>The linear convolution from element <paramref name="lowLag"/> on (as ippsConvBiased): r[k] = Σ src1[n]·src2[k + lowLag − n], k = 0 .. src1.Length − 1.</summary>
        float[] ConvBiased(float[] src1, float[] src2, int lowLag);
    }

    /// <summary>A single-precision FIR filter with its delay line.</summary>
    public interface IFIR32State : IDisposable
    {
        void Alloc(float[] taps);

        void Run(float[] src, float[] dst);

        void SetDelayLine(float[] delayLine);
    }

    /// <summary>A double-precision FIR filter with its delay line.</summary>
    public interface IFIR64State : IDisposable
    {
        void Alloc(double[] taps);

        void Run(double[] src, double[] dst);

        void SetDelayLine(double[] delayLine);
    }

    /// <summary>A FIR filter with double-precision taps over single-precision data.</summary>
    public interface IFIR6432State : IDisposable
    {
        void Alloc(double[] taps);

        void Run(float[] src, float[] dst);

        void SetDelayLine(float[] delayLine);
    }

    /// <summary>A real forward FFT of 2^order points.</summary>
    public interface IFFT32State : IDisposable
    {
        void Alloc(int order, IppsFFTFlagArgs flag, IppHintAlgorithm hint);

        /// <summary>Transforms 2^order real values into the 2^(order−1) + 1 complex values of the half spectrum (CCS format).</summary>
        void Forward(float[] src, Ipp32fc[] dst);
    }
}
