using System.Reflection;
using BrivaVik.Signals;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using NoiseVibrationHarshness.ViewModels.Dialogs;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    [Collection("host")]
    public sealed class SaveLoadTests
    {
        private readonly Host host;

        public SaveLoadTests(Host host) => this.host = host;

        // N5 (its start): a recording made from an audio file is handed to the plug-in as its signal history and
        // shown (the time view's marker update and the selection marker's move called each other without end).
        [Fact]
        public void N05_ARecordingIsTakenIntoTheSignalHistory()
        {
            var plugIn = host.OpenPlugIn();
            var history = host.Ui(() =>
            {
                var model = new LoadAudioFileViewModel();
                typeof(LoadAudioFileViewModel).GetField("audioData", BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(model, Velbebex.SimpleIoC.Current.Resolve<INAudioInstanceManager>().CreateInstance.CreateSignalFromFile(RecordingTests.MakeWav(100, 8000, 0.5)));
                model.FileOpened = true;
                model.SignalCreated += (s, e) => typeof(VibrationAnalyser).GetMethod("OnSignalCreated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugIn, new object[] { s, e });
                model.CreateSignalCommand.Execute(null);
                plugIn.Refresh();
                return ((InterfaceManager)typeof(VibrationAnalyser).GetField("interfaceManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plugIn)).SignalHistory;
            });

            var samples = (SignalS)history.Signals[1];
            Assert.Equal(4000, samples.Length);
            Assert.Equal((short)(16000 * System.Math.Sin(2 * System.Math.PI * 100 * 20 / 8000)), samples.Data[20]);

            // N5 (its save): the plug-in writes the history as the host saves a test: its header (format 4.45), the
            // settings XML, then one signal per vibration channel. (Loading it back still fails: the display channels
            // the settings name, 1 to 4, are not among the channels the loaded hardware configuration enables.)
            var reader = host.Ui(() =>
            {
                var stream = new System.IO.MemoryStream();
                Assert.Equal(SavePdDataFileResult.Success, plugIn.SaveToBinaryWriter(new System.IO.BinaryWriter(stream), new System.Collections.Generic.Dictionary<string, byte[]>()));
                stream.Position = 0;
                return new System.IO.BinaryReader(stream);
            });

            Assert.Equal(plugIn.Descriptor.Name, reader.ReadString());
            Assert.Equal(new[] { 4, 45 }, new[] { reader.ReadInt32(), reader.ReadInt32() });
            Assert.StartsWith("<NvhPluginSettings>", reader.ReadString());
            Assert.True(reader.ReadInt32() >= 2); // channel B and the empty channels beside it
        }
    }
}
