using System;
using System.IO;
using System.Linq;
using System.Threading;
using BrivaVik.Signals;
using CylinderCompression;
using CylinderCompression.Analyser;
using CylinderCompression.Device;
using Velbebex.Devices;
using Xunit;

public class AnalyserTests
{
    public AnalyserTests() => Host.Ensure();

    /// <summary>
    /// A worker not done in 60 s fails the test rather than hanging it.
    /// </summary>
    internal static CompressionAnalysisBackgroundWorker Run(CompressionTestArguments args)
    {
        var worker = new CompressionAnalysisBackgroundWorker();
        var done = new ManualResetEventSlim();
        worker.RunWorkerCompleted += (s, e) => done.Set();
        worker.RunWorkerAsync(args);
        Assert.True(done.Wait(TimeSpan.FromSeconds(60)));
        return worker;
    }

    static CompressionTestArguments Capture(double[] dips, double rpm = 250)
    {
        var args = new CompressionTestArguments { CylinderCount = dips.Length };
        args.ChannelA = CrankingCapture.Voltage(dips, rpm);
        return args;
    }

    [Fact]
    public void WeakCylinderHasTheLowestRelativeCompression()
    {
        // Three cylinders dip 0.6, the third 0.3: a relative value near 0.3 / 0.6 = 0.5.
        var worker = Run(Capture(new[] { 0.6, 0.6, 0.3, 0.6 }));

        Assert.Empty(worker.Errors);
        var result = worker.Result;
        Assert.InRange(result.Rpm, 240, 260);
        Assert.True(result.CycleCount >= 4);
        var values = result.RelativeCylinderValues;
        Assert.Equal(4, values.Length);
        // Exactly one below 0.85, that near 0.5, and the rest between 0.95 and 1.
        Assert.Single(values, v => v < 0.85);
        Assert.InRange(values.Min(), 0.4, 0.6);
        Assert.All(values.Where(v => v >= 0.85), v => Assert.InRange(v, 0.95, 1.0));
        // One event per cylinder per cycle.
        Assert.All(result.Cylinder, c => Assert.Equal(result.CycleCount, c.Events.Length));
    }

    [Fact]
    public void ACaptureThroughTheConverterAndMonitorIsAnalysedAsCaptured()
    {
        // cranked at 220 rpm for 15 s after 1 s at rest, the third cylinder to fire weak; the scope stand-in streams it
        // from 12 s on, while the engine still cranks, so the monitor waits through the rest for the next crank
        string wave = Path.Combine(Path.GetTempPath(), $"compression-wave-{Guid.NewGuid():N}.csv");
        string[] rows = CrankingCapture.ScopeRows(CrankingCapture.Voltage(new[] { 0.6, 0.6, 0.3, 0.6 }, 220, end: 16, samples: 18000));
        // The first row stays first; rows 12000 onward come next, then the first 12000, so the
        // stream starts mid-crank.
        File.WriteAllLines(wave, rows.Take(1).Concat(rows.Skip(1 + 12000)).Concat(rows.Skip(1).Take(12000)));
        Environment.SetEnvironmentVariable("SCOPE_STUB_WAVEFORM", wave);
        using var scope = new PS3000();
        try
        {
            AsyncOpenResult<PS3000> open = scope.BeginOpen();
            Assert.True(SpinWait.SpinUntil(() => open.IsCompleted, 10000));
            scope.EndOpen(open);

            // as the plug-in's capture timer does once the licence allows the scope (its monitor measures 10 s)
            var converter = new CompressionConverter(scope);
            // CompressionMonitor is not public, so it is built and driven by reflection.
            Type type = typeof(CompressionConverter).Assembly.GetType("CompressionMonitor");
            object monitor = Activator.CreateInstance(type, 10.0);
            Func<bool> complete = () => (bool)type.GetProperty("ExceedsLimit").GetValue(monitor);
            converter.Start();
            var end = DateTime.Now.AddSeconds(60);
            while (!complete() && DateTime.Now < end)
            {
                Thread.Sleep(100);
                var signals = converter.GetData();
                // Updates need both channels and a first signal; other reads are skipped.
                if (signals != null && signals.Length >= 2 && signals[0] != null)
                {
                    type.GetMethod("Update").Invoke(monitor, new object[] { signals });
                }
            }

            converter.Stop();
            var captured = (Signal[])type.GetProperty("Signals").GetValue(monitor);
            var result = Run(new CompressionTestArguments { CylinderCount = 4, ChannelA = captured[0] as SignalS, ChannelB = captured[1] as SignalS }).Result;

            Assert.InRange(result.Rpm, 210, 230);
            Assert.Single(result.RelativeCylinderValues, v => v < 0.85);
            // Compared to one decimal place: anything from 0.45 to 0.55 passes.
            Assert.Equal(0.5, Enumerable.Min(result.RelativeCylinderValues), 1);
        }
        finally
        {
            Environment.SetEnvironmentVariable("SCOPE_STUB_WAVEFORM", null);
            File.Delete(wave);
        }
    }

    [Fact]
    public void ShortedCylinderIsFoundAndEvenCylindersAreNot()
    {
        // The sixth cylinder dips only 0.05 against 0.6.
        var shorted = Run(Capture(new[] { 0.6, 0.6, 0.6, 0.6, 0.6, 0.05 })).Result;
        var even = Run(Capture(new[] { 0.6, 0.6, 0.6, 0.6, 0.6, 0.6 })).Result;

        // 6 names the shorted sixth cylinder; 0 means none.
        Assert.Equal(6, shorted.IndicatedCylinderCount);
        Assert.Equal(0, even.IndicatedCylinderCount);
    }

    [Fact]
    public void CaptureTheAnalysisCannotUseIsReported()
    {
        var tooFast = Run(Capture(new[] { 0.6, 0.6, 0.6, 0.6 }, rpm: 1300));
        var clipped = Capture(new[] { 0.6, 0.6, 0.6, 0.6 });
        for (int i = 0; i < clipped.ChannelA.Data.Length; i++)
        {
            // Caps every sample at 4.0 / (20.0 / 32767), cast to 6553 counts.
            clipped.ChannelA.Data[i] = (short)Math.Min(clipped.ChannelA.Data[i], (short)(4.0 / (20.0 / 32767)));
        }

        clipped.ChannelA.Invalidate();

        Assert.IsType<RPMTooHighException>(Assert.Single(tooFast.Errors));
        // Each bad capture must give exactly one error, of its own type.
        Assert.IsType<ArgumentOutOfRangeException>(Assert.Single(Run(clipped).Errors));
    }
}
