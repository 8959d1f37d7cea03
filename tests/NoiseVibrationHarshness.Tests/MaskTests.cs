using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls.FFTLineGraph;
using Velbebex.Collections.Generic.SparseArrayTools;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    [Collection("host")]
    public sealed class MaskTests
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        private readonly Host host;

        public MaskTests(Host host) => this.host = host;

        // N16: the frequency view's menu Frequency mask > Import (shown to OEM and support users) opens a mask CSV made by the test (its file dialog handed
        // the path); the graph holds the mask's points, and its painter shades the region above the limit over the
        // microphone's spectrum (a limit in dB(SPL), the units of that spectrum).
        [Fact]
        public void N16_AMaskCsvImportsAndIsPainted()
        {
            var plugIn = host.OpenPlugIn();
            var (graph, spectrum) = GraphTests.Spectrum(host, plugIn, 251); // in dB(SPL)
            var path = Path.Combine(Host.DataHome, "mask.csv");
            // The blank line between the two rows yields no point: only 20 Hz and 180 Hz are
            // expected below.
            File.WriteAllText(path, "Frequency (Hz),Limit (dBL)\r\n20,50\r\n\r\n180,50\r\n");

            var panel = host.Ui(() => Host.All(plugIn).First(c => c.GetType().Name == "FrequencyTrackerPanel"));
            var menu = (ToolStripMenuItem)panel.GetType().GetField("frequencyMaskMenuItem", Private).GetValue(panel);
            // Import opens a modal file dialog, so the click is posted with BeginInvoke and the
            // dialog is filled from a separate UI call while it waits.
            var clicked = host.Form.BeginInvoke(new Action(menu.DropDownItems[0].PerformClick)); // Import
            var dialog = Host.WaitFor(() => host.Ui(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "DialogForm" && f.Visible)));
            host.Ui(() =>
            {
                // The path box is the plain ComboBox whose items hold no "*." pattern; the
                // file-type filter box holds such patterns.
                dialog.Controls.OfType<ComboBox>().Single(c => c.GetType() == typeof(ComboBox) && !c.Items.Cast<object>().Any(i => i.ToString().Contains("*."))).Text = path;
                dialog.Controls.OfType<Button>().Single(b => b.Text == "Open").PerformClick();
            });
            Assert.True(clicked.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(20)), "the import did not end"); // no message box (unsupported file type, units not on the graph)
            host.Form.EndInvoke(clicked);

            Assert.Equal(new[] { 20.0, 180.0 }, graph.FrequencyMask.MaskPoints.Select(p => p.FrequencyValue));
            Assert.Equal(new[] { 50.0, 50.0 }, graph.FrequencyMask.MaskPoints.Select(p => p.LimitYValue));

            // the painter the graph paints it with, over the graph's channels and frequency range, on a plot of 200 x 100 pixels
            var range = graph.RangeX;
            using var plot = host.Ui(() =>
            {
                var bitmap = new Bitmap(200, 100);
                using var graphics = Graphics.FromImage(bitmap);
                new FrequencyMaskPainter(graph.FrequencyMask, (SparseArray<FftLineGraphChannel>)typeof(FftLineGraph).GetField("channels", Private).GetValue(graph), graph.XAxisDisplayUnit, range.Low, range.High).Paint(graphics, new RectangleF(0, 0, 200, 100));
                return bitmap;
            });
            // Frequency to pixel column, linear over the graph's range; for example, a range of 0
            // to 250 Hz puts 100 Hz at column 80.
            int X(double hertz) => (int)(200 * (hertz - range.Low) / (range.High - range.Low));
            // The 50 dB limit is placed on the spectrum's Y range with High at the top, so a
            // larger dB value gives a smaller row.
            int limit = (int)(98 - 100 * (50 - spectrum.RangeY.Low) / (spectrum.RangeY.High - spectrum.RangeY.Low));
            // The probes sit 3 rows off the limit so that rounding of the boundary row cannot
            // decide the result.
            Assert.Equal(80, plot.GetPixel(X(100), limit - 3).A); // its translucent grey above the limit
            Assert.Equal(0, plot.GetPixel(X(100), limit + 3).A); // clear below it
            Assert.Equal(0, plot.GetPixel(X(10), limit - 3).A); // and left of the mask's first frequency
        }
    }
}
