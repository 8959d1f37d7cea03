using BrivaVik.Measurements;
using BrivaVik.Signals;
using Xunit;

namespace BrivaVik.Tests
{
    // Crossings.cs: crossings with an amplitude threshold (hysteresis).
    public class CrossingsTests
    {
        // 12.0 V, a wiggle of +-0.02 V around the 12.5 V level, then 13.0 V: one rising crossing at sample 1.
        private static readonly double[] Volts = { 12.0, 12.52, 12.48, 12.52, 12.48, 13.0, 13.0 };

        [Fact]
        public void ThresholdKeepsWigglesOfAShortSignalWithOffsetOut()
        {
            var raw = new short[Volts.Length];
            for (int i = 0; i < raw.Length; i++)
                raw[i] = (short)System.Math.Round((Volts[i] - 12.0) / 0.01);
            var s = new SignalS(raw, 1.0, 0.01) { OffsetY = 12.0 };

            // The wiggle is 0.04 V peak to peak, under the 0.2 threshold, so only the rise through
            // 12.5 counts. With a 1.0 interval, sample 1 is x 1.0.
            Assert.Equal(new[] { 1.0 }, Crossings.Find(s, 12.5, 0.2, CrossingTypes.Positive));
            Assert.Equal(new[] { 1.0 }, Crossings.Find(s, 12.5, 0.2, 0.0, CrossingTypes.Positive));
        }

        [Fact]
        public void ThresholdKeepsWigglesOfADoubleSignalOut()
        {
            Signal d = new SignalD(Volts.Length, 1.0, (double[])Volts.Clone());

            Assert.Equal(new[] { 1.0 }, Crossings.Find(d, 12.5, 0.2, 0.0, CrossingTypes.Positive));
        }
    }
}
