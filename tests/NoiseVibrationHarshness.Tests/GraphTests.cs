using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls.FFTLineGraph;
using Velbebex.Collections.Generic.SparseArrayTools;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    [Collection("host")]
    public sealed class GraphTests
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        private readonly Host host;

        public GraphTests(Host host) => this.host = host;

        /// <summary>Records 3 s of a tone of <paramref name="hertz"/>, selects 1.5 s to 3.5 s, and waits for the frequency graph's microphone spectrum.</summary>
        internal static (FftLineGraph Graph, FftLineGraphChannel Spectrum) Spectrum(Host host, VibrationAnalyser plugIn, double hertz)
        {
            SaveLoadTests.HandRecording(host, plugIn, hertz, 3);
            var manager = Host.Manager(plugIn);
            host.Ui(() => manager.ScrollData(1.5, 2));
            var graph = host.Ui(() => Host.All(plugIn).OfType<FftLineGraph>().Single(g => g.Name == "fftLineGraph"));
            var channels = (SparseArray<FftLineGraphChannel>)typeof(FftLineGraph).GetField("channels", Private).GetValue(graph);
            return (graph, Host.WaitFor(() => host.Ui(() => channels.SparseValuesWithoutIndexes.FirstOrDefault(c => c?.Active == true))));
        }

        internal static Rectangle PlotArea(FftLineGraph graph)
        {
            var layout = typeof(FftLineGraph).GetField("layout", Private).GetValue(graph);
            return Rectangle.Round((RectangleF)layout.GetType().GetField("plotArea").GetValue(layout));
        }

        // N4: the mouse moved over the spectrum graph finds the marker handle under it: the horizontal markers start
        // inactive, their handles at the start of the frequency axis, where the cursor offers to drag one (asking an
        // inactive marker for its handle's centre threw, which ended the program).
        [Fact]
        public void N04_TheMouseOverTheSpectrumFindsAnInactiveMarkersHandle()
        {
            var (graph, _) = Spectrum(host, host.OpenPlugIn(), 100);
            var plot = PlotArea(graph);

            var cursor = host.Ui(() =>
            {
                typeof(FftLineGraph).GetMethod("OnMouseMove", Private).Invoke(graph, new object[] { new MouseEventArgs(MouseButtons.None, 0, plot.Left - 10, plot.Bottom - 5, 0) });
                return graph.Cursor;
            });
            Assert.Equal(Cursors.VSplit, cursor);
        }

        // N16: the frequency view's graph lays its plot area out inside the control, and the control painted into a
        // bitmap shows the microphone's spectrum in its plot area near the recorded tone's frequency.
        [Fact]
        public void N16_TheSpectrumIsPaintedInsideTheGraph()
        {
            var (graph, spectrum) = Spectrum(host, host.OpenPlugIn(), 100);

            using var bitmap = host.Ui(() =>
            {
                var image = new Bitmap(graph.Width, graph.Height);
                graph.DrawToBitmap(image, new Rectangle(Point.Empty, image.Size));
                return image;
            });
            var plot = PlotArea(graph);
            Assert.True(new Rectangle(Point.Empty, bitmap.Size).Contains(plot), $"plot area {plot} off the graph {bitmap.Size}");

            var range = graph.RangeX;
            int x = plot.X + (int)(plot.Width * (100 - range.Low) / (range.High - range.Low));
            var pixels = Enumerable.Range(x - 20, 40).SelectMany(i => Enumerable.Range(plot.Top + 1, plot.Height - 2).Select(j => bitmap.GetPixel(i, j).ToArgb()));
            Assert.Contains(spectrum.GraphLineStyle.Color.ToArgb(), pixels);
        }
    }
}
