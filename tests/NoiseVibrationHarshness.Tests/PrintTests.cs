using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    [Collection("host")]
    public sealed class PrintTests
    {
        private readonly Host host;

        public PrintTests(Host host) => this.host = host;

        [DllImport("libdl.so.2")]
        private static extern IntPtr dlopen(string file, int mode);

        // N17: the plug-in's report (the active analysis view, the channel information and the time view) prints to a
        // preview; the history bar, printed last, leaves the spectrum and the channel lines above it as they print
        // without it (it filled its on-screen size at the page's top white).
        [Fact]
        public void N17_TheReportPrintsToAPreview()
        {
            // the printer stand-in (stubs/cups) before System.Drawing looks for CUPS
            Assert.NotEqual(IntPtr.Zero, dlopen(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "libcups.so.2"), 0x102));
            var plugIn = host.OpenPlugIn();
            GraphTests.Spectrum(host, plugIn, 180);

            (int Parts, PreviewPageInfo[] Pages) Print(bool withoutHistoryBar) => host.Ui(() =>
            {
                var document = plugIn.PrintDocument;
                // There are three parts in print order; index 2, the last, is the history bar.
                var printables = (IList)document.GetType().GetField("_mParts", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(document);
                int parts = printables.Count;
                if (withoutHistoryBar)
                {
                    printables.RemoveAt(2);
                }

                // The preview controller renders pages to images instead of sending them to a
                // printer.
                document.PrintController = new PreviewPrintController();
                document.Print();
                return (parts, ((PreviewPrintController)document.PrintController).GetPreviewPageInfo());
            });
            var (parts, pages) = Print(false);

            Assert.Equal(3, parts);
            Assert.Single(pages);
            using var report = (Bitmap)pages[0].Image;
            using var above = (Bitmap)Print(true).Pages[0].Image;
            int white = Color.White.ToArgb();
            // This counts non-white pixels of the print without the bar that differ in the full
            // report; any such pixel means the bar changed what lies above it.
            Assert.Equal(0, Enumerable.Range(0, above.Height).Sum(y => Enumerable.Range(0, above.Width).Count(x => above.GetPixel(x, y).ToArgb() is var pixel && pixel != white && report.GetPixel(x, y).ToArgb() != pixel)));
        }

        // N17: a channel's results are named by the channel: the name that titles its graph on the report's first page
        // (and its column in a CSV export) read "2: disabled" for the microphone, an enabled channel.
        [Fact]
        public void N17_AChannelsResultsAreNamedByTheChannel()
        {
            var plugIn = host.OpenPlugIn();
            var settings = (Settings.VibrationSettings)typeof(VibrationAnalyser).GetField("vibrationSettings", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plugIn);

            // Index 1 is the second channel, the microphone, which is named "Channel 2".
            Assert.Equal("Channel 2", host.Ui(() => settings.ChannelsConfiguration.ConfigurationBehaviour.GetChannelDisplayNameForResults(new MelnoZa.Common.ScopeChannelIndex(1), false)));
        }
    }
}
