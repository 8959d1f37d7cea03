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
                typeof(FftLineGraph).GetMethod("OnMouseMove", Private).Invoke(graph, new object[] { new MouseEventArgs(MouseButtons.None, 0, plot.Left, plot.Bottom + 9, 0) });
                return graph.Cursor;
            });
            Assert.Equal(Cursors.VSplit, cursor);
        }

        // N4: the frequency graph with its zoom button pressed (zoom selection on) paints its buttons inside the graph:
        // the pressed button's colour had components above 255 (an exception in the paint), and the unzoom button lay
        // past the graph's right edge.
        [Fact]
        public void N04_TheGraphPaintsItsPressedZoomButtonsInsideIt()
        {
            var (graph, _) = Spectrum(host, host.OpenPlugIn(), 100);

            var (unzoom, size) = host.Ui(() =>
            {
                graph.ToggleZoom();
                try
                {
                    using var image = new Bitmap(graph.Width, graph.Height);
                    graph.DrawToBitmap(image, new Rectangle(Point.Empty, image.Size));
                    return ((Rectangle)typeof(FftLineGraph).GetField("UnzoomButtonArea", Private).GetValue(graph), graph.Size);
                }
                finally
                {
                    graph.ToggleZoom();
                }
            });
            Assert.True(new Rectangle(Point.Empty, size).Contains(unzoom), $"unzoom button {unzoom} off the graph {size}");
        }

        // N4: the key beside the spectrum gives each channel shown a row of its own, so the control it sizes for them
        // is as tall as their rows (the rows advanced by a fifth of a line, and the names lay over one another).
        [Fact]
        public void N04_TheChannelKeyGivesEachChannelARow()
        {
            var plugIn = host.OpenPlugIn();
            var settings = (Settings.VibrationSettings)typeof(VibrationAnalyser).GetField("vibrationSettings", Private).GetValue(plugIn);
            var (lineHeight, height) = host.Ui(() =>
            {
                using var key = new Gui.RecordAndAnalyze.ChannelsOnScreenKey(settings) { Size = new Size(10, 10) };
                key.CreateControl();
                // three channels shown, whichever the other tests left configured
                key.GetType().GetField("_channelColorsAndNames", Private).SetValue(key, new System.Collections.Generic.List<(Color, string)> { (Color.Blue, "1"), (Color.Red, "2"), (Color.Green, "3") });
                using var image = new Bitmap(10, 10);
                key.DrawToBitmap(image, new Rectangle(Point.Empty, image.Size));
                return (TextRenderer.MeasureText("ABCDEF 12", key.Font).Height, key.Height);
            });

            Assert.True(height >= 3 * lineHeight, $"3 rows of {lineHeight} pixels in {height}");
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

        // N4: the Time domain view shows the selection's recording: its graph's time axis spans the graph's signal (the
        // graphs do not scale themselves, and the axis stayed at 0 to 1 s, before the recording: an empty graph).
        [Fact]
        public void N04_TheTimeDomainGraphsAxisSpansItsSignal()
        {
            var plugIn = host.OpenPlugIn();
            Spectrum(host, plugIn, 180);
            RadioButton View(string name) => Host.All(plugIn).OfType<RadioButton>().Single(b => b.Name == name);
            host.Ui(() => View("timeDomainRadioButton").Checked = true);
            try
            {
                var graph = Host.WaitFor(() => host.Ui(() => Host.All(plugIn).OfType<BrivaVik.Controls.SignalView>().FirstOrDefault(g => g.GetType().Name == "YAxisRangeControl" && g.Channel[0].Signal != null)));
                var (axis, signal) = host.Ui(() => (graph.RangeX, graph.Channel[0].Signal.RangeX));
                Assert.Equal(new[] { signal.Low, signal.High }, new[] { axis.Low, axis.High });
            }
            finally
            {
                host.Ui(() => View("frequencyRadioButton").Checked = true);
            }
        }

        // N4: results the analysis thread hands to the bar graph view before it has a window are shown once it gets one,
        // on the window's thread (Mono answers InvokeRequired false for a control without a handle, so the thread filled
        // the bars while the UI thread painted them: 'Collection was modified' as the Bar graph button was pressed).
        [Fact]
        public void N04_TheBarGraphTakesTheAnalysisOnTheWindowsThread()
        {
            var plugIn = host.OpenPlugIn();
            Spectrum(host, plugIn, 180);
            var fft = host.Ui(() => Host.All(plugIn).First(c => c.GetType().Name == "FftGraphPanel"));
            var results = Host.WaitFor(() => host.Ui(() => fft.GetType().BaseType.GetMethod("GetCurrentResults", Private).Invoke(fft, null) as AnalyserUnit.VibrationAnalyserAllChannelResults)
                is { } r && r.FftResultsForCurrentDisplayMode.Any(c => c != null) ? r : null);
            var panel = host.Ui(() =>
            {
                var view = (Control)System.Activator.CreateInstance(typeof(VibrationAnalyser).Assembly.GetType("VibrationReportPanel"));
                view.Visible = false;
                host.Form.Controls.Add(view);
                return view;
            });
            var graph = panel.GetType().GetField("graphControlKnown", Private).GetValue(panel);
            var data = (BrivaVik.IChangeable)graph.GetType().GetProperty("Data").GetValue(graph);
            var threads = new System.Collections.Concurrent.ConcurrentBag<int>();
            data.Changed += (s, e) => threads.Add(System.Threading.Thread.CurrentThread.ManagedThreadId);

            var analysis = new System.Threading.Thread(() => panel.GetType().GetMethod("ApplyResults").Invoke(panel, new object[] { results, new Request(new Velbebex.Numerics.NumericRange<double>(1.5, 3.5)) }));
            analysis.Start();
            analysis.Join();
            host.Ui(() => panel.Visible = true);
            host.Ui(() => host.Form.Controls.Remove(panel));

            Assert.NotEmpty(threads);
            Assert.All(threads, t => Assert.Equal(host.Thread.ManagedThreadId, t));
        }

        // N5: the spectrum graph's markers come back as the test was saved: the settings XML holds them all, and the
        // binary part's older form of them (which has no vertical markers) no longer replaces them after the XML load
        // (its flag was reset at the end of that load): a vertical marker placed stays placed.
        [Fact]
        public void N05_TheSpectrumGraphsMarkersComeBackFromASave()
        {
            var plugIn = host.OpenPlugIn();
            var graph = host.Ui(() => Host.All(plugIn).OfType<FftLineGraph>().Single(g => g.Name == "fftLineGraph"));
            UserDefinedMarkers Markers() => (UserDefinedMarkers)typeof(FftLineGraph).GetField("userMarkers", Private).GetValue(graph);

            var placed = host.Ui(() =>
            {
                try
                {
                    Markers().VerticalMarkers[0].Active = true;
                    var xml = new System.Text.StringBuilder();
                    using (var writer = System.Xml.XmlWriter.Create(xml))
                    {
                        writer.WriteStartElement("AllChannelOrderTrackGraph");
                        graph.SaveXml(writer);
                        writer.WriteEndElement();
                    }

                    var binary = new System.IO.MemoryStream();
                    graph.Save(new System.IO.BinaryWriter(binary), new System.Collections.Generic.Dictionary<string, byte[]>());
                    graph.ResetUserMarkers();

                    var document = new System.Xml.XmlDocument();
                    document.LoadXml(xml.ToString());
                    graph.LoadFromXml(document.DocumentElement);
                    var saved = new System.IO.MemoryStream(binary.ToArray());
                    graph.LoadObject(new System.IO.BinaryReader(saved), new MelnoZa.Common.AppendedFileDataReader(saved));
                    return Markers().VerticalMarkers[0].Active;
                }
                finally
                {
                    graph.ResetUserMarkers();
                }
            });

            Assert.True(placed);
        }

        // N4: the time view's selection marker paints its bar at the selection's start across the graph's height (its
        // axis range was never set, and painting it threw).
        [Fact]
        public void N04_TheSelectionMarkerPaintsItsBar()
        {
            var marker = (BrivaVik.Controls.Marker)System.Activator.CreateInstance(typeof(VibrationAnalyser).Assembly.GetType("SelectionMarker"), 1.0);
            marker.GetType().GetMethod("SetForeColor").Invoke(marker, new object[] { Color.Yellow });
            using var image = new Bitmap(100, 50);
            using (var graphics = Graphics.FromImage(image))
            {
                var screen = new BrivaVik.Controls.MarkerScreenArgs(new Rectangle(0, 0, 100, 50), new BrivaVik.Ranges.RangeD(0, 2), new BrivaVik.Ranges.RangeD(-1, 1));
                typeof(BrivaVik.Controls.Marker).GetMethod("RaisePaint", Private).Invoke(marker, new object[] { new PaintEventArgs(graphics, new Rectangle(0, 0, 100, 50)), screen });
            }

            Assert.Equal(Color.Yellow.ToArgb(), image.GetPixel(49, 25).ToArgb());
        }
    }
}
