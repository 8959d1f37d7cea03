using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NoiseVibrationHarshness.Gui.ChannelSetup;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    [Collection("host")]
    public sealed class PlugInTests
    {
        private readonly Host host;

        public PlugInTests(Host host) => this.host = host;

        // N1: the host finds the plug-in in its features list and opens it: condition, settings, record and analyse, channel setup.
        [Fact]
        public void N01_TheHostOpensThePlugInWithItsFourTabs()
        {
            var plugIn = host.OpenPlugIn();

            // The first TabControl found is the plug-in's main tabs.
            var pages = host.Ui(() => Host.All(plugIn).OfType<TabControl>().First().TabPages.Cast<TabPage>().ToArray());
            Assert.Equal(4, pages.Length);
            Assert.All(pages, p => Assert.False(string.IsNullOrEmpty(p.Text)));
            Assert.Contains(pages, p => host.Ui(() => Host.All(p).Any(c => c.GetType().Name == "VibrationView")));
            Assert.Contains(pages, p => host.Ui(() => Host.All(p).OfType<ChannelOptions>().Any()));

            // each box of the channel set-up says where to connect its sensor: its line names the sensor it shows
            // (the line's texts, written for this build, had no placeholders and read 'Generic format')
            string Text(NVHBox box, string field) => host.Ui(() => ((Control)typeof(NVHBox).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box)).Text);
            var boxes = host.Ui(() => Host.All(plugIn).OfType<NVHBox>().ToList());
            Assert.NotEmpty(boxes);
            Assert.All(boxes, box => Assert.StartsWith("Connect ", Text(box, "interfaceConnectionLabel")));
            Assert.All(boxes, box => Assert.Contains(Text(box, "sensorComboBox"), Text(box, "interfaceConnectionLabel")));
        }

        // N1 (the record and analyse toolbar): Channel info opens the channel list at its size: the drop-down (written for
        // this build) kept the size the list had before it was filled (4 x 9 pixels) and its host left the list where it
        // centred it in that, half its height above the top
        [Fact]
        public void N01_ChannelInfoShowsTheChannelList()
        {
            var plugIn = host.OpenPlugIn();

            var (popup, list) = host.Ui(() =>
            {
                // The click and the reading of both bounds happen in one UI call, while the
                // drop-down is open.
                Host.All(plugIn).OfType<Gui.AudioStyleControls>().Single().Controls.OfType<ToolStrip>().Single().Items["ChannelInformation"].PerformClick();
                var view = Host.All(plugIn).First(c => c.GetType().Name == "VibrationView");
                Control Field(string name) => (Control)view.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
                var shown = (Field("_channelInfoPopup").Bounds, Field("_channelInfoForm").Bounds);
                ((ToolStripDropDown)Field("_channelInfoPopup")).Close();
                return shown;
            });

            // More than 50 pixels shows the list's filled size rather than the 4 x 9 it had while
            // empty.
            Assert.True(list.Height > 50, $"the list is {list}");
            Assert.Equal(list.Size, popup.Size);
            // The list sits at the drop-down's origin, not offset by half its height.
            Assert.Equal(System.Drawing.Point.Empty, list.Location);
        }

        // H14: the program closed with the plug-in open ends (here the program a command-line conversion starts: it
        // opens a saved test in the plug-in, exports it and exits); the plug-in's generic host, stopped but never
        // disposed, held the process about a minute ("Waiting for the host to be disposed").
        [Fact]
        public void H14_TheProgramEndsWhenClosedWithThePlugInOpen()
        {
            var plugIn = host.OpenPlugIn();
            SaveLoadTests.HandRecording(host, plugIn);
            var saved = Path.Combine(Host.DataHome, "exit.pddata");
            host.Ui(() => host.Form.SavePdDataFile(saved));
            // The started program reads saved preferences, so the licence prompt preference must
            // be on disk first.
            host.Ui(MelnoZa.Common.Preferences.Instance.Save); // the licence-prompt preference, for the program started below

            // This runs the program's own assembly under mono with the atfx conversion arguments:
            // the saved test and the .atfx path to write.
            var start = new ProcessStartInfo("mono", $"\"{typeof(MelnoZa.MainForm).Assembly.Location}\" atfx \"{saved}\" \"{Path.ChangeExtension(saved, ".atfx")}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            using var program = Process.Start(start);
            // 30 s lies well under the minute the program was held before.
            bool ended = program.WaitForExit(30000);
            if (!ended)
            {
                // The process is killed so a hanging program does not outlive the test run.
                program.Kill();
            }

            Assert.True(ended, "the program still runs 30 s after it was closed");
        }
    }
}
