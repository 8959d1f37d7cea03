using System;
using System.Globalization;
using System.Linq;
using BrivaVik.Signals;
using Velbebex.Automotive;
using Xunit;

namespace CylinderBalance.Tests
{
    public class AnalyzerTests
    {
        public AnalyzerTests()
        {
            Host.Ensure();
        }

        [Fact]
        public void CrankSignalGivesTheWeakCylinderTheLowestContributionAndCountsTheMissingEvent()
        {
            // cylinder 2 (in firing order) pushes less than half as hard; firing event 29 (cylinder 1) gives no push
            var signal = CrankSignals.Make(250, new[] { 0.12, 0.12, 0.05, 0.12 }, 12, 29);
            var result = new CylinderBalanceAnalyzer(InputSignal.CrankSensor, 4)
                .Analyze(new CylinderBalanceAnalyzeArgs(signal, null, TriggerTypes.None, 4));

            Assert.Null(result.Exception);
            // 250 rpm is the speed between pushes. The pushes only add speed, so the measured
            // speed lands a little above 250, hence 250 to 280.
            Assert.InRange(result.Rpm, 250, 280);
            Assert.InRange(SignalF.Average(result.EngineSpeed) * 60, 250, 280);
            // 12 cycles are made. The range allows for cycles not counted at the ends.
            Assert.InRange(result.CycleCount, 10, 12);
            // with no trigger the columns start at any cylinder but keep the firing order: cylinder 1 comes just before 2
            int weak = 0;
            // Finds the column with the lowest average, since without a trigger its index can be
            // any of the four.
            for (int i = 1; i < 4; i++)
            {
                weak = result.Cylinder[i].Average < result.Cylinder[weak].Average ? i : weak;
            }
            for (int i = 0; i < 4; i++)
            {
                // Every other column must average more than twice the weak one, as 0.05 is under
                // half of 0.12.
                Assert.True(i == weak || result.Cylinder[weak].Average < result.Cylinder[i].Average / 2);
            }
            Assert.Equal(1, result.TotalMisfireCount);
            // Event 29 is cylinder 29 % 4 = 1, the one before the weak cylinder 2 in firing order.
            // With the weak one in column w, that is column (w + 3) % 4.
            Assert.Equal(1, result.Cylinder[(weak + 3) % 4].MisfireCount);
            // the filters' start-up gives no event: none climbs far above its cylinder's pushes
            Assert.True(result.VariationMaxValue < 1.5, result.VariationMaxValue.ToString());
        }

        [Fact]
        public void IgnitionTriggerGivesEachCylinderItsOwnPushInFiringOrder()
        {
            // cylinder 1's ignition starts each cycle, no firing order given: the third cylinder pushes less than half as hard
            double[] push = { 0.12, 0.12, 0.05, 0.12 };
            // -1 means no misfire. The ignition signal fixes cylinder 1 in the first column, so
            // the weak one must be at index 2.
            var result = new CylinderBalanceAnalyzer(InputSignal.CrankSensor, 4)
                .Analyze(new CylinderBalanceAnalyzeArgs(CrankSignals.Make(250, push, 12, -1), CrankSignals.Ignition(250, push, 12), TriggerTypes.InductiveIgnition, 4));

            Assert.Null(result.Exception);
            Assert.NotNull(result.TriggerEvents);
            for (int i = 0; i < 4; i++)
            {
                Assert.True(i == 2 || result.Cylinder[2].Average < result.Cylinder[i].Average / 2, string.Join(" ", result.Cylinder.Select(c => c.Average)));
            }
        }

        [Fact]
        public void EvenTwelveCylinderRippleGivesTwelveEvenBarsAndNoWarning()
        {
            // the tracker shows an analysis only if its balance score (crossings of the engine speed's slope) reaches 0.1
            float[] volts = CrankSignals.BatteryRipple(220, Enumerable.Repeat(0.5, 12).ToArray(), 3).Skip(1).Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            // 1 / 20000 matches BatteryRipple's 20 kHz rate.
            var ripple = new SignalF { Data = volts, ScaleX = 1.0 / 20000 };
            ripple.Invalidate();
            var tracker = new CylinderBalanceTracker(12);
            tracker.Analyze(new CylinderBalanceAnalyzer(InputSignal.Battery, 12).Analyze(new CylinderBalanceAnalyzeArgs(SignalS.Convert(ripple), null, TriggerTypes.None, 12)), false);

            Assert.Null(tracker.GetWarning());
            // Each compression term rise² - 0.5 averages zero over its interval, so the speed
            // stays near 220.
            Assert.InRange(tracker.GetRpm(), 200, 225);
            Assert.Equal(12, tracker.GetResults().Length);
            Assert.All(tracker.GetResults(), c => Assert.InRange(c.GetCylinder().Average, 0.8, 1.0));
        }

        [Fact]
        public void SignalsTheAnalysisCannotTakeComeBackWithTheirReason()
        {
            var analyzer = new CylinderBalanceAnalyzer(InputSignal.Battery, 4);
            // A null signal comes back as the result's exception rather than being thrown.
            var noSignal = analyzer.Analyze(new CylinderBalanceAnalyzeArgs(null, null, TriggerTypes.None, 4));
            Assert.IsType<ArgumentNullException>(noSignal.Exception);

            // 4000 samples at 20 kHz is 0.2 s of 300 Hz ripple.
            var ripple = new SignalF { Data = new float[4000], ScaleX = 1.0 / 20000 };
            for (int i = 0; i < ripple.Data.Length; i++)
            {
                ripple.Data[i] = (float)(0.2 * Math.Sin(2 * Math.PI * 300 * i / 20000.0));
            }
            ripple.Invalidate();
            // This signal is also too short, so the out-of-range cylinder count must be reported
            // before the length.
            var tooManyCylinders = analyzer.Analyze(new CylinderBalanceAnalyzeArgs(SignalS.Convert(ripple), null, TriggerTypes.None, 13));
            Assert.IsType<ArgumentOutOfRangeException>(tooManyCylinders.Exception);

            var tooShort = analyzer.Analyze(new CylinderBalanceAnalyzeArgs(SignalS.Convert(ripple), null, TriggerTypes.None, 4));
            Assert.Equal("The signal is too short", tooShort.Exception.Message);
            // A failed analysis returns no cylinder results.
            Assert.Null(tooShort.Cylinder);
        }
    }
}
