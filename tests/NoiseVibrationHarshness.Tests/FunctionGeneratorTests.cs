using System.IO;
using System.Reflection;
using NAudio.Wave;
using NoiseVibrationHarshness.Tach;
using NAudio.Wave.SampleProviders;
using NoiseVibrationHarshness.Gui.FunctionGenerator;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    [Collection("host")]
    public sealed class FunctionGeneratorTests
    {
        private readonly Host host;

        public FunctionGeneratorTests(Host host) => this.host = host;

        // N14: the function generator, on the plug-in's tacho controller, plays a tone of its frequency and records it to WAV.
        [Fact]
        public void N14_TheGeneratedToneHasItsFrequency()
        {
            var plugIn = host.OpenPlugIn();
            var tach = host.Ui(() => (ITachController)typeof(VibrationAnalyser).GetMethod("GetTachController", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugIn, null));
            using var generator = new FunctionGenerator(tach) { FrequencyInHz = 1000, Muted = false };
            var wav = new MemoryStream();
            generator.BeginWaveFileCapture(new NAudio.Utils.IgnoreDisposeStream(wav));

            int rate = generator.WaveFormat.SampleRate;
            var samples = new float[rate];
            new WaveToSampleProvider(generator).Read(samples, 0, rate);
            generator.StopWaveFileCapturing();

            int rising = 0;
            for (int i = 1; i < rate; i++)
            {
                if (samples[i - 1] < 0 && samples[i] >= 0)
                {
                    rising++;
                }
            }

            Assert.InRange(rising, 999, 1001);
            wav.Position = 0;
            using var reader = new WaveFileReader(wav);
            Assert.Equal(rate, reader.SampleCount);
        }
    }
}
