using System;
using System.Threading;
using CylinderCompression.Analyser;
using Xunit;
using Xunit.Abstractions;

public class AnalyserTests
{
    readonly ITestOutputHelper output;

    public AnalyserTests(ITestOutputHelper output)
    {
        this.output = output;
        Host.Ensure();
    }

    internal static CompressionAnalysisBackgroundWorker Run(CompressionTestArguments args)
    {
        var worker = new CompressionAnalysisBackgroundWorker();
        var done = new ManualResetEventSlim();
        worker.RunWorkerCompleted += (s, e) => done.Set();
        worker.RunWorkerAsync(args);
        Assert.True(done.Wait(TimeSpan.FromSeconds(60)));
        return worker;
    }

    [Fact]
    public void Explore()
    {
        var args = new CompressionTestArguments { CylinderCount = 4 };
        args.ChannelA = CrankingCapture.Voltage(new[] { 0.6, 0.6, 0.3, 0.6 });
        var w = Run(args);
        foreach (var e in w.Errors) output.WriteLine(e.ToString());
        var r = w.Result;
        output.WriteLine($"F {r.FilteredSignal?.RangeX} S {r.SlowBatteryDrop?.RangeX} V {r.ValidEventsRange} C {r.CrankingRange} T {r.TruncatedSignal?.RangeX}");
        output.WriteLine($"rpm {r.Rpm} cycles {r.CycleCount} shorted {r.IndicatedCylinderCount}");
        if (r.RelativeCylinderValues != null) output.WriteLine(string.Join(" ", r.RelativeCylinderValues));
    }
}
