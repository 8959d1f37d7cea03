using System.Linq;
using BrivaVik.Signals;
using Xunit;

namespace BrivaVik.Tests
{
    // SignalS.cs and SignalSB.cs: conversions between the signal types, and SignalS's Resample.
    public class SignalConversionTests
    {
        public SignalConversionTests() => Ipp.Register();

        [Fact]
        public void ShortSignalResampledToAQuarterAveragesAroundEachNewSample()
        {
            var s = new SignalS(Enumerable.Range(0, 16).Select(i => (short)(2 * i)).ToArray(), 1, 1);

            SignalS r = s.Resample(4);

            Assert.Equal(new short[] { 1, 8, 16, 24 }, r.Data);
        }
    }
}
