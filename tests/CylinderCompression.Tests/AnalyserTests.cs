using System;
using System.Linq;
using System.Threading;
using CylinderCompression;
using CylinderCompression.Analyser;
using Xunit;

public class AnalyserTests
{
    public AnalyserTests() => Host.Ensure();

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
        var worker = Run(Capture(new[] { 0.6, 0.6, 0.3, 0.6 }));

        Assert.Empty(worker.Errors);
        var result = worker.Result;
        Assert.InRange(result.Rpm, 240, 260);
        Assert.True(result.CycleCount >= 4);
        var values = result.RelativeCylinderValues;
        Assert.Equal(4, values.Length);
        Assert.Single(values, v => v < 0.85);
        Assert.InRange(values.Min(), 0.4, 0.6);
        Assert.All(values.Where(v => v >= 0.85), v => Assert.InRange(v, 0.95, 1.0));
        Assert.All(result.Cylinder, c => Assert.Equal(result.CycleCount, c.Events.Length));
    }

    [Fact]
    public void ShortedCylinderIsFoundAndEvenCylindersAreNot()
    {
        var shorted = Run(Capture(new[] { 0.6, 0.6, 0.6, 0.6, 0.6, 0.05 })).Result;
        var even = Run(Capture(new[] { 0.6, 0.6, 0.6, 0.6, 0.6, 0.6 })).Result;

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
            clipped.ChannelA.Data[i] = (short)Math.Min(clipped.ChannelA.Data[i], (short)(4.0 / (20.0 / 32767)));
        }

        clipped.ChannelA.Invalidate();

        Assert.IsType<RPMTooHighException>(Assert.Single(tooFast.Errors));
        Assert.IsType<ArgumentOutOfRangeException>(Assert.Single(Run(clipped).Errors));
    }
}
