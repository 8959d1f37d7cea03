using System;
using System.IO;
using System.Linq;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using Velbebex.Common;
using Velbebex.ErrorReporting;
using Velbebex.Interfaces.Performance;
using Velbebex.Performance.IPP.Filters;
using Velbebex.Performance.IPP.Filters.States;
using Velbebex.Performance.IPP.Levels;
using Velbebex.Performance.IPP.Maths;
using Xunit;

namespace QuavoRix.Tests;

public class PerformanceTests
{
    private static float[] Wave(int n, Func<int, double> f) => Enumerable.Range(0, n).Select(i => (float)f(i)).ToArray();

    [Fact]
    public void Fft_MatchesThePlainDft_DividedByN()
    {
        // A unit sine in bin 3, a 0.5 cosine in bin 5 and a 0.25 offset. After dividing by N the
        // magnitudes are 0.5 in bin 3, 0.25 in bin 5 and 0.25 at DC.
        var x = Wave(16, i => Math.Sin(2 * Math.PI * 3 * i / 16) + 0.5 * Math.Cos(2 * Math.PI * 5 * i / 16) + 0.25);
        var fft = new FFT32State();
        // Order 4 gives 2⁴ = 16 points. The forward transform is scaled by 1/16, matching the /16
        // below.
        fft.Alloc(4, IppsFFTFlagArgs.IPP_FFT_DIV_FWD_BY_N, IppHintAlgorithm.FFT_ippAlgHintNone);
        // A 16-point real input has 9 distinct bins, 0 to 8, and only those are checked.
        var spectrum = new Ipp32fc[10];

        fft.Forward(x, spectrum);

        for (int k = 0; k <= 8; k++)
        {
            double re = 0, im = 0;
            for (int n = 0; n < 16; n++)
            {
                re += x[n] * Math.Cos(2 * Math.PI * k * n / 16) / 16;
                // Negative because the forward transform uses e^(−i2πkn/N).
                im -= x[n] * Math.Sin(2 * Math.PI * k * n / 16) / 16;
            }

            Assert.Equal(re, spectrum[k].re, 5);
            Assert.Equal(im, spectrum[k].im, 5);
        }

        var magnitude = new float[9];
        new MathsIPP().Magnitude(spectrum, magnitude, 9);
        Assert.Equal(0.5, magnitude[3], 5);
        Assert.Equal(0.25, magnitude[5], 5);
    }

    [Fact]
    public void FirFilter_MatchesTheConvolutionLoop_AndCarriesItsDelayLine()
    {
        var taps = new[] { 0.5, 0.25, 0.25 };
        var x = Wave(8, i => i * i - 3);
        var fir = new FIR6432State();
        fir.Alloc(taps);
        // By the expected formula below, the sample before the first input is 1 and the one before
        // that is 2.
        fir.SetDelayLine(new[] { 1f, 2f, 0f });
        var first = new float[4];
        var second = new float[4];

        fir.Run(x.Take(4).ToArray(), first);
        // The second block continues from the last samples of the first. Both outputs together
        // must equal one run over all eight samples.
        fir.Run(x.Skip(4).ToArray(), second);

        Func<int, double> input = n => n >= 0 ? x[n] : n == -1 ? 1 : 2;
        // For example, n = 0 gives 0.5·(−3) + 0.25·1 + 0.25·2 = −0.75.
        var expected = Enumerable.Range(0, 8).Select(n => taps[0] * input(n) + taps[1] * input(n - 1) + taps[2] * input(n - 2)).ToArray();
        Assert.Equal(expected, first.Concat(second).Select(v => (double)v).ToArray(), new Tolerance(1e-5));
    }

    [Fact]
    public void DesignedFilters_PassTheirBandAndStopTheRest()
    {
        var filters = new IppFilters();
        // The magnitude of the filter's frequency response at f cycles per sample, where 0.5 is
        // the Nyquist frequency.
        double Gain(double[] h, double f) => Math.Sqrt(
            Math.Pow(h.Select((t, n) => t * Math.Cos(2 * Math.PI * f * n)).Sum(), 2) + Math.Pow(h.Select((t, n) => t * Math.Sin(2 * Math.PI * f * n)).Sum(), 2));
        var low = new double[63];
        var high = new double[63];
        var band = new double[63];
        var stop = new double[63];

        filters.FIRGenLowpass(0.1, low, WindowType.Blackman, true);
        filters.FIRGenHighpass(0.3, high, WindowType.Hamming, true);
        filters.FIRGenBandpass(0.1, 0.2, band, WindowType.Hann, true);
        filters.FIRGenBandstop(0.1, 0.2, stop, WindowType.Blackman, true);

        // A low-pass gain of exactly 1 at DC means the taps sum to 1.
        Assert.Equal(1.0, low.Sum(), 6);
        Assert.True(Gain(low, 0.3) < 0.01);
        Assert.Equal(1.0, Gain(high, 0.5), 6);
        Assert.True(Gain(high, 0.1) < 0.01);
        Assert.Equal(1.0, Gain(band, 0.15), 6);
        Assert.True(Gain(band, 0.02) < 0.01 && Gain(band, 0.35) < 0.01);
        Assert.True(Gain(stop, 0.15) < 0.01 && Math.Abs(Gain(stop, 0.4) - 1) < 0.01);
        // Symmetric taps give the filter linear phase.
        Assert.Equal(low.Reverse(), low, new Tolerance(1e-12));
    }

    [Fact]
    public void Windows_MatchTheirFormulas()
    {
        var windows = new IntelIppWindowingFunctions();
        var hann = Wave(5, _ => 2);
        var bartlett = Wave(5, _ => 1);
        var blackman = Wave(5, _ => 1);

        windows.ApplyHannWindowing(hann);
        windows.ApplyBartlettWindowing(bartlett);
        windows.ApplyStandardBlackmanWindowing(blackman);

        // On 5 points, Hann is 0.5(1 − cos(2πn/4)) = 0, 0.5, 1, 0.5, 0, here doubled by the input
        // of 2.
        Assert.Equal(new[] { 0f, 1f, 2f, 1f, 0f }, hann, new Tolerance(1e-6));
        Assert.Equal(new[] { 0f, 0.5f, 1f, 0.5f, 0f }, bartlett, new Tolerance(1e-6));
        // Blackman at n = 1 is 0.42 − 0.5·cos(π/2) + 0.08·cos(π) = 0.34.
        Assert.Equal(0.34, blackman[1], 5);
    }

    [Fact]
    public void VectorMaths_MatchPlainLoops()
    {
        var maths = new MathsIPP();
        var levels = new LevelsIPP();
        var data = new[] { 3f, -1f, 4f, -1f, 5f, -9f, 2f, 6f };
        var sum = new[] { 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f };

        // Adds data into sum in place, giving data + 1, which is then halved.
        maths.Add(data, sum);
        maths.DivideByConstant(sum, 2f);
        // Starting at index 2 for 4 values covers 4, −1, 5 and −9.
        levels.MinMax(2, 4, data, out float min, out float max);
        levels.MinMax(new short[] { 7, -3, 12 }, out short smin, out short smax);
        // Over −1, 4, −1, 5 and −9 the maximum 5 sits at index 4 of the whole array.
        int index = levels.MaxIndex(1, 5, data, out float top);
        // The sign changes between each of the first seven values: six crossings.
        levels.ZeroCrossingIppZCR(data, data.Length, out float crossings);
        maths.SquareRoot(new[] { 9f, 16f }, out var roots);
        var dB = new[] { 10f, 100f };
        maths.Log10(dB);

        Assert.Equal(data.Select(v => (v + 1) / 2), sum);
        Assert.Equal((-9f, 5f), (min, max));
        Assert.Equal((-3, 12), ((int)smin, (int)smax));
        Assert.Equal((4, 5f), (index, top));
        Assert.Equal(6f, crossings);
        // Output n is data[n] − data[n+1], with zero past the end. For example, 3 − (−1) = 4.
        Assert.Equal(new[] { 4f, -5f, 5f, -6f, 14f, -11f, -4f, 6f }, new IppFilters().ConvBiased(data, new[] { -1f, 1f }, 1));
        Assert.Equal(new[] { 3f, 4f }, roots);
        Assert.Equal(new[] { 1f, 2f }, dB);
        Assert.Equal(data.Average(), maths.Mean(0, data.Length, data), 5);
        // The sample standard deviation: the sum of squares divided by n − 1 = 7.
        Assert.Equal(Math.Sqrt(data.Select(v => Math.Pow(v - data.Average(), 2)).Sum() / 7), maths.StandardDeviation(data), 5);
        // A start of 8 is past the last of the eight values.
        Assert.Throws<ArgumentOutOfRangeException>(() => levels.Max(8, 1, data));
    }

    private sealed class Tolerance : System.Collections.Generic.IEqualityComparer<double>, System.Collections.Generic.IEqualityComparer<float>
    {
        private readonly double tolerance;

        public Tolerance(double tolerance) => this.tolerance = tolerance;

        public bool Equals(double x, double y) => Math.Abs(x - y) <= tolerance;

        public bool Equals(float x, float y) => Math.Abs(x - y) <= tolerance;

        /// <summary>
        /// A constant hash puts every value in one bucket, so the tolerant Equals decides. Values
        /// that count as equal cannot be given matching hashes any other way.
        /// </summary>
        public int GetHashCode(double obj) => 0;

        public int GetHashCode(float obj) => 0;
    }
}

public class FrameworkTests
{
    private sealed class Reporter : BaseExceptionReporter
    {
    }

    [Fact]
    public void Tracer_WritesItsFile_VerboseOnlyWhenSwitchedOn()
    {
        // A unique marker, because the trace file is shared and may already hold similar lines.
        var marker = Guid.NewGuid().ToString();

        Tracer.WriteVerbose("hidden " + marker);
        Tracer.WriteWarning("shown " + marker, "Test");
        Tracer.SetVerboseLoggging(true);
        Tracer.WriteBytes(new byte[] { 0x0A, 0xFF }, ByteLogPrefix.Received, marker);
        Tracer.SetVerboseLoggging(false);
        Tracer.WriteException(new InvalidOperationException("boom " + marker), true);
        // Flushed so the lines are in the file before it is read.
        Tracer.Flush();

        string log;
        // The tracer keeps its file open for writing, so reading it needs ReadWrite sharing.
        using (var reader = new StreamReader(new FileStream(Tracer.TraceFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
        {
            log = reader.ReadToEnd();
        }

        Assert.DoesNotContain("hidden " + marker, log);
        Assert.Contains("Warning Test: shown " + marker, log);
        Assert.Contains("Received: 0A FF (" + marker + ")", log);
        Assert.Contains("InvalidOperationException: boom " + marker, log);
    }

    [Fact]
    public void ExceptionReport_ZipsTheReadmeTheExceptionAndTheFiles()
    {
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
        File.WriteAllText(file, "log line");
        var reporter = new Reporter { Exception = new InvalidOperationException("broken") };
        reporter.Files.Add(file, "trace.log");
        // A file that does not exist adds no entry, so the zip holds only the readme and
        // trace.log.
        reporter.Files.Add(file + ".missing", null);
        reporter.ReadmeFile.WriteLine("Email address: me@example.invalid");

        reporter.Run();

        using var zip = new ZipFile(reporter.OutputFile);
        // Each entry is named by the second argument of Files.Add.
        Assert.Equal(new[] { "Readme.txt", "trace.log" }, zip.Cast<ZipEntry>().Select(e => e.Name).ToArray());
        var readme = new StreamReader(zip.GetInputStream(zip.GetEntry("Readme.txt"))).ReadToEnd();
        Assert.StartsWith("Email address: me@example.invalid", readme);
        Assert.Contains("InvalidOperationException: broken", readme);
        File.Delete(file);
    }

    [Fact]
    public void ThreadPool_RunsTheNamedWork_AndAppResourcesFindEmbeddedFiles()
    {
        using var done = new ManualResetEventSlim();
        object received = null;

        // The state 42 is passed to the work item.
        Velbebex.Common.ThreadPool.StartNew(state => { received = state; done.Set(); }, "Test", 42);

        Assert.True(done.Wait(5000));
        Assert.Equal(42, received);
        Assert.Equal("Low gear", AppResources.GetString("Gear_Low", false));
        Assert.Null(AppResources.GetString("NoSuchKey"));
        Assert.NotNull(AppResources.GetResourceStream("QuavoRix.Tests/TestStrings.resources"));
        Assert.Null(AppResources.GetResourceStream("Nothing/There.xml", true));
    }
}
