using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NAudio.Wave;
using NoiseVibrationHarshness.Gui.FunctionGenerator;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    [Collection("host")]
    public sealed class FunctionGeneratorTests
    {
        private readonly Host host;

        public FunctionGeneratorTests(Host host) => this.host = host;

        // N14: the plug-in's Function generator menu command (enabled on a licensed scope) starts the plug-in's generator
        // and shows its form; the form's frequency box and mute button set the generator, whose sound output (recorded to
        // WAV while it plays) is a tone of that frequency.
        [Fact]
        public void N14_TheGeneratedToneHasItsFrequency()
        {
            var plugIn = host.OpenPlugIn();
            // Calls the menu command's handler directly, with a null sender.
            host.Ui(() => typeof(VibrationAnalyser).GetMethod("ToggleFunctionGenerator", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugIn, new object[] { null, EventArgs.Empty }));
            var form = host.Ui(() => Application.OpenForms.OfType<FunctionGeneratorForm>().Single(f => f.Visible));
            var generator = plugIn.FunctionGenerator;
            host.Ui(() =>
            {
                ((NumericUpDown)form.Controls.Find("frequencyInHzNumericUpDown", true)[0]).Value = 1000;
                ((Button)form.Controls.Find("muteButton", true)[0]).PerformClick();
            });
            Assert.Equal(1000f, generator.FrequencyInHz);
            Assert.True(generator.Active);
            Assert.False(generator.Muted);

            var wav = new MemoryStream();
            // IgnoreDisposeStream keeps the MemoryStream open when the capture disposes its
            // writer, since it is read afterwards.
            generator.BeginWaveFileCapture(new NAudio.Utils.IgnoreDisposeStream(wav));
            // Captures about 1.5 s. The check below needs more than half a second of samples.
            Thread.Sleep(1500);
            host.Ui(form.Close); // hidden: the generator stops
            Assert.False(generator.Active);
            generator.StopWaveFileCapturing();

            // Rewinds before reading, because the capture left the position at the end.
            wav.Position = 0;
            using var reader = new WaveFileReader(wav);
            var samples = Enumerable.Range(0, (int)reader.SampleCount).Select(_ => reader.ReadNextSampleFrame()[0]).ToArray();
            Assert.True(samples.Length > reader.WaveFormat.SampleRate / 2, "less than half a second was played");
            // Counts upward zero crossings, one per period of the tone.
            int rising = Enumerable.Range(1, samples.Length - 1).Count(i => samples[i - 1] < 0 && samples[i] >= 0);
            // Crossings times the sample rate over the sample count is the frequency. For example,
            // 1500 crossings in 72000 samples at 48 kHz gives 1000 Hz. The tolerance is ±1%.
            Assert.InRange(rising * reader.WaveFormat.SampleRate / (double)samples.Length, 990, 1010);
        }
    }
}
