/*
 * Exercises pieces of the common library without hardware: a SimpleSignalView painted into a
 * bitmap, the static VehicleLibrary written to and read back from temporary XML files, and a
 * non-public SquareWave and the NAudio wrapper's file loading reached by reflection. The library
 * tests share VehicleLibrary's static state, so each loads its own file before asserting and
 * deletes it in a finally block.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using BrivaVik.Signals;
using BrivaVik.Units;
using Velbebex.Common;
using Xunit;

namespace MelnoZa.Common.Tests
{
    // Job H16: the simple signal view draws (under Xvfb); the vehicle library saves and loads, engines too; the square-wave tone
    // has the frequency asked for; a loaded stereo wave plays as long as its file.
    public class ViewAndLibraryTests
    {
        [Fact]
        public void SimpleSignalViewDrawsItsSignal()
        {
            // sin(i / 15) repeats every 2π·15 ≈ 94 samples, so the 400 samples hold about four
            // cycles.
            var data = new float[400];
            for (int i = 0; i < data.Length; i++)
                data[i] = (float)Math.Sin(i / 15.0);

            using var form = new Form { Size = new Size(400, 300) };
            var view = new SimpleSignalView { Dock = DockStyle.Fill, BackColor = Color.White, ForeColor = Color.Black };
            form.Controls.Add(view);
            view.Signal = new SignalF(data.Length, 0.001, data) { UnitX = StaticUnits.Time, UnitY = StaticUnits.Voltage };
            form.Show();
            // DoEvents lets the shown form handle its pending layout and paint messages, so the
            // docked view has its real size before it is drawn.
            Application.DoEvents();

            using var bmp = new Bitmap(view.Width, view.Height);
            view.DrawToBitmap(bmp, new Rectangle(Point.Empty, bmp.Size));
            form.Close();

            int drawn = 0;
            for (int x = 0; x < bmp.Width; x++)
                for (int y = 0; y < bmp.Height; y++)
                    if (bmp.GetPixel(x, y).ToArgb() != Color.White.ToArgb())
                        drawn++;
            // Only a count of non-white pixels is checked, not the curve's shape; more than 200
            // shows something was drawn on the white background.
            Assert.True(drawn > 200, "the signal was not drawn");
        }

        [Fact]
        public void VehicleLibrarySavesAndLoads()
        {
            string file = Path.GetTempFileName();
            try
            {
                var make = VehicleLibrary.Makes.Add("Testmake");
                make.Models.Add("Roadster");
                VehicleLibrary.Save(file);

                // Reloading from the file is what makes the asserts test the save rather than the
                // library already in memory.
                VehicleLibrary.Load(file, false);

                Assert.True(VehicleLibrary.VehicleMakes.Exists("Testmake"));
                // FindModel takes make and model joined by one space; ?. turns a missing model
                // into a failed comparison instead of a NullReferenceException.
                Assert.Equal("Roadster", VehicleLibrary.FindModel("Testmake Roadster")?.Name);
                Assert.Equal("Testmake", VehicleLibrary.Make.Parse("Testmake").ToString());
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void VehicleLibraryLoadsFilesWithElementsItDoesNotKnow()
        {
            string file = Path.GetTempFileName();
            try
            {
                // This newer layout carries Note elements inside a model and an engine, and a
                // model with no children, all of which the reader must get past.
                File.WriteAllText(file, "<?xml version=\"1.0\"?>\n<VehicleLibrary Version=\"2.0.0.0\">\n  <Makes>\n    <Make Name=\"Testmake\">\n      <Models>\n"
                    + "        <Model Name=\"Roadster\">\n          <Engine Name=\"V8\" />\n          <Note />\n        </Model>\n        <Model Name=\"Coupe\" />\n      </Models>\n"
                    + "      <Engines>\n        <Engine Name=\"V8\">\n          <Note />\n        </Engine>\n      </Engines>\n    </Make>\n  </Makes>\n</VehicleLibrary>\n");
                // Running the load on a task with a 10 s wait makes a reader that stops advancing
                // on an unknown element fail the test instead of hanging the run.
                Assert.True(Task.Run(() => VehicleLibrary.Load(file, false)).Wait(10000), "loading hangs");
                Assert.Equal(1, VehicleLibrary.FindModel("Testmake Roadster")?.Engines.Count);
                Assert.NotNull(VehicleLibrary.FindModel("Testmake Coupe"));

                // The older layout gives model names as element text and puts unknown elements
                // before Makes and before Models; the second make checks that reading continues
                // past them.
                File.WriteAllText(file, "<?xml version=\"1.0\"?>\n<VehicleLibrary Version=\"1.0.0.0\">\n  <Comment />\n  <Makes>\n    <Make Name=\"Oldmake\">\n      <Note />\n"
                    + "      <Models>\n        <Model>Saloon</Model>\n      </Models>\n    </Make>\n    <Make Name=\"Othermake\">\n      <Models>\n        <Model>Estate</Model>\n      </Models>\n    </Make>\n  </Makes>\n</VehicleLibrary>\n");
                Assert.True(Task.Run(() => VehicleLibrary.Load(file, false)).Wait(10000), "loading hangs");
                Assert.NotNull(VehicleLibrary.FindModel("Oldmake Saloon"));
                Assert.NotNull(VehicleLibrary.FindModel("Othermake Estate"));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void VehicleLibraryKeepsItsEnginesThroughASave()
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, "<?xml version=\"1.0\"?>\n<VehicleLibrary Version=\"2.0.0.0\">\n  <Makes>\n    <Make Name=\"Testmake\">\n      <Models>\n"
                    + "        <Model Name=\"Roadster\">\n          <Engine Name=\"V8\" />\n        </Model>\n      </Models>\n      <Engines>\n        <Engine Name=\"V8\">\n"
                    + "          <Attribute Name=\"Capacity\" type=\"double\" Value=\"4.2\" />\n        </Engine>\n      </Engines>\n    </Make>\n  </Makes>\n</VehicleLibrary>\n");
                VehicleLibrary.Load(file, false);
                // Load, save and load again, so the engine and its attribute must survive being
                // written by the library itself.
                VehicleLibrary.Save(file);

                VehicleLibrary.Load(file, false);

                Assert.Equal(1, VehicleLibrary.FindModel("Testmake Roadster")?.Engines.Count);
                Assert.Equal("V8", VehicleLibrary.Make.Parse("Testmake").Engines[0].Name);
                VehicleLibrary.Save(file);
                // The attribute is matched as exact text, so any change in the attribute order,
                // quoting or self-closing form the saver writes fails this.
                Assert.Contains("<Attribute Name=\"Capacity\" type=\"double\" Value=\"4.2\" />", File.ReadAllText(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void SquareWaveHasTheFrequencyAskedFor()
        {
            // 441 Hz at the tone's 44.1 kHz: 100 samples a cycle, so an edge every 50 samples
            var type = typeof(MelnoZa.Common.Audio.NAudio).Assembly.GetType("MelnoZa.Common.Audio.SquareWave");
            // SquareWave is not public: it is found by name in the NAudio class's assembly, built
            // with a float frequency and read as 16-bit samples.
            var wave = (NAudio.Wave.WaveProvider16)Activator.CreateInstance(type, 441f);
            var samples = new short[400];
            wave.Read(samples, 0, samples.Length);

            int edges = 0;
            for (int i = 1; i < samples.Length; i++)
                if (samples[i] != samples[i - 1])
                    edges++;
            // Counting changes between neighbours, edges fall at indices 50, 100, …, 350, which
            // makes 7; the one at 400 lies past the buffer.
            Assert.Equal(7, edges);
        }

        [Fact]
        public void LoadedStereoWavePlaysAsLongAsItsFile()
        {
            string file = Path.GetTempFileName();
            try
            {
                // 2 × 8000 interleaved samples are 8000 stereo frames, one second at 8000 Hz; the
                // using block disposes the writer so the header holds the final length before the
                // file is read.
                using (var writer = new NAudio.Wave.WaveFileWriter(file, new NAudio.Wave.WaveFormat(8000, 16, 2)))
                    writer.WriteSamples(new short[2 * 8000], 0, 2 * 8000);
                using var audio = new MelnoZa.Common.Audio.NAudio();
                var data = audio.CreateSignalFromFile(file);

                var createRawSource = typeof(MelnoZa.Common.Audio.NAudio).GetMethod("CreateRawSource", BindingFlags.NonPublic | BindingFlags.Static);
                using var source = (NAudio.Wave.WaveStream)createRawSource.Invoke(null, new object[] { data });

                Assert.Equal(TimeSpan.FromSeconds(1), data.TotalTime);
                Assert.Equal(data.TotalTime, source.TotalTime);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
