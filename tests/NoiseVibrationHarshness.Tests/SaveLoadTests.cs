using System.Reflection;
using BrivaVik.Signals;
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
        }
    }
}
