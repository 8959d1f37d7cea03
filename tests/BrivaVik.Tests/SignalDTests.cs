using BrivaVik.Signals;
using Xunit;

namespace BrivaVik.Tests
{
    // SignalD (src/Signals/SignalD.cs) drawn as SignalF is in SignalFTests.
    public class SignalDTests
    {
        public SignalDTests() => Ipp.Register();

        [Theory]
        [InlineData(200)]
        [InlineData(100)]
        public void MinMaxDrawingOfManySamplesFillsTheClip(int clipWidth)
        {
            // The same 2000-sample step signal as in SignalFTests, wrapped as double precision.
            var s = new SignalD(new SignalF(2000, 0.001, SignalFTests.Steps(2000)));

            // More than nine tenths of the clip's columns must show the pen: above 180 of 200, or
            // above 90 of 100.
            Assert.True(SignalFTests.DrawnColumns(s, clipWidth) > clipWidth * 9 / 10);
        }
    }
}
