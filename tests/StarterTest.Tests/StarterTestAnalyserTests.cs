using System.Linq;
using BrivaVik.Signals;
using StarterTest.Analyser;
using Xunit;

namespace StarterTest.Tests
{
    // The pass/fail rule: within the window the voltage must rise above the pulse level (1 V) again and the
    // starter must draw more than the quiet current (5 A).
    public class StarterTestAnalyserTests
    {
        /// <summary>
        /// Builds a 1 s capture of 200 samples at 5 ms. The pulse starts at sample 40 (0.2 s) and
        /// lasts pulseSamples samples, so 60 samples give a 0.3 s pulse.
        /// </summary>
        internal static StarterTestArgs Start(int pulseSamples, float pulseVoltage, float pulseCurrent)
        {
            // 1 s at 5 ms: 0.2 s at rest (3 V, 1 A), then the pulse
            var voltage = Enumerable.Range(0, 200).Select(i => i >= 40 && i < 40 + pulseSamples ? pulseVoltage : 3f).ToArray();
            // Voltage and current share the same pulse window, so the minimum voltage and the peak
            // current fall on the same samples.
            var current = Enumerable.Range(0, 200).Select(i => i >= 40 && i < 40 + pulseSamples ? pulseCurrent : 1f).ToArray();
            var args = new StarterTestArgs();
            args.SetSignals(new SignalF(200, 0.005, voltage), new SignalF(200, 0.005, current));
            return args;
        }

        [Fact]
        public void ARestoredStartPassesWithItsFigures()
        {
            // 60 × 5 ms = 0.3 s at 0.4 V and 120 A. The voltage returns to 3 V before sample 200,
            // and 120 A exceeds the 5 A quiet current.
            var result = new StarterTestAnalyser().Run(Start(60, 0.4f, 120f));

            Assert.True(result == StarterTestResult.Passed);
            Assert.Equal(0.3, result.StartingPulseTime, 6);
            Assert.Equal(0.4, result.MinimumVoltage, 5);
            Assert.Equal(120, result.PeakCurrent, 5);
            Assert.Equal(120, result.MeanCurrent, 5);
        }

        [Theory]
        [InlineData(160, 0.4f, 120f)]  // the voltage is not restored before the end of the window
        [InlineData(60, 0.4f, 4f)]     // the starter draws no more than the quiet current
        [InlineData(60, 1.5f, 120f)]   // no starting pulse: the voltage never falls to 1 V
        public void AStartFails(int pulseSamples, float pulseVoltage, float pulseCurrent)
        {
            var result = new StarterTestAnalyser().Run(Start(pulseSamples, pulseVoltage, pulseCurrent));

            Assert.Equal(StarterTestVerdict.Failed, result.Verdict);
            // Checks the equality operator against Passed as well as the Verdict property.
            Assert.False(result == StarterTestResult.Passed);
        }

        [Fact]
        public void WithoutSignalsThereIsNoData()
        {
            Assert.Equal(StarterTestVerdict.NoData, new StarterTestAnalyser().Run(new StarterTestArgs()).Verdict);
        }
    }
}
