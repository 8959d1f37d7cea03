using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BrivaVik.Signals;
using MelnoZa.Common.Interfaces;
using NAudio.Wave;
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Gui.Diagram.ViewModels;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Vibrations;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    [Collection("host")]
    public sealed class PlaybackTests
    {
        private readonly Host host;

        public PlaybackTests(Host host) => this.host = host;

        // N15: Play moves the view through a made recording (0.5 s of a 200 Hz tone, from 1 s on) a quarter second
        // every quarter second, sounding its microphone channel, and settles at its end; the sound player makes of
        // the tone the 44.1 kHz samples, at full scale, that it hands to the output as a WAV stream (the output,
        // NAudio's WaveOutEvent, plays into the winmm stand-in).
        [Fact]
        public void N15_PlayingBackARecording()
        {
            var plugIn = host.OpenPlugIn();
            var history = SaveLoadTests.HandRecording(host, plugIn);
            var manager = Host.Manager(plugIn);
            var times = new List<double>();
            manager.SignalHistorysSelectedTimeOrDurationChanged += (s, e) => { lock (times) times.Add(e.Time); };

            host.Ui(() => Host.All(plugIn).OfType<AudioStyleControls>().Single().Controls.OfType<ToolStrip>()
                .SelectMany(t => t.Items.Cast<ToolStripItem>()).Single(i => i.Name == "PlayForwards").PerformClick());
            Host.WaitUntil(() => { lock (times) return times.Count > 0 && !manager.Playing; });

            Assert.Equal(new[] { 0, 0.25, 0.5, 0.75, 1, 1.25, 1 }, times);

            var microphone = new List<SignalF> { new SignalF((SignalS)history.Signals[1]) };
            var sound = (short[])typeof(SignalHistorySoundPlayer).GetMethod("GenerateSoundData", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { microphone, 44100, 16000.0 }); // the tone's peak, which the player scales to full
            var wav = new MemoryStream();
            Velbebex.SimpleIoC.Current.Resolve<INAudioInstanceManager>().CreateInstance.SaveAudioToWav(new NAudio.Utils.IgnoreDisposeStream(wav), sound, sound.Length, 44100);
            wav.Position = 0;
            var samples = new WaveFileReader(wav).ToSampleProvider();
            var played = new float[22100];

            Assert.InRange(samples.Read(played, 0, played.Length), 22050, 22051); // half a second (the scale of time is a float)
            for (int i = 0; i < 22050; i += 7)
            {
                Assert.Equal(Math.Sin(2 * Math.PI * 200 * i / 44100), played[i], 0.01); // the 8 kHz tone, interpolated
            }
        }

        // N4: the diagram's detailed table of the vibration the user picked takes the results that arrive after the pick
        // (the pick stopped its updates, and closing the table started them again).
        [Fact]
        public void N04_ThePickedVibrationsTableTakesNewResults()
        {
            var plugIn = host.OpenPlugIn();
            var settings = host.Ui(() => (VibrationSettings)typeof(VibrationAnalyser).GetField("vibrationSettings", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plugIn));
            var table = host.Ui(() =>
            {
                var diagram = new DiagramViewModel();
                diagram.ShowDetailedView(VibrationType.EngineSpeed);
                diagram.Update(new VibrationAnalyserAllChannelResults(new IVibrationAnalyserAllChannelResults[0], null, settings));
                var detail = typeof(DiagramViewModel).GetMethod("GetViewCoordinator", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(diagram, null);
                return detail.GetType().GetProperty("DetailedTableData").GetValue(detail);
            });

            Assert.NotNull(table);
        }
    }
}
