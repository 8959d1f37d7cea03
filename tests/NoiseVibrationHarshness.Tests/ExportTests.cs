using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BrivaVik.Signals;
using MelnoZa.Common;
using NoiseVibrationHarshness.DataRangeExporter;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    [Collection("host")]
    public sealed class ExportTests
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        private readonly Host host;

        public ExportTests(Host host) => this.host = host;

        // N16 (the time view's menu: Export to CSV, to WAV (a channel, or all in a zip), to PDDATA): with 1.5 s to 3.5 s
        // of a recording of 251 Hz at 8 kHz selected (an audio file's recording starts at 1 s), each exporter the menu
        // makes writes the samples of that range.
        [Fact]
        public void N16_EachRangeExportWritesTheSelectedRange()
        {
            var plugIn = host.OpenPlugIn();
            var manager = Host.Manager(plugIn);
            var settings = (Settings.VibrationSettings)typeof(VibrationAnalyser).GetField("vibrationSettings", Private).GetValue(plugIn);
            SaveLoadTests.HandRecording(host, plugIn, 251, 3);
            host.Ui(() => manager.ScrollData(1.5, 2));
            var recorded = (SignalS)manager.SignalHistory.Signals[1];
            // The recorded sample at the selection's start (1.5 s) plus i, which is the expected
            // value of the range's i-th sample.
            short Recorded(int i) => recorded.Data[recorded.ConvertX(1.5) + i];
            string Export(IDataRangeExporter exporter, string name)
            {
                var path = Path.Combine(Host.DataHome, name);
                exporter.CreateFile(path, _ => { }, CancellationToken.None);
                return path;
            }

            var lines = File.ReadAllLines(Export(new CsvDataRangeExporter(manager, settings), "range.csv"));
            // If no header starts with "Channel 2", FindIndex gives -1 and the cell lookups below
            // throw.
            int column = Array.FindIndex(lines[0].Split(','), h => h.Trim().StartsWith("Channel 2")); // the microphone's channel
            var csv = lines.Skip(1).Select(l => l.Split(',')).ToArray();
            // 2 s at 8 kHz is 16000 rows. One fewer is allowed for rounding at the range's ends.
            Assert.InRange(csv.Length, 15999, 16000);
            // The first column is time, starting at the selection's 1.5 s.
            Assert.Equal(1.5, double.Parse(csv[0][0]), 3);
            Assert.All(Enumerable.Range(0, 100), i => Assert.Equal(Recorded(i), short.Parse(csv[i][column])));

            var microphone = settings.ChannelsConfiguration.ConfigurationBehaviour.GetChannelsConfigurationThatIsActive().SparseValuesWhere(c => c.IsEnabled && c.IsNonStrobe).Single(); // the menu's one channel
            var wav = Export(new WavDataRangeExporter(manager, settings, microphone), "range.wav");
            using (var reader = new NAudio.Wave.WaveFileReader(wav))
            {
                Assert.InRange(reader.SampleCount, csv.Length, csv.Length + 1); // resampled from the float step's 7999.9996 Hz to 8 kHz
                var samples = Enumerable.Range(0, 100).Select(_ => reader.ReadNextSampleFrame()[0]).ToArray();
                Assert.All(Enumerable.Range(0, 100), i => Assert.Equal(Recorded(i) / 16000.0, samples[i], 0.002)); // normalized to the range's peak
            }

            using (var zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(Export(new WavZipDataRangeExporter(manager, settings), "range.zip")))
            {
                var entries = zip.Cast<ICSharpCode.SharpZipLib.Zip.ZipEntry>().ToDictionary(e => e.Name, e => e.Size); // one per active channel, named by its number
                // The single enabled channel gives a single entry.
                Assert.Equal(new[] { "range_2.wav" }, entries.Keys);
                // The zipped WAV is the same size as the one exported for the channel alone.
                Assert.Equal(new FileInfo(wav).Length, entries["range_2.wav"]);
            }

            // PDDATA: the range the exporter gives the plug-in's save (the menu hands it on for the host's save) holds its samples, from time 0, and the saved range loads back
            var saved = new MemoryStream();
            var range = new PddataDataRangeExporter(manager, settings).GetSavableSignalHistoryForSelectedRegion(CancellationToken.None);
            var rangeB = (SignalS)range.Signals[1];
            Assert.Equal(csv.Length, rangeB.Length);
            // The saved range is shifted to start at time 0.
            Assert.Equal(0, rangeB.OffsetX);
            Assert.All(Enumerable.Range(0, 100), i => Assert.Equal(Recorded(i), rangeB.Data[i]));
            host.Ui(() =>
            {
                // The plug-in's save takes its history from this factory, so it is replaced to
                // hand over the exported range.
                typeof(VibrationAnalyser).GetField("savableHistoryFactory", Private).SetValue(plugIn, (Func<CancellationToken, History.ISignalHistorySavable>)(_ => range));
                Assert.Equal(SavePdDataFileResult.Success, plugIn.SaveToBinaryWriter(new BinaryWriter(saved), new System.Collections.Generic.Dictionary<string, byte[]>()));
                plugIn.SaveCompleted();
            });
            var loaded = host.Ui(() =>
            {
                // The load reads a fresh stream over the saved bytes, positioned at 0.
                var stream = new MemoryStream(saved.ToArray());
                plugIn.LoadFromBinaryReader(new BinaryReader(stream), SaveLoadTests.HostVersion, new AppendedFileDataReader(stream), "range.pddata", LoadingProgressWindowsRequirements.None);
                return (SignalS)manager.SignalHistory.Signals[1];
            });
            Assert.Equal(rangeB.Data, loaded.Data);
        }

        // N16: a PDDATA range selected from 0.5 s, before the recording (an audio file's, from 1 s) starts: the range's
        // recording starts 0.5 s into it, as its rpm, road speed and markers are kept from the selection's start.
        [Fact]
        public void N16_APddataRangeKeepsWhereTheRecordingStarts()
        {
            var plugIn = host.OpenPlugIn();
            var manager = Host.Manager(plugIn);
            var settings = (Settings.VibrationSettings)typeof(VibrationAnalyser).GetField("vibrationSettings", Private).GetValue(plugIn);
            SaveLoadTests.HandRecording(host, plugIn, 251, 3);
            var recorded = (SignalS)manager.SignalHistory.Signals[1];
            // The 2 s selection starts 0.5 s before the recording's first sample.
            host.Ui(() => manager.ScrollData(recorded.RangeX.Low - 0.5, 2));

            var range = new PddataDataRangeExporter(manager, settings).GetSavableSignalHistoryForSelectedRegion(CancellationToken.None);
            var rangeB = (SignalS)range.Signals[1];
            // Within the range, the recording keeps its 0.5 s offset from the selection's start.
            Assert.Equal(0.5, rangeB.OffsetX, 6);
            Assert.Equal(recorded.Data.Take(100), rangeB.Data.Take(100));
        }

        // N16: the time view's menu "To CSV" on the selected range, through its save dialog: the export ends with no
        // alert and the file holds a row per sample (the export task started before the progress window had a handle,
        // so the exporter's first progress report to it threw, and the file kept its header alone)
        [Fact]
        public void N16_TheTimeViewsCsvExportWritesTheRange()
        {
            var plugIn = host.OpenPlugIn();
            SaveLoadTests.HandRecording(host, plugIn, 251, 3);
            host.Ui(() => Host.Manager(plugIn).ScrollData(1.5, 2));
            var view = host.Ui(() => Host.All(plugIn).First(c => c.GetType().Name == "VibrationSignalPanel"));
            var menu = view.GetType().GetField("timeSignalContextMenu", Private).GetValue(view);
            var item = (ToolStripMenuItem)menu.GetType().GetField("_exportCsvToolStripMenuItem", Private).GetValue(menu);
            var path = Path.Combine(Host.DataHome, "menu.csv");
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("de-DE"); // a decimal comma: the exporter warns of it at once, its first report

            // BeginInvoke is used because the click shows a modal save dialog and blocks the
            // window's thread until it closes. This thread fills in the dialog meanwhile.
            var clicked = host.Form.BeginInvoke(new Action(item.PerformClick));
            var dialog = Host.WaitFor(() => host.Ui(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "DialogForm" && f.Visible)));
            host.Ui(() =>
            {
                // The file-name box is the plain ComboBox. The file-type box lists patterns
                // containing "*.".
                dialog.Controls.OfType<ComboBox>().Single(c => c.GetType() == typeof(ComboBox) && !c.Items.Cast<object>().Any(i => i.ToString().Contains("*."))).Text = path;
                dialog.Controls.OfType<Button>().Single(b => b.Text == "Save").PerformClick();
            });
            bool ended = clicked.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(30));
            // The culture is reset before the assert, so a timed-out export does not leave a
            // decimal comma for later tests.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = null;
            Assert.True(ended, "the export did not end");
            // EndInvoke rethrows any exception the click raised.
            host.Form.EndInvoke(clicked);

            // No window but the main form may still be visible, which means no alert was left
            // open.
            Assert.Empty(host.Ui(() => Application.OpenForms.Cast<Form>().Where(f => f != host.Form && f.Visible).Select(f => f.Text).ToArray()));
            // 16000 sample rows plus the header, with one fewer allowed for rounding.
            Assert.InRange(File.ReadAllLines(path).Length, 16000, 16001); // the header and the range's samples
        }
    }
}
