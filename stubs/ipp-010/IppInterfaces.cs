// Stand-in for the shared framework of 004 Core (Velbebex.SimpleIoC and the Velbebex.Interfaces.Performance
// interfaces), which is being written on another branch;
// it leaves the build of 010 as soon as 004 holds these types.
using System;

namespace Velbebex
{
    public sealed class SimpleIoC
    {
        public static SimpleIoC Current { get; } = new SimpleIoC();
        public T Resolve<T>() => throw new NotSupportedException(typeof(T).Name);
    }
}

namespace Velbebex.Interfaces.Performance
{
    public struct Ipp32fc { public float re; public float im; }
    public enum WindowType { Bartlett, Blackman, Hamming, Hann, Rectangular }
    public enum IppsFFTFlagArgs { IPP_FFT_DIV_FWD_BY_N }
    public enum IppHintAlgorithm { FFT_ippAlgHintNone }
    public interface IFIR32State : IDisposable { void Alloc(float[] taps); void Run(float[] src, float[] dst); void SetDelayLine(float[] d); }
    public interface IFIR64State : IDisposable { void Alloc(double[] taps); void Run(double[] src, double[] dst); void SetDelayLine(double[] d); }
    public interface IFIR6432State : IDisposable { void Alloc(double[] taps); void Run(float[] src, float[] dst); void SetDelayLine(float[] d); }
    public interface IFFT32State : IDisposable { void Alloc(int order, IppsFFTFlagArgs flag, IppHintAlgorithm hint); void Forward(float[] src, Ipp32fc[] dst); }
    public interface IFilters
    {
        void FIRGenLowpass(double rFreq, double[] taps, WindowType w, bool normalise);
        void FIRGenHighpass(double rFreq, double[] taps, WindowType w, bool normalise);
        void FIRGenBandpass(double low, double high, double[] taps, WindowType w, bool normalise);
        void FIRGenBandstop(double low, double high, double[] taps, WindowType w, bool normalise);
    }
    public interface IMaths { void Magnitude(Ipp32fc[] src, float[] dst, int len); void MultiplyConstant(float[] a, float c); void Log10(float[] a); }
    public interface IMathsConstant { void MultiplyConstant(float[] a, float c); void DivideByConstant(float[] a, float c); }
    public interface IArray { void Copy32(IntPtr src, IntPtr dst, int len); }
    public interface ILevels { void MinMax(short[] a, out short min, out short max); }
    public interface IWindowingFunctions
    {
        void ApplyStandardBlackmanWindowing(float[] a); void ApplyHannWindowing(float[] a);
        void ApplyHammingWindowing(float[] a); void ApplyBartlettWindowing(float[] a);
    }
}

namespace Velbebex.Interfaces.Formatting
{
    public static class NumericFormatting
    {
        public static string FormatSignificantFigures(double value, int figures) => value.ToString("G" + Math.Max(figures, 1));
    }
}
