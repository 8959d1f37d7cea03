using System;
using BrivaVik.Signals;
using Xunit;

namespace BrivaVik.Tests
{
    // Zignal.cs: parts of complex signals and their conversions.
    public class ZignalTests
    {
        private static ZignalD Made() => new ZignalD(new[] { new ComplexDouble(1, 2), new ComplexDouble(3, 4), new ComplexDouble(5, 6), new ComplexDouble(0, -1) });

        [Fact]
        public void RealImaginaryAndPhaseHoldEverySample()
        {
            ZignalD z = Made();
            ZignalF f = new ZignalF(z);

            Assert.Equal(new[] { 1.0, 3.0, 5.0, 0.0 }, ZignalD.Real(z).Data);
            Assert.Equal(new[] { 2.0, 4.0, 6.0, -1.0 }, ZignalD.Imaginary(z).Data);
            // (0, -1) lies on the negative imaginary axis, so its phase is -π/2.
            Assert.Equal(-Math.PI / 2, ZignalD.Phase(z).Data[3], 9);
            Assert.Equal(new[] { 1f, 3f, 5f, 0f }, ZignalF.Real(f).Data);
            // The float-to-float and float-to-double copy constructors must keep every sample.
            Assert.Equal(new[] { 2f, 4f, 6f, -1f }, ZignalF.Imaginary(new ZignalF(f)).Data);
            Assert.Equal(new[] { 1.0, 3.0, 5.0, 0.0 }, ZignalD.Real(new ZignalD(f)).Data);
        }

        [Fact]
        public void EmptyCloneWithCapacityLeavesTheOriginal()
        {
            ZignalD z = Made();

            // CloneEmpty(8) gives the copy 8 samples of room and must leave z at its 4.
            Signal copy = z.CloneEmpty(8);

            Assert.Equal(4, z.Length);
            Assert.Equal(8, copy.Length);
            Assert.Equal(8, copy.Data.Length);
        }
    }
}
