using System.Linq;
using BrivaVik.Signals;
using Xunit;

namespace BrivaVik.Tests
{
    // SignalS1.cs (Signal1): the circular buffer a capture streams into.
    public class SignalS1Tests
    {
        [Fact]
        public void WritingMoreThanTheBufferKeepsTheTimeOfTheNewestSamples()
        {
            // CloneEmpty(10) gives room for 10 samples. Start and Length 0 mark the buffer empty
            // before the first write.
            var buffer = (SignalF)new SignalF(1, 1.0).CloneEmpty(10);
            buffer.Start = 0;
            buffer.Length = 0;

            buffer.WriteC(new float[] { 0, 1, 2, 3 });
            buffer.WriteC(Enumerable.Range(4, 12).Select(i => (float)i).ToArray());
            buffer.UnwrapC();

            // 16 samples went into 10 places, so 0–5 were overwritten. After UnwrapC the data
            // reads 6–15 in order, and the X range follows them.
            Assert.Equal(Enumerable.Range(6, 10).Select(i => (float)i), buffer.Data);
            Assert.Equal(6.0, buffer.RangeX.Low);
            Assert.Equal(15.0, buffer.RangeX.High);
        }
    }
}
