/*
 * Runs the battery test analyser on cranking captures made by CrankingProfile, and checks its
 * figures, grades and errors against values derived from the profile's own fields. Every test goes
 * through Analyse, which fills a BatteryTestArgs from the profile and lets a test alter it.
 * Analyse then starts the analyser as a background worker and blocks until its completion event
 * fires. Expected values are computed from the profile rather than written as constants, so they
 * follow any change to it. Where Assert.Equal gets an int, that int is a count of decimal places;
 * a double is an absolute tolerance.
 */
using System;
using System.Linq;
using System.Threading;
using BatteryTest.Analyser;
using Xunit;

namespace BatteryTest.Tests;

/// <summary>
/// Job BT1: the analyser and its processors on cranking profiles made here.
/// </summary>
public sealed class AnalyserTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this registration runs before each one.
    /// </summary>
    public AnalyserTests() => BrivaVik.Tests.Ipp.Register();

    [Fact]
    public void CrankingProfileGivesTheBatteryMotorAndChargingFigures()
    {
        var profile = new CrankingProfile();
        int completed = 0;
        BatteryTestAnalyser analyser = Analyse(profile, 800, false, () => completed++);
        // Analyse returns once the first completion has been signalled; this pause leaves time for
        // a second RunWorkerCompleted, which the count of one below would then catch.
        Thread.Sleep(200);

        Assert.Equal(1, completed);
        Assert.Empty(analyser.Errors);
        Assert.Equal(profile.CrankStart, analyser.CrankingTimes.Start.Value, 1);
        Assert.Equal(profile.CrankStop, analyser.CrankingTimes.Stop.Value, 1);
        Assert.Equal(profile.Emf, analyser.InitialVoltage.Value, 3);
        // The peak current may differ from the profile's by 2 % of its value: 16 A for an 800 A
        // peak.
        Assert.Equal(profile.MaximumCurrent, analyser.MaximumCurrent.Value, profile.MaximumCurrent * 0.02);
        // The lowest voltage is the EMF less the drop across the internal resistance at the
        // measured peak current.
        Assert.Equal(profile.Emf - profile.Resistance * analyser.MaximumCurrent.Value, analyser.LowestVoltage.Value, 0.02);
        // Six decimal places require the drop to be computed from exactly these two figures.
        Assert.Equal(analyser.InitialVoltage.Value - analyser.LowestVoltage.Value, analyser.VoltageDrop.Value, 6);
        Assert.Equal(TestResult.Marginal, analyser.LowestVoltage.Result);       // below 10 V
        Assert.Equal(profile.Resistance, analyser.BatteryResistance.Value, 0.0002);
        // The motor resistance is the terminal voltage at its lowest over the peak current.
        Assert.Equal(analyser.LowestVoltage.Value / analyser.MaximumCurrent.Value, analyser.MotorResistance.Value, 0.001);
        Assert.Equal(TestResult.GOOD, analyser.MotorResistance.Result);

        // 12.72 V at 22 degrees C lies between 53.4 % (12.587 V) and 81.3 % (12.737 V) of the battery's table: 78 %, kept in tens
        Assert.Equal(7, analyser.StateOfCharge.Value);
        Assert.Equal("70.0 %", analyser.StateOfCharge.StringValue);
        Assert.Equal(TestResult.Pass, analyser.StateOfCharge.Result);

        // cold cranking amps where the cranking line reaches 7.2 V: 5.52 V / 8 mOhm = 690 A, 86 % of the 800 A rating
        Assert.Equal(690, analyser.CapacityPete.Value, 10.0);
        // 690 A over the 800 A rating is 86.25 %, inside this range.
        Assert.InRange(analyser.CapacityPete.Percentage, 85, 87);
        Assert.Equal(BatteryCondition.Good, analyser.BatteryCondition.EnumValue);

        // charging: the highest of ten averages after the crank, its cells against 2.2 V ... 2.4 V, ripple and current
        double expectedCharging = Enumerable.Range(0, 10)
            .Max(s => Enumerable.Range(0, 600).Average(k => profile.Voltage(profile.CrankStop + (s * 600 + k) * profile.Interval)));
        Assert.Equal(expectedCharging, analyser.ChargingVoltage.Value, 0.02);
        Assert.Equal(ChargingStatus.Charging, analyser.ChargingStatus.EnumValue);
        Assert.Equal(TestResult.Pass, analyser.ChargingStatus.Result);
        // The expected ripple is twice the profile's AlternatorRipple, within 0.03.
        Assert.Equal(2 * profile.AlternatorRipple, analyser.ChargingRipple.Value, 0.03);
        Assert.Equal(TestResult.Pass, analyser.ChargingRipple.Result);
        // The point where full charging begins must fall within the first second after the crank
        // stops.
        Assert.InRange(analyser.CrossingPoints.FullyCharging.Value, profile.CrankStop, profile.CrankStop + 1);
        Assert.Equal(profile.ChargingCurrent, analyser.ChargingCurrent.Value, 0.3);
    }

    [Fact]
    public void ACrankShorterThanTheResistanceWindowGivesTheBatteryResistanceAndCapacity()
    {
        var profile = new CrankingProfile { CrankStop = 5.0 };                  // a 2 s crank
        BatteryTestAnalyser analyser = Analyse(profile, 800, false, null);

        Assert.Empty(analyser.Errors);
        Assert.Equal(profile.Resistance, analyser.BatteryResistance.Value, 0.0002);
        // CapacityEric must carry no error flag, so the short crank still yields this capacity
        // figure.
        Assert.False(analyser.CapacityEric.Error);
    }

    [Fact]
    public void A24VoltBatteryIsGradedAgainstItsOwnLowestVoltageLimits()
    {
        // two 12.72 V batteries sagging through 20 mOhm: about 17 V at the peak, below 18 V (twice 9 V)
        BatteryTestAnalyser analyser = Analyse(new CrankingProfile { Emf = 25.44, Resistance = 0.02 }, 800, false, null,
            args => args.BatterySystemVoltage = SystemVoltage.Volts24);

        // A value in this range lies above the 10 V line a 12 V system is graded against, so a Bad
        // result shows that the 24 V limits were applied.
        Assert.InRange(analyser.LowestVoltage.Value, 10.0, 18.0);
        Assert.Equal(TestResult.Bad, analyser.LowestVoltage.Result);
    }

    [Theory]
    [InlineData(12.72, 0.008, 800, BatteryCondition.Good, TestResult.Good)]         // 86 % of its rating, 78 % charged
    [InlineData(12.72, 0.020, 800, BatteryCondition.Replace, TestResult.Bad)]       // 276 A: 34 % of its rating
    [InlineData(12.72, 0.012, 800, BatteryCondition.Marginal, TestResult.Marginal)] // 460 A: 57 %
    [InlineData(12.60, 0.008, 600, BatteryCondition.Marginal, TestResult.Marginal)] // capacity enough but 55 % charged
    public void ConditionFollowsCapacityAndCharge(double emf, double resistance, int rating, BatteryCondition condition, TestResult result)
    {
        // Each row varies only EMF, internal resistance and rating; the condition and its grade
        // must follow.
        BatteryTestAnalyser analyser = Analyse(new CrankingProfile { Emf = emf, Resistance = resistance }, rating, false, null);

        Assert.Equal(condition, analyser.BatteryCondition.EnumValue);
        Assert.Equal(result, analyser.BatteryCondition.Result);
    }

    [Fact]
    public void ChargingStatusTellsNoStartAndOverchargeApart()
    {
        BatteryTestAnalyser stalled = Analyse(new CrankingProfile { EngineStarts = false }, 800, false, null);
        // The charging level is set high enough for the status to be graded Too_High rather than
        // Charging.
        BatteryTestAnalyser high = Analyse(new CrankingProfile { ChargingLevel = 15.4 }, 800, false, null);

        Assert.Empty(stalled.Errors);
        Assert.Equal(ChargingStatus.Not_Charging, stalled.ChargingStatus.EnumValue);
        Assert.Equal(TestResult.Fail, stalled.ChargingStatus.Result);
        // With no charge the charging current has no value and is flagged, not reported as zero.
        Assert.True(stalled.ChargingCurrent.Error);
        Assert.False(stalled.BatteryCondition.Error);                            // the steps after the charging ones still ran
        Assert.Equal(ChargingStatus.Too_High, high.ChargingStatus.EnumValue);
        Assert.Equal(TestResult.Warn, high.ChargingStatus.Result);
    }

    [Fact]
    public void ExtendedDropGivesThePathFigures()
    {
        var profile = new CrankingProfile();
        // Extended drop makes the analyser use the two extra voltage channels that Analyse
        // supplies: starter positive and ground path.
        BatteryTestAnalyser analyser = Analyse(profile, 800, true, null);
        double peak = analyser.MaximumCurrent.Value;

        Assert.Empty(analyser.Errors);
        Assert.Equal(profile.PositivePathResistance, analyser.PositivePathResistance.Value, 0.00005);
        Assert.Equal(profile.GroundPathResistance, analyser.GroundPathResistance.Value, 0.00005);
        Assert.Equal(profile.PositivePathResistance * peak, analyser.PositivePathDrop.Value, 0.02);
        Assert.Equal(profile.GroundPathResistance * peak, analyser.GroundPathVoltageDrop.Value, 0.02);
        // The sum of the two path resistances, added to the battery's own resistance below.
        double motor = profile.PositivePathResistance + profile.GroundPathResistance;
        // At the peak current, the starter sees the EMF less the drop across battery, positive
        // path and ground path in series.
        Assert.Equal(profile.Emf - (profile.Resistance + motor) * peak, analyser.StarterMotorMinVoltage.Value, 0.03);
        Assert.Equal(analyser.StarterMotorMinVoltage.Value / peak, analyser.StarterMotorTrueResistance.Value, 0.001);
        // With extended drop on, these are the lengths the two display lists must have.
        Assert.Equal(6, analyser.ExtendedDisplay.Count());
        Assert.Equal(20, analyser.DisplayOrder.Count());
    }

    [Fact]
    public void ClampsTheWrongWayRoundGiveTheSameFigures()
    {
        var profile = new CrankingProfile();
        BatteryTestAnalyser straight = Analyse(profile, 800, false, null);
        // Both clamps are inverted before the analysis. Peak current, resistance and condition
        // must match the straight run, so the analyser has to work from the magnitudes.
        BatteryTestAnalyser reversed = Analyse(profile, 800, false, null, args =>
        {
            args.BatteryVoltage.Invert();
            args.BatteryCurrent.Invert();
        });

        Assert.Empty(reversed.Errors);
        Assert.Equal(straight.MaximumCurrent.Value, reversed.MaximumCurrent.Value, 3);
        Assert.Equal(straight.BatteryResistance.Value, reversed.BatteryResistance.Value, 6);
        Assert.Equal(straight.BatteryCondition.EnumValue, reversed.BatteryCondition.EnumValue);
    }

    [Fact]
    public void CapturesTheAnalyserCannotUseAreReported()
    {
        var profile = new CrankingProfile();
        // Each capture differs from a good one in a single way. Assert.Single below requires
        // exactly one error for each, of the type named.
        BatteryTestAnalyser noCurrent = Analyse(profile, 800, false, null, args => args.BatteryCurrent = null);
        BatteryTestAnalyser flat = Analyse(new CrankingProfile { CrankStart = 20 }, 800, false, null);
        BatteryTestAnalyser late = Analyse(new CrankingProfile { CrankStart = 8, CrankStop = 9 }, 800, false, null);
        BatteryTestAnalyser shortCapture = Analyse(new CrankingProfile { Duration = 4 }, 800, false, null);

        Assert.IsType<CurrentNullException>(Assert.Single(noCurrent.Errors));
        Assert.IsType<CheckConnectionsException>(Assert.Single(flat.Errors));
        Assert.IsType<NoCrankingTimesException>(Assert.Single(late.Errors));
        Assert.IsType<NotEnoughDataException>(Assert.Single(shortCapture.Errors));
        // The failure also flags a figure the analysis would otherwise give, not only the Errors
        // list.
        Assert.True(noCurrent.InitialVoltage.Error);
    }

    /// <summary>
    /// Builds the analyser input from the profile, runs it, and waits for completion; completed may
    /// be null. change, when given, edits the arguments just before the run.
    /// </summary>
    internal static BatteryTestAnalyser Analyse(CrankingProfile profile, int rating, bool extendedDrop, Action completed, Action<BatteryTestArgs> change = null)
    {
        BatteryTestArgs args = BatteryTestArgs.Default;
        args.ReferenceCCA = rating;
        args.ExtendedDrop = extendedDrop;
        args.BatteryVoltage = profile.Signal(profile.Voltage);
        args.BatteryCurrent = profile.Signal(profile.Current);
        // The order matters: starter positive first, then ground path.
        args.ExtraVoltage = new BrivaVik.Signals.Signal[] { profile.Signal(profile.StarterPositive), profile.Signal(profile.GroundPath) };
        // Runs after every default is set, so a test can override, invert or null any of them.
        change?.Invoke(args);

        var done = new ManualResetEventSlim();
        var analyser = new BatteryTestAnalyser();
        analyser.RunWorkerCompleted += (s, e) =>
        {
            // The callback runs before done is set, so its effect is visible as soon as Wait
            // returns.
            completed?.Invoke();
            done.Set();
        };
        analyser.RunWorkerAsync(args);
        // A limit of 60 s turns a hang into a failure that carries this message.
        Assert.True(done.Wait(TimeSpan.FromSeconds(60)), "the analysis did not complete");
        return analyser;
    }
}
