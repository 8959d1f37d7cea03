using System;
using System.Linq;
using BrivaVik.Signals;
using Xunit;

namespace BrivaVik.Tests
{
    // RealDft.cs: complex spectrum of a real signal.
    public class RealDftTests
    {
        public RealDftTests() => Ipp.Register();

        [Fact]
        public void ForwardSpectrumStepsBySampleRateOverLength()
        {
            // 8192 / 1024 = 8 Hz per bin, and 1000 / 8 = 125 exactly, so the peak lands on 1000 Hz
            // with no spread between bins.
            const double fs = 8192;
            var data = new float[1024];
            for (int i = 0; i < data.Length; i++)
                data[i] = (float)Math.Sin(2 * Math.PI * 1000 * i / fs);
            using var dft = new RealDft(1024);

            ZignalF spectrum = dft.Forward(new SignalF(1024, 1.0 / fs, data));
            float[] magnitude = ZignalF.Magnitude(spectrum).Data;

            Assert.Equal(fs / 1024, spectrum.ScaleX, 9);
            Assert.Equal(1000, Array.IndexOf(magnitude, magnitude.Max()) * spectrum.ScaleX, 9);
        }
    }
}
