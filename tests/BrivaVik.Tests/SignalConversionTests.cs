/*
 * Checks explicit casts between the byte, unsigned short, signed byte and short signal types, and
 * Resample on short and float signals. Each check compares physical values from GetValue or the
 * new sample scale, not raw samples.
 */
using System.Linq;
using BrivaVik.Signals;
using Xunit;

namespace BrivaVik.Tests
{
    // SignalS.cs and SignalSB.cs: conversions between the signal types, and SignalS's (and SignalF's) Resample.
    public class SignalConversionTests
    {
        public SignalConversionTests() => Ipp.Register();

        [Fact]
        public void ByteAndUnsignedSignalsConvertToSignedByteWithTheirValues()
        {
            var b = new SignalB(0, 1, -1, 0.5, new byte[] { 0, 128, 255 });
            var us = new SignalUS(0, 1, 0, 1, new ushort[] { 0, 32768, 65535 });

            SignalSB fromB = (SignalSB)b;
            SignalSB fromUS = (SignalSB)us;

            // With offset −1 and scale 0.5, raw 0, 128 and 255 give −1, 63 and 126.5, and the cast
            // must keep these values.
            Assert.Equal(new[] { -1.0, 63.0, 126.5 }, Enumerable.Range(0, 3).Select(fromB.GetValue));
            // 65535 comes back as 65280 (255 × 256), with the low byte lost.
            Assert.Equal(new[] { 0.0, 32768.0, 65280.0 }, Enumerable.Range(0, 3).Select(fromUS.GetValue));
        }

        [Fact]
        public void UnsignedSignalConvertsToShortWithItsValues()
        {
            var us = new SignalUS(0, 1, 1, 0.5, new ushort[] { 0, 65535 });

            SignalS s = (SignalS)us;

            Assert.Equal(1.0, s.GetValue(0), 6);
            // 1 + 0.5 × 65535 = 32768.5, a value the cast keeps although short cannot hold 65535
            // raw.
            Assert.Equal(32768.5, s.GetValue(1), 6);
        }

        [Fact]
        public void ShortSignalResampledToAQuarterAveragesAroundEachNewSample()
        {
            var s = new SignalS(Enumerable.Range(0, 16).Select(i => (short)(2 * i)).ToArray(), 1, 1);

            SignalS r = s.Resample(4);

            // Sample k matches the mean of the samples at 4k − 1, 4k and 4k + 1 that exist. For
            // example, 6, 8 and 10 give 8, and at the start only 0 and 2 give 1.
            Assert.Equal(new short[] { 1, 8, 16, 24 }, r.Data);
        }

        [Fact]
        public void ResampledSignalKeepsItsOffsetsAndSpansTheSameTime()
        {
            var s = new SignalS(Enumerable.Range(0, 16).Select(i => (short)(2 * i)).ToArray(), 0.001, 0.5) { OffsetX = 2, OffsetY = 10 };
            var f = new SignalF(16, 0.001, new float[16]) { OffsetX = 2 };

            SignalS r = s.Resample(4);

            // The argument is the new sample count: 16 samples 0.001 apart become 4 samples 0.004
            // apart, still spanning 16 ms.
            Assert.Equal(2, r.OffsetX, 9);
            Assert.Equal(0.004, r.ScaleX, 9);
            // OffsetY 10 plus 0.5 times the averaged raw 1 gives 10.5.
            Assert.Equal(10.5, r.GetValue(0), 6);
            Assert.Equal(0.004, f.Resample(4).ScaleX, 9);
            // Asking for 32 samples halves the spacing to 0.0005.
            Assert.Equal(0.0005, f.Resample(32).ScaleX, 9);
        }
    }
}
