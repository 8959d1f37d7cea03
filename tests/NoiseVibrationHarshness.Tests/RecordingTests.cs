using System;
using System.IO;
using System.Reflection;
using BrivaVik.Signals;
using MelnoZa.Common.Interfaces;
using NoiseVibrationHarshness.ViewModels.Dialogs;
using Velbebex.Collections.Generic.SparseArrayTools;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    [Collection("host")]
    public sealed class RecordingTests
    {
        private readonly Host host;

        public RecordingTests(Host host) => this.host = host;

        /// <summary>Writes a mono 16-bit WAV file of <paramref name="seconds"/> of a sine of <paramref name="hertz"/>.</summary>
        internal static string MakeWav(double hertz, int rate, double seconds)
        {
            string path = Path.Combine(Host.DataHome, $"tone{hertz}-{Guid.NewGuid():N}.wav"); // a reader of an earlier test's file may still hold it
            // The sample count, e.g. 8000 Hz x 0.5 s = 4000 samples.
            int n = (int)(rate * seconds);
            using var w = new BinaryWriter(File.Create(path));
            // The RIFF size is 36 header bytes after this field plus 2 bytes per sample.
            w.Write("RIFF".ToCharArray()); w.Write(36 + 2 * n); w.Write("WAVEfmt ".ToCharArray());
            // The fmt chunk: size 16, PCM, 1 channel, the rate, 2 x rate bytes per second, 2 bytes
            // per frame, 16 bits.
            w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(2 * rate); w.Write((short)2); w.Write((short)16);
            w.Write("data".ToCharArray()); w.Write(2 * n);
            for (int i = 0; i < n; i++)
            {
                // A peak of 16000 stays inside the short range.
                w.Write((short)(16000 * Math.Sin(2 * Math.PI * hertz * i / rate)));
            }

            return path;
        }

        // N13: the audio file dialog's model reads the WAV file (as its Open command does once the file is
        // chosen), its Create command hands on a signal of it, and the plug-in makes that its microphone's
        // channel (the WPF window cannot load under Mono).
        [Fact]
        public void N13_AnAudioFileBecomesASignal()
        {
            // A 100 Hz tone of 0.5 s; 4000 samples below means the recording is at 8000 Hz.
            var history = SaveLoadTests.HandRecording(host, host.OpenPlugIn(), 100, 0.5);

            var samples = (SignalS)history.Signals[1];
            Assert.Equal(4000, samples.Length);
            Assert.Equal(1f / 8000, samples.ScaleX);
            // The sample is cast the same way MakeWav writes it, so the two are exactly equal.
            Assert.Equal((short)(16000 * Math.Sin(2 * Math.PI * 100 * 20 / 8000)), samples.Data[20]);
            Assert.Equal(16000, host.Ui(history.GetPeakTotalMicrophoneIntensity), 0);
        }
    
        // N3: a triaxial box's demultiplexed channels (a sample each 0.2 ms) are resampled, block by block, to the scope's
        // shorter sample interval (1/12 ms here): over many blocks they keep the time recorded, as the scope's channel does
        // (each block's fraction of a sample was dropped, so they fell behind).
        [Fact]
        public void N03_ResampledChannelsKeepTheTimeOfTheirBlocks()
        {
            // The normalizer keeps its state statically across blocks, so it is reset before the
            // run and again after it, so other tests do not inherit it.
            CaptureControllerSampleRateNormalizer.SignalCaptureHasBeenReset();
            int resampled = 0;
            for (int block = 0; block < 50; block++)
            {
                var signals = new SparseArray<SignalS>(null, 2);
                // The scope's channel, at 1/12 ms per sample, sets the target interval.
                signals[0] = new SignalS(new short[1203], 1 / 12000.0, 1);
                // 501 samples of 0.2 ms is 100.2 ms, which is 1202.4 samples at 1/12 ms.
                signals[1] = new SignalS(new short[501], 2e-4, 1);
                resampled += CaptureControllerSampleRateNormalizer.Normalize(signals)[1].Length;
            }
            CaptureControllerSampleRateNormalizer.SignalCaptureHasBeenReset();

            // 50 x 1202.4 = 60120; dropping each block's 0.4 gives 60100 and falls outside this
            // range.
            Assert.InRange(resampled, 50 * 501 * 2.4 - 2, 50 * 501 * 2.4);
        }

        // N3: with the host's (unlicensed) scope stand-in connected, Record is refused by the licence check: no capture starts.
        [Fact]
        public void N03_RecordingIsRefusedOnAnUnlicensedScope()
        {
            var plugIn = host.OpenPlugIn();
            // The device is read only after the plug-in is open, which is when the plug-in's scope
            // is set.
            var device = MelnoZa.ScopeDeviceManager.Device; // the plug-in's scope, once open
            object Field(object owner, string name) => owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
            var capture = Field(plugIn, "captureController");
            Assert.True(device.IsConnected);
            object wanted() => Field(capture, "wantedCaptureState");
            // The wanted capture state is snapshotted so the test can show that a refused Record
            // leaves it untouched.
            var before = wanted();

            host.Ui(plugIn.StartCapture);

            Assert.False(host.Ui(() => Host.Manager(plugIn).Capturing));
            Assert.Equal(before, wanted());
        }

        // N3: a capture controller with no scope (none connected yet, or unplugged) answers Start and Stop
        // (its loop skipped setting the stop event that Start waits on, which hung the caller).
        [Fact]
        public void N03_StartWithoutAScopeReturns()
        {
            var plugIn = host.OpenPlugIn();
            var settings = (Settings.VibrationSettings)typeof(VibrationAnalyser).GetField("vibrationSettings", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plugIn);
            // The controller is built on its own with no scope, and its callback is ignored.
            var capture = new CaptureController(_ => { }, settings);

            // Run on a task with a 10 s bound so a hang fails the test instead of blocking the
            // run.
            Assert.True(System.Threading.Tasks.Task.Run(() => { capture.Start(); capture.Stop(); }).Wait(10000));
            capture.Dispose();
        }
    }
}
