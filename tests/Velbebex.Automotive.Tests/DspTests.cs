using System;
using System.Linq;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using Velbebex.Automotive.DSP;
using Velbebex.Automotive.DSP.Resample;
using Velbebex.Automotive.DSP.Spectrum;
using Xunit;

namespace Velbebex.Automotive.Tests;

/// <summary>L9: FFT, order spectrum, sound-pressure weighting, resampling and statistics on made signals.</summary>
public sealed class DspTests
{
    /// <summary>
    /// xUnit builds an instance per test, so the registration runs before each test.
    /// </summary>
    public DspTests() => BrivaVik.Tests.Ipp.Register();

    private static SignalF Sine(int length, double sampleRate, double frequency, double amplitude)
    {
        // The x range runs in seconds, 0 to length / sampleRate.
        var signal = new SignalF(length, new RangeD(0, length / sampleRate));
        for (int i = 0; i < length; i++)
        {
            signal.Data[i] = (float)(amplitude * Math.Sin(2 * Math.PI * frequency * i / sampleRate));
        }

        signal.Invalidate();
        return signal;
    }

    [Fact]
    public void TheSpectrumOfASineHasItsAmplitudeAtItsFrequency()
    {
        // 1024 samples at 1024 Hz span 1 s, so bins are 1 Hz apart. 50 Hz sits exactly on bin 50,
        // and a rectangle window keeps the full amplitude of 2.
        var sine = Sine(1024, 1024, 50, 2);
        using var fft = new FFTUnit(1024);

        var spectrum = fft.ForwardTransform2(sine, WindowType.Rectangle, BrivaVik.Units.StaticUnits.Frequency);

        int peak = Array.IndexOf(spectrum.Data, spectrum.Data.Max());
        Assert.Equal(50.0, peak * spectrum.ScaleX, 6);
        Assert.Equal(2.0, spectrum.Data[peak], 3);
        var hann = FFTUnit.MagnitudeTransform(sine, WindowType.Hann);
        // Hann only moves the peak's height, so only its position is checked.
        Assert.Equal(50.0, Array.IndexOf(hann.Data, hann.Data.Max()) * hann.ScaleX, 0);
    }

    [Fact]
    public void TheOrderSpectrumEndsAfterTheLargestOrder()
    {
        var spectrum = new SignalF(512, new RangeD(0, 512));
        spectrum.Data[2] = 1f;
        spectrum.Invalidate();

        var orders = SpectrumRPMAccumulator.Process(spectrum, 3600f, 4);

        Assert.True(orders.RangeX.High <= 5);
        Assert.Equal(1f, orders.Data[orders.ConvertX(2.0)]);
    }

    [Fact]
    public void SoundPressureWeightingsFollowTheStandardCurves()
    {
        double volts = SoundPressureConverter.ConvertPascalsToTa144Volts(1.0);
        double spl = SoundPressureConverter.ConvertTa144VoltsToDecibels(volts);

        // A-weighting is 0 dB at 1 kHz and −19.1 dB at 100 Hz. C-weighting is −0.3 dB at 100 Hz.
        // Checked to the nearest dB.
        Assert.Equal(spl, SoundPressureWeightings.ApplyWeighting(volts, 1000, SPLWeighting.A), 0);
        Assert.Equal(spl - 19.1, SoundPressureWeightings.ApplyWeighting(volts, 100, SPLWeighting.A), 0);
        Assert.Equal(spl - 0.3, SoundPressureWeightings.ApplyWeighting(volts, 100, SPLWeighting.C), 0);
        Assert.Equal(spl, SoundPressureWeightings.ApplyWeighting(volts, 100, SPLWeighting.None), 6);
    }

    [Fact]
    public void OnePascalAtTheMicrophoneIsNinetyFourDecibels()
    {
        double volts = SoundPressureConverter.ConvertPascalsToTa144Volts(1.0);

        // 20·log10(1 / 20 µPa) ≈ 93.98, which rounds to 94 dB.
        Assert.Equal(94.0, SoundPressureConverter.ConvertTa144VoltsToDecibels(volts), 0);
        Assert.Equal(94.0, SoundPressureWeightings.ApplyWeighting(volts, 1000, SPLWeighting.A), 0);
    }

    [Fact]
    public void EachSpectrumIsWeightedAtItsOwnFrequencies()
    {
        var weightings = new SoundPressureWeightings();
        // 64 bins over 640 Hz are 10 Hz apart, so bin 10 is 100 Hz. Over 6400 Hz they are 100 Hz
        // apart, so bin 10 is 1 kHz. The same weighting object must recompute for each spectrum.
        var spectrumAt10Hz = new SignalF(64, new RangeD(0, 640));
        var spectrumAt100Hz = new SignalF(64, new RangeD(0, 6400));
        for (int i = 0; i < 64; i++)
        {
            // With every bin at VRef, the weighted value is the weighting alone, in dB.
            spectrumAt10Hz.Data[i] = spectrumAt100Hz.Data[i] = SoundPressureWeightings.VRef;
        }

        weightings.ApplyWeighting(spectrumAt10Hz, SPLWeighting.A);
        weightings.ApplyWeighting(spectrumAt100Hz, SPLWeighting.A);

        Assert.Equal(-19.1, spectrumAt10Hz.Data[10], 0);
        Assert.Equal(0.0, spectrumAt100Hz.Data[10], 0);
    }

    [Fact]
    public void ResamplingARampKeepsItLinear()
    {
        // 11 points become 21, and output i comes from input position i·11/21. Index 20 would be
        // 10.48, past the last point, so the loop stops at 19.
        float[] ramp = Enumerable.Range(0, 11).Select(i => (float)i).ToArray();

        float[] resampled = LinearResample.Resample(ramp, 21);

        for (int i = 1; i < 20; i++)
        {
            Assert.Equal(i * 11f / 21f, resampled[i], 4);
        }

        Assert.Equal(0.5f, CosineResample.InterpolatePoint(0f, 1f, 0.5f), 6);
    }

    [Fact]
    public void UpsamplingKeepsTheLastSamples()
    {
        // Output i comes from position i/2. Index 7 maps to 3.5, past the last sample, so it holds
        // 3.
        float[] resampled = LinearResample.Resample(new float[] { 0, 1, 2, 3 }, 8);

        Assert.Equal(new float[] { 1.5f, 2, 2.5f, 3, 3 }, resampled.Skip(3));
    }

    [Fact]
    public void StatisticsOfAMadeSignal()
    {
        float[] data = { 1, 2, 3, 4, 5, 6, 7, 8 };

        Assert.Equal(4.5f, StatsClass.CalculateMean(data, 0, data.Length), 5);
        // Sample standard deviation (n − 1): 42 / 7 = 6, and √6 ≈ 2.44949.
        Assert.Equal(2.44949f, StatsClass.CalculateSD(data, 0, data.Length), 4);
        StatsClass.MinMax(new float[] { 3, -2, 9, 4 }, out float min, out float max, 0);
        Assert.Equal((-2f, 9f), (min, max));
        Assert.Equal(new float[] { 2, 3 }, StatsClass.AbsData(new float[] { -2, 3 }));
    }
}
