using System.Linq;
using System.Reflection;
using BrivaVik.Signals;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using NoiseVibrationHarshness.ViewModels.Dialogs;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    /// <summary>
    /// The tests of the "host" collection share one Host, and xUnit runs them one at a time, so
    /// state one test leaves in the plug-in is seen by the next.
    /// </summary>
    [Collection("host")]
    public sealed class SaveLoadTests
    {
        private readonly Host host;

        public SaveLoadTests(Host host) => this.host = host;

        // The version block the host stamps on a saved file (its file version), which the host passes to the loader.
        internal static readonly System.Version HostVersion = new System.Version(System.Diagnostics.FileVersionInfo.GetVersionInfo(typeof(MelnoZa.MainForm).Assembly.Location).FileVersion);

        // N5 (its start): a recording made from an audio file is handed to the plug-in as its signal history and
        // shown (the time view's marker update and the selection marker's move called each other without end).
        [Fact]
        public void N05_ARecordingIsTakenIntoTheSignalHistory()
        {
            var plugIn = host.OpenPlugIn();
            var history = HandRecording(host, plugIn);

            var samples = (SignalS)history.Signals[1];
            // 8000 samples a second for the default 0.5 s gives 4000.
            Assert.Equal(4000, samples.Length);
            // At sample 20 the phase is 2π·200·20/8000 = π, so the expected value is 16000·sin π
            // truncated to a short, which is 0.
            Assert.Equal((short)(16000 * System.Math.Sin(2 * System.Math.PI * 200 * 20 / 8000)), samples.Data[20]);

            // N5 (its save and load): the plug-in writes the history as the host saves a test: its header (format
            // 4.45), the settings XML, then one signal per vibration channel; loading that stream gives the history back
            // (the load runs on a task while the hidden progress window's dialog waits for it).
            var stream = new System.IO.MemoryStream();
            host.Ui(() => Assert.Equal(SavePdDataFileResult.Success, plugIn.SaveToBinaryWriter(new System.IO.BinaryWriter(stream), new System.Collections.Generic.Dictionary<string, byte[]>())));
            // The header is read from a copy of the written bytes, field by field, in the order
            // the plug-in writes them.
            var reader = new System.IO.BinaryReader(new System.IO.MemoryStream(stream.ToArray()));

            Assert.Equal(plugIn.Descriptor.Name, reader.ReadString());
            Assert.Equal(new[] { 4, 45 }, new[] { reader.ReadInt32(), reader.ReadInt32() });
            Assert.StartsWith("<NvhPluginSettings>", reader.ReadString());
            Assert.True(reader.ReadInt32() >= 2); // channel B and the empty channels beside it

            var loaded = host.Ui(() =>
            {
                // The loader gets its own copy, and the appended-data reader shares that same
                // stream.
                var saved = new System.IO.MemoryStream(stream.ToArray());
                plugIn.LoadFromBinaryReader(new System.IO.BinaryReader(saved), HostVersion, new AppendedFileDataReader(saved), "test.pddata", LoadingProgressWindowsRequirements.None);
                return (SignalS)Host.Manager(plugIn).SignalHistory.Signals[1];
            });
            Assert.NotSame(samples, loaded);
            // Only the first 4000 samples are compared, since Data can hold more than Length.
            Assert.Equal(samples.Data.Take(4000), loaded.Data.Take(4000));
        }

        // N5 (a saved test opened, and the scope reaching the plug-in after it, as when the program starts with the
        // file on its command line): the test's recording stays (the licence check of the unlicensed scope started a
        // new, empty capture, which left the time view empty and its menu disabled).
        [Fact]
        public void N05_AnOpenedTestKeepsItsRecordingWhenTheScopeArrives()
        {
            var plugIn = host.OpenPlugIn();
            // 200 Hz for 3 s at 8000 samples a second gives the 24000 samples checked below.
            HandRecording(host, plugIn, 200, 3);
            var path = System.IO.Path.Combine(Host.DataHome, "opened.pddata");
            host.Ui(() => host.Form.SavePdDataFile(path));

            host.Ui(() => typeof(MelnoZa.MainForm).GetMethod("LoadFileFromCommandLine", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(host.Form, new object[] { new CommandLineParser(new[] { path }) }));
            // The scope arrives after the file is loaded; that order is what this test checks.
            host.Ui(() => plugIn.ActiveScope = MelnoZa.ScopeDeviceManager.Device);

            Assert.Equal(24000, host.Ui(() => Host.Manager(plugIn).SignalHistory.Signals[1]?.Length));

            // and the time view plots it: its microphone trace (the audio file's channel) holds the recording's peaks up to
            // its end (the overview signal made from a whole recording was empty, so the view drew nothing)
            var plotted = host.Ui(() =>
            {
                var view = Host.All(plugIn).First(c => c.GetType().Name == "VibrationSignalPanel");
                return (SignalS)((BrivaVik.Controls.SignalView)view.GetType().GetField("MainGraph", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view)).Channel[1].Signal;
            });
            // The recording's sine swings ±16000, so the plotted trace must reach both.
            Assert.Equal(new[] { 16000, -16000 }, new int[] { plotted.Data.Take(plotted.Length).Max(), plotted.Data.Take(plotted.Length).Min() });
            Assert.Equal(host.Ui(() => Host.Manager(plugIn).SignalHistory.Signals[1].RangeX.High), plotted.RangeX.High, 2);
        }

        /// <summary>
        /// Puts a sine wav (default 200 Hz, 0.5 s, 8000 samples a second) into the audio dialog's
        /// private field. It routes SignalCreated to the plug-in's private handler before creating
        /// the signal; attached any later, the plug-in would never receive it.
        /// </summary>
        internal static History.SignalHistory HandRecording(Host host, VibrationAnalyser plugIn, double hertz = 200, double seconds = 0.5) => host.Ui(() =>
        {
            var model = new LoadAudioFileViewModel();
            typeof(LoadAudioFileViewModel).GetField("audioData", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(model, Velbebex.SimpleIoC.Current.Resolve<INAudioInstanceManager>().CreateInstance.CreateSignalFromFile(RecordingTests.MakeWav(hertz, 8000, seconds)));
            model.FileOpened = true;
            model.SignalCreated += (s, e) => typeof(VibrationAnalyser).GetMethod("OnSignalCreated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugIn, new object[] { s, e });
            model.CreateSignalCommand.Execute(null);
            plugIn.Refresh();
            return Host.Manager(plugIn).SignalHistory;
        });
    }
}
