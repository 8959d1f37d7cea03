#pragma warning disable CS0618 // IConverter.Channel: the drivers' own property
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using Velbebex.Common.Dal;
using Velbebex.Common.Dal.DeviceProbes;
using Velbebex.Common.Dal.Settings;
using Velbebex.Common.DalDefinitions;
using Velbebex.Devices;
using Velbebex.Devices.Triggers;
using Velbebex.Interfaces.DalDefinitions;
using Velbebex.Interfaces.DalDefinitions.Probes;
using Xunit;

// The scope stand-in (stubs/scope) is one unit per library: the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Velbebex.Devices.Tests;

/// <summary>
/// Job L6: the PS3000, PS4000 and PS4000A drivers over the scope stand-in.
/// </summary>
public sealed class ScopeTests : IDisposable
{
    /// <summary>
    /// Rows in the waveform file. Expected takes k modulo Rows, so sample 400 compares with row 0.
    /// </summary>
    private const int Rows = 400;
    /// <summary>
    /// Each test instance gets its own file name.
    /// </summary>
    private readonly string csv = Path.Combine(Path.GetTempPath(), $"scope-wave-{Guid.NewGuid():N}.csv");

    public ScopeTests()
    {
        // xUnit makes a new instance per test, so probes set by one test are cleared before the
        // next.
        Environment.SetEnvironmentVariable("SCOPE_STUB_PROBES", null);
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("SCOPE_STUB_WAVEFORM", null);
        File.Delete(csv);
    }

    public static IEnumerable<object[]> Families => new[] { new object[] { "PS3000" }, new object[] { "PS4000" }, new object[] { "PS4000A" } };

    [Fact]
    public void Ps4000OpensWithProgressAndReadsTheUnitInformation()
    {
        var scope = new PS4000();
        var progress = new List<int>();
        AsyncOpenResult<PS4000> open = scope.BeginOpen();
        // The handler is attached after BeginOpen, but the last reported progress must still be
        // 100.
        open.ProgressChanged += (s, e) => progress.Add(open.Progress);
        WaitUntil(() => open.IsCompleted);
        scope.EndOpen(open);

        try
        {
            Assert.Equal(DeviceStates.Open, scope.State);
            Assert.Equal(100, progress.Last());
            Assert.Equal(new Version(1, 5, 2, 0), scope.DriverVersion);
            Assert.Equal(("4424", "STB42", "0001"), (scope.Information.ProductType, scope.Information.Batch, scope.Information.Serial));
            Assert.Equal(DeviceVariant.PS4424, scope.Variant);
            Assert.Equal(4, scope.Channel.Count);
        }
        finally
        {
            scope.Close();
        }
    }

    [Fact]
    public void Ps4000AAndPs3000ReadTheirUnitInformation()
    {
        using (PS4000A scope = OpenPS4000A())
        {
            // The state after opening differs by family: Idle for the PS4000A, Connected for the
            // PS3000, Open for the PS4000.
            Assert.Equal(DeviceStates.Idle, scope.State);
            Assert.Equal(("4425A", "STA42", "0002"), (scope.Information.ProductType, scope.Information.Batch, scope.Information.Serial));
            Assert.Equal(new Version(2, 2, 8, 0), scope.DriverVersion);
            Assert.Equal(DeviceVariant.PS4425A, scope.Variant);
            Assert.Equal(4, scope.ChannelMap.Channels.Count);
        }

        using (PS3000 scope = OpenPS3000())
        {
            Assert.Equal(DeviceStates.Connected, scope.State);
            Assert.Equal(("3424", "STC42", "0003"), (scope.Information.ProductType, scope.Information.Batch, scope.Information.Serial));
            Assert.Equal(4, scope.Channel.Count);
        }
    }

    [Theory]
    [MemberData(nameof(Families))]
    public void BlockCaptureGivesTheCsvWaveformBackInVolts(string family)
    {
        using IConverter scope = Open(family);
        double interval = Configure(scope, 200);
        scope.CaptureMode = CaptureMode.Block;

        scope.StartCapture();
        // A block capture is finished when the state is back to Open.
        WaitUntil(() => scope.State == DeviceStates.Open);
        Signal[] signals = scope.GetData();

        AssertWaveform(signals[0], 0, 200, interval);
        AssertWaveform(signals[1], 1, 200, interval);
        // Channel C was not enabled, so it gives no signal.
        Assert.Null(signals[2]);
    }

    [Theory]
    [MemberData(nameof(Families))]
    public void StreamingGivesTheCsvWaveformBackInVolts(string family)
    {
        using IConverter scope = Open(family);
        double interval = Configure(scope, 1000);
        scope.CaptureMode = CaptureMode.Streaming;

        scope.StartCapture();
        var a = new List<double>();
        var b = new List<double>();
        // Each GetData returns only the samples since the previous call. The parts are appended
        // and must line up with rows 0 to 299.
        WaitUntil(() =>
        {
            Signal[] part = scope.GetData();
            var first = (Signal1)part[0];
            var second = (Signal1)part[1];
            a.AddRange(Enumerable.Range(0, first.Length).Select(first.GetValue));
            b.AddRange(Enumerable.Range(0, second.Length).Select(second.GetValue));
            Thread.Sleep(5);
            return a.Count >= 300;
        });
        scope.StopCapture();

        Assert.Equal(a.Count, b.Count);
        for (int k = 0; k < 300; k++)
        {
            Assert.Equal(Expected(0, k), a[k], 4);
            Assert.Equal(Expected(1, k), b[k], 4);
        }
        Assert.Equal(DeviceStates.Open, scope.State);
    }

    [Theory]
    [MemberData(nameof(Families))]
    public void ARangeBeyondTheUnitsTakesItsLargest(string family)
    {
        using IConverter scope = Open(family);
        // The requested range exceeds every range the unit offers, so the last of AvailableRanges
        // must be chosen.
        scope.Channel[0].SetInputRangeAndCoupling(new RangeD(-1450, 1430), ChannelCouplings.DC);  // cylinder balance's probe check

        Assert.Equal(scope.Channel[0].AvailableRanges[^1], scope.Channel[0].Range);
    }

    [Theory]
    [InlineData(1000)]                                                        // battery and compression tests
    [InlineData(2e6)]                                                         // cylinder balance
    public void Ps4000AStreamsAtTheRatesThePlugInsAskWhileTheyPollForData(double rate)
    {
        using PS4000A scope = OpenPS4000A();
        scope.Channel[0].SetInputRangeAndCoupling(new RangeD(-1, 1), ChannelCouplings.DC);
        scope.Channel[0].Enable();
        scope.Trigger.Source = new NoTriggerTriggerSource();
        scope.CaptureMode = CaptureMode.Streaming;
        // The count equals the rate, so one second of samples is asked for. For example, 1000 Hz
        // gives 1000 samples.
        scope.TimeBase.Set(rate, (long)rate);

        scope.StartCapture();
        var clock = Stopwatch.StartNew();
        long samples = 0;
        // Reads only when data is available, every 20 ms, for about half a second.
        WaitUntil(() =>
        {
            if (scope.IsDataAvailable)
                samples += ((Signal1)scope.GetData()[0]).Length;
            Thread.Sleep(20);
            return clock.Elapsed.TotalSeconds > 0.5;
        });
        double seconds = clock.Elapsed.TotalSeconds;
        scope.StopCapture();

        // Between half and all of the ideal count. For example, 1000 Hz over 0.52 s gives 260 to
        // 520 samples.
        Assert.InRange(samples, rate * seconds / 2, rate * seconds);
    }

    [Fact]
    public void Ps4000StreamsAtARateWhoseIntervalIsInNanoseconds()
    {
        using PS4000 scope = OpenPS4000();
        scope.Channel[0].SetInputRangeAndCoupling(new RangeD(-1, 1), ChannelCouplings.DC);
        scope.Channel[0].Enable();
        scope.Trigger.Source = new NoTriggerTriggerSource();
        scope.CaptureMode = CaptureMode.Streaming;
        scope.TimeBase.Set(2e6, 2000000);                                       // 500 ns

        scope.StartCapture();
        var clock = Stopwatch.StartNew();
        long samples = 0;
        WaitUntil(() =>
        {
            samples += ((Signal1)scope.GetData()[0]).Length;
            Thread.Sleep(20);
            return clock.Elapsed.TotalSeconds > 0.5;
        });
        double seconds = clock.Elapsed.TotalSeconds;
        scope.StopCapture();

        Assert.InRange(samples, 2e6 * seconds / 2, 2e6 * seconds);
    }

    [Theory]
    [InlineData("PS4000", TriggerThresholdDirection.Falling)]
    [InlineData("PS4000A", TriggerThresholdDirection.Rising)]
    [InlineData("PS4000A", TriggerThresholdDirection.Falling)]
    public void BlockCaptureIsCentredOnTheCrossingInTheAskedDirection(string family, TriggerThresholdDirection direction)
    {
        using IConverter scope = Open(family);
        const double rate = 10000;
        // The first line is the sample interval, 1e-4 s. It is followed by 200 samples of a 2.5 V,
        // 50 Hz sine, which is one full period at 10 kHz. "R" writes each double so it reads back
        // unchanged.
        File.WriteAllLines(csv, new[] { (1 / rate).ToString("R", CultureInfo.InvariantCulture) }.Concat(Enumerable.Range(0, 200)
            .Select(k => (2.5 * Math.Sin(2 * Math.PI * 50 * k / rate)).ToString("R", CultureInfo.InvariantCulture))));
        Environment.SetEnvironmentVariable("SCOPE_STUB_WAVEFORM", csv);
        scope.Channel[0].SetInputRangeAndCoupling(new RangeD(-5, 5), ChannelCouplings.DC);
        scope.Channel[0].Enable();
        // A block of 400 samples, twice the 200 rows in the file.
        scope.TimeBase.Set(rate, 400);
        scope.CaptureMode = CaptureMode.Block;
        scope.Trigger.Source = scope.Channel[0];
        scope.Trigger.Mode = direction;
        // A 2.5 V sine crosses -2 V once rising and once falling per period.
        scope.Trigger.Value = -2;
        scope.Trigger.AutoTrigger = 0;

        scope.StartCapture();
        WaitUntil(() => scope.State == DeviceStates.Open);
        var a = (Signal1)scope.GetData()[0];

        double before = a.GetValue(199), at = a.GetValue(200);   // the first half of the block is before the trigger
        // Rising means sample 199 is below -2 V and sample 200 is at or above it. Falling is the
        // mirror of that.
        Assert.True(direction == TriggerThresholdDirection.Rising ? before < -2 && at >= -2 : before > -2 && at <= -2, $"{before} V, {at} V");
    }

    [Fact]
    public void Ps4000AReportsTheIntelligentProbeOnEachChannel()
    {
        // Probes on channels A and C only; B must report none.
        Environment.SetEnvironmentVariable("SCOPE_STUB_PROBES", "A:33,C:2");
        using PS4000A scope = OpenPS4000A();
        int changes = 0;
        scope.IntelligentProbeStateChanged += () => changes++;

        // Probe statuses stay null until the driver has read them, so the test waits on channel A.
        WaitUntil(() => scope.GetChannelProbeStatuses()[0] != null);
        IDeviceProbeStatus[] probes = scope.GetChannelProbeStatuses();

        Assert.True(probes[0].IsConnected);
        Assert.Equal(VelbebexConnectProbe.Accelerometer, probes[0].ProbeName);
        Assert.False(probes[1].IsConnected);
        Assert.Null(probes[1].ProbeName);
        Assert.Equal(VelbebexConnectProbe.BncPlus, probes[2].ProbeName);
        // the host reads CalibrationCompleted and the values after it as failed, and asks again after each OK
        Assert.InRange(scope.CalibrateChannel(0), CalibrationProcessResult.CalibrationNotRequired, CalibrationProcessResult.CalibrationCompleted - 1);
        // Channel 7 lies beyond the four channels.
        Assert.Equal(CalibrationProcessResult.InvalidInput, scope.CalibrateChannel(7));
    }

    [Fact]
    public void ThePs4000ANvhLicenceIsNotEnabledByTheProgram()
    {
        using PS4000A scope = OpenPS4000A();
        Assert.False(scope.NvhEnabled);
        scope.NvhEnabled = true;            // the 4000A setter only ever disables
        Assert.False(scope.NvhEnabled);
    }

    [Fact]
    public void OpenAndCaptureRefuseWhatTheUnitCannotDo()
    {
        using PS4000A scope = OpenPS4000A();
        Assert.Throws<ConverterException>(() => scope.StartCapture());          // no channel enabled
        // The count is out of range for the unit.
        Assert.Throws<ArgumentOutOfRangeException>(() => scope.TimeBase.Count = long.MaxValue);

        var second = new PS4000A();                                              // the one unit is in use
        AsyncOpenResult<PS4000A> open = second.BeginOpen();
        WaitUntil(() => open.IsCompleted);
        // The result belongs to the second instance, so the first refuses it. The second must
        // still end its own open, which leaves it Closed.
        Assert.Throws<ArgumentException>(() => scope.EndOpen(open));
        second.EndOpen(open);
        Assert.Equal(DeviceStates.Closed, second.State);

        var third = new PS3000();
        AsyncOpenResult<PS3000> early = third.BeginOpen();
        Assert.Throws<InvalidOperationException>(() => third.EndOpen(early));   // not complete yet
        WaitUntil(() => early.IsCompleted);
        third.EndOpen(early);
        third.Close();
    }

    [Fact]
    public void Mock4000ACapturesNothingAndNotifiesTheLicence()
    {
        int changed = 0;
        // Four channels, named A to D as asserted below.
        var mock = new Mock4000A(4, OemType.Unknown);
        mock.LicenseStateChanged += (s, e) => changed++;
        mock.NvhEnabled = true;

        mock.Channel[0].SetInputRangeAndCoupling(new RangeD(-2, 2), ChannelCouplings.DC);
        mock.Channel[0].Enable();
        mock.StartCapture();

        // Setting NvhEnabled raised LicenseStateChanged exactly once.
        Assert.Equal(1, changed);
        Assert.True(mock.NvhEnabled);
        Assert.Equal(new[] { "A", "B", "C", "D" }, mock.Channel.Select(c => c.Name));
        Assert.Equal(new RangeD(-2, 2), mock.Channel[0].Range);
        Assert.False(mock.IsDataAvailable);
        Assert.Empty(mock.GetData());
        Assert.IsAssignableFrom<ITestConverter>(mock);
    }

    // ---- helpers ----

    /// <summary>Channel A: a saw tooth of 0.02 V steps from -0.5 V; channel B: a +/-0.3 V square wave.</summary>
    private static double Expected(int channel, int k) =>
        channel == 0 ? ((k % Rows) % 50 - 25) * 0.02 : ((k % Rows) / 10 % 2 == 0 ? 0.3 : -0.3);

    /// <summary>Writes the waveform file at the scope's sample interval, enables channels A and B at +/-1 V and sets the time base.</summary>
    private double Configure(IConverter scope, long count)
    {
        // The PS3000 runs at 20e6 / 2048 = 9765.625 Hz and the other families at 10 kHz. The
        // assert below checks that the driver took the rate to six places.
        double rate = scope is PS3000 ? 20e6 / 2048 : 10000;
        double interval = 1 / rate;
        // After the interval line, each row holds channels A to D. C and D stay at 0.7 V and -0.2
        // V.
        var lines = new List<string> { interval.ToString("R", CultureInfo.InvariantCulture) };
        lines.AddRange(Enumerable.Range(0, Rows).Select(k => string.Join(",", Expected(0, k).ToString(CultureInfo.InvariantCulture),
                                                                           Expected(1, k).ToString(CultureInfo.InvariantCulture), "0.7", "-0.2")));
        File.WriteAllLines(csv, lines);
        Environment.SetEnvironmentVariable("SCOPE_STUB_WAVEFORM", csv);

        for (int i = 0; i < 2; i++)
        {
            scope.Channel[i].SetInputRangeAndCoupling(new RangeD(-1, 1), ChannelCouplings.DC);
            scope.Channel[i].Enable();
        }
        scope.TimeBase.Set(rate, count);
        Assert.Equal(rate, scope.TimeBase.Rate, 6);
        return interval;
    }

    private static void AssertWaveform(Signal signal, int channel, int count, double interval)
    {
        var samples = (Signal1)signal;
        Assert.Equal(count, samples.Length);
        // ScaleX must equal the sample interval to nine places.
        Assert.Equal(interval, samples.ScaleX, 9);
        for (int k = 0; k < count; k++)
            Assert.Equal(Expected(channel, k), samples.GetValue(k), 4);
    }

    private static IConverter Open(string family) =>
        family == "PS3000" ? OpenPS3000() : family == "PS4000" ? OpenPS4000() : OpenPS4000A();

    private static PS4000 OpenPS4000()
    {
        var scope = new PS4000();
        AsyncOpenResult<PS4000> open = scope.BeginOpen();
        WaitUntil(() => open.IsCompleted);
        scope.EndOpen(open);
        return scope;
    }

    private static PS4000A OpenPS4000A()
    {
        var scope = new PS4000A();
        AsyncOpenResult<PS4000A> open = scope.BeginOpen();
        WaitUntil(() => open.IsCompleted);
        scope.EndOpen(open);
        return scope;
    }

    private static PS3000 OpenPS3000()
    {
        var scope = new PS3000();
        AsyncOpenResult<PS3000> open = scope.BeginOpen();
        WaitUntil(() => open.IsCompleted);
        scope.EndOpen(open);
        return scope;
    }

    /// <summary>
    /// Checks done before each 5 ms sleep and fails the test after 10 s.
    /// </summary>
    private static void WaitUntil(Func<bool> done)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(clock.Elapsed < TimeSpan.FromSeconds(10), "timed out");
            Thread.Sleep(5);
        }
    }
}
