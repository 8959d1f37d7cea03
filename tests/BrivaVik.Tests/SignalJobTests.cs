using System;
using System.IO;
using System.Linq;
using System.Text;
using BrivaVik.Filters;
using BrivaVik.Measurements;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;
using TorleLia.BrivaVik.Core.Units;
using Xunit;

namespace BrivaVik.Tests
{
    // Job L5: signals, signal files, filters, spectra, measurements and units, through the library's own classes.
    public class SignalJobTests
    {
        public SignalJobTests() => Ipp.Register();

        /// <summary>
        /// A GUID in the name keeps tests from sharing or overwriting one file in the temp folder.
        /// </summary>
        internal static string TempFile(string ext) => Path.Combine(Path.GetTempPath(), "brivavik-" + Guid.NewGuid().ToString("N") + ext);

        /// <summary>
        /// Sample i lies at i / fs seconds, and ScaleX is 1 / fs. For example, 1000 Hz at fs 8192
        /// gives 8.192 samples per period.
        /// </summary>
        private static SignalF Sine(double frequency, double amplitude, double fs, int n)
        {
            var data = new float[n];
            for (int i = 0; i < n; i++)
                data[i] = (float)(amplitude * Math.Sin(2 * Math.PI * frequency * i / fs));
            return new SignalF(n, 1.0 / fs, data) { UnitX = StaticUnits.Time, UnitY = StaticUnits.Voltage };
        }

        /// <summary>
        /// Starts at from, so the filters' start-up samples do not count. A passed sine of
        /// amplitude A gives about A / √2, so amplitude 1 gives 0.707.
        /// </summary>
        private static double Rms(float[] a, int from)
        {
            double sum = 0;
            for (int i = from; i < a.Length; i++)
                sum += a[i] * a[i];
            return Math.Sqrt(sum / (a.Length - from));
        }

        [Fact]
        public void SignalsOfDifferentTypesAddSubtractAndScale()
        {
            var d = new SignalD(4, 0.1, new[] { 1.0, 2.0, 3.0, 4.0 });
            var f = new SignalF(4, 0.1, new[] { 1f, 1f, 1f, 1f });

            // The cast throws unless adding a float signal to a double one yields a SignalD.
            var sum = (SignalD)((Signal)d + f);
            // Convert makes the double signal float first, so the difference must come back as
            // SignalF.
            var difference = (SignalF)((Signal1)SignalF.Convert(d) - f);
            var scaled = (SignalF)((Signal)f * 3.0);

            Assert.Equal(new[] { 2.0, 3.0, 4.0, 5.0 }, sum.Data);
            Assert.Equal(new[] { 0f, 1f, 2f, 3f }, difference.Data);
            Assert.Equal(new[] { 3f, 3f, 3f, 3f }, scaled.Data);
            // RangeY spans the data, 1 to 4, and the average is (1+2+3+4)/4 = 2.5.
            Assert.Equal(new RangeD(1, 4), d.RangeY);
            Assert.Equal(2.5, Signal.Average(d), 6);
        }

        [Fact]
        public void SignalFileSavedAndLoadedBackIsEqual()
        {
            var s = new SignalS(new short[] { -3, 0, 7, 100 }, 0.001, 0.01) { Text = "volts", UnitX = StaticUnits.Time, UnitY = StaticUnits.Voltage };
            var f = new SignalF(3, 0.5, new[] { 1.5f, -2.25f, 3f }) { UnitX = StaticUnits.Time, UnitY = StaticUnits.Pressure };
            // π and -1e9 need double precision to round-trip. The rpm unit comes from outside
            // StaticUnits.
            var d = new SignalD(2, 2.0, new[] { Math.PI, -1e9 }) { UnitX = FrequencyRpm.Instance, UnitY = StaticUnits.Resistance };
            // int.MaxValue checks that the full int range survives the file.
            var i = new SignalI(new[] { 1, -2, int.MaxValue }) { UnitX = StaticUnits.Time, UnitY = StaticUnits.Current };
            var rs = new SignalRS(new[] { new RangeS(-5, 5), new RangeS(1, 2) }, 0.1, 0.5) { UnitX = StaticUnits.Time, UnitY = StaticUnits.Voltage };
            string file = TempFile(".sig");
            try
            {
                // All five types go into one file, and Load must return them in the order saved.
                Signal.Save(file, new Signal[] { s, f, d, i, rs });
                Signal[] loaded = Signal.Load(file);

                Assert.Equal(5, loaded.Length);
                var s2 = Assert.IsType<SignalS>(loaded[0]);
                Assert.Equal(s.Data, s2.Data);
                Assert.Equal("volts", s2.Text);
                Assert.Equal(0.01, s2.ScaleY);
                // Assert.Same: a loaded unit must be the very same shared instance that was saved.
                Assert.Same(StaticUnits.Voltage, s2.UnitY);
                Assert.Equal(f.Data, Assert.IsType<SignalF>(loaded[1]).Data);
                Assert.Same(StaticUnits.Pressure, loaded[1].UnitY);
                var d2 = Assert.IsType<SignalD>(loaded[2]);
                Assert.Equal(d.Data, d2.Data);
                Assert.Same(FrequencyRpm.Instance, d2.UnitX);
                Assert.Same(StaticUnits.Resistance, d2.UnitY);
                Assert.Equal(i.Data, Assert.IsType<SignalI>(loaded[3]).Data);
                var rs2 = Assert.IsType<SignalRS>(loaded[4]);
                Assert.Equal(rs.Data, rs2.Data);
                Assert.Equal(0.5, rs2.ScaleY);
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>Writes one MAT-4 matrix: type M*1000+P*10 (T = 0, full numeric), rows, 1 column, real, name.</summary>
        private static void WriteMat4(BinaryWriter w, int machine, int precision, string name, int rows, Action<BinaryWriter> data)
        {
            // The type word is machine × 1000 + precision × 10. Precision 0 gives doubles and 3
            // gives 16-bit signed integers, which load as SignalD and SignalS.
            w.Write(machine * 1000 + precision * 10);
            w.Write(rows);
            w.Write(1);
            w.Write(0);
            // The length counts the trailing NUL written next.
            w.Write(name.Length + 1);
            w.Write(Encoding.ASCII.GetBytes(name + "\0"));
            data(w);
        }

        [Fact]
        public void Mat4FileImportsItsSignalsWithOffsetAndInterval()
        {
            string file = TempFile(".mat");
            try
            {
                using (var w = new BinaryWriter(File.Create(file)))
                {
                    WriteMat4(w, 0, 0, "ay", 3, b => { b.Write(1.5); b.Write(2.5); b.Write(-1.0); });
                    WriteMat4(w, 0, 3, "by", 2, b => { b.Write((short)7); b.Write((short)-8); });
                    // aStart and aInterval make no signals of their own. The import applies them
                    // to "ay" as OffsetX and ScaleX, so only two signals come back.
                    WriteMat4(w, 0, 0, "aStart", 1, b => b.Write(0.25));
                    WriteMat4(w, 0, 0, "aInterval", 1, b => b.Write(0.001));
                }

                Signal[] signals = SignalImport.FromMatlab4(file);

                Assert.Equal(2, signals.Length);
                var a = Assert.IsType<SignalD>(signals[0]);
                Assert.Equal(new[] { 1.5, 2.5, -1.0 }, a.Data);
                Assert.Equal(0.25, a.OffsetX);
                Assert.Equal(0.001, a.ScaleX);
                Assert.Equal(new short[] { 7, -8 }, Assert.IsType<SignalS>(signals[1]).Data);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void CsvAndTsvExportWriteTheSamples()
        {
            // ScaleX 0.5 and ScaleY 2: raw 1, 2, 3 export as 2, 4, 6 at x = 0, 0.5, 1.
            var s = new SignalS(new short[] { 1, 2, 3 }, 0.5, 2.0) { Text = "U" };
            var f = new SignalF(3, 0.5, new[] { 0.25f, 0.5f, 0.75f }) { Text = "I", UnitX = StaticUnits.Time, UnitY = StaticUnits.Current };
            string csv = TempFile(".csv"), tsv = TempFile(".tsv");
            try
            {
                SignalExport.ToCSV(csv, "t", "U", s);
                // Both signals share one time column. The second TSV line holds the units, an
                // empty cell for the signal without one.
                SignalExport.ToTSV(tsv, "t", s, f);

                Assert.Equal(new[] { "\"t\",\"U\"", "0,2", "0.5,4", "1,6" }, File.ReadAllLines(csv));
                string[] lines = File.ReadAllLines(tsv);
                Assert.Equal("\"t\"\t\"U\"\t\"I\"", lines[0]);
                Assert.Equal("\"Time\"\t\"\"\t\"Ampere\"", lines[1]);
                Assert.Equal(new[] { "0\t2\t0.25", "0.5\t4\t0.5", "1\t6\t0.75" }, lines.Skip(2).ToArray());
            }
            finally
            {
                File.Delete(csv);
                File.Delete(tsv);
            }
        }

        [Fact]
        public void LowPassPassesLowToneAndStopsHighTone()
        {
            const double fs = 10000;
            FilterF lowPass = FilterF.LowPass(200, fs);

            SignalF low = lowPass.Run(Sine(20, 1, fs, 4000));
            // A fresh filter runs the second tone, so nothing left from the first run can reach
            // it.
            SignalF high = FilterF.LowPass(200, fs).Run(Sine(2000, 1, fs, 4000));

            // From sample 1000 (0.1 s) on, the 20 Hz tone must keep about its full RMS of 0.707.
            Assert.InRange(Rms(low.Data, 1000), 0.65, 0.75);
            Assert.True(Rms(high.Data, 1000) < 0.01, "2 kHz passed a 200 Hz low-pass");
        }

        [Fact]
        public void HighPassPassesHighToneAndStopsLowTone()
        {
            const double fs = 10000;

            // This HighPass takes the corner as a fraction of fs: 1000 / 10000 = 0.1.
            SignalF high = FilterF.HighPass(1000 / fs, 63).Run(Sine(3000, 1, fs, 2000));
            SignalF low = FilterF.HighPass(1000 / fs, 63).Run(Sine(20, 1, fs, 2000));

            Assert.InRange(Rms(high.Data, 100), 0.6, 0.8);
            Assert.True(Rms(low.Data, 100) < 0.05, "20 Hz passed a 1 kHz high-pass");
        }

        [Fact]
        public void NormalisedHighPassKeepsToneAboveCornerAndStopsToneBelow()
        {
            const double fs = 10000;
            SignalF above = Sine(3000, 0.7, fs, 2000), below = Sine(50, 0.7, fs, 2000);

            // The double filter runs on a SignalD copy, and its output is made float again so Rms
            // can read it.
            var d = new SignalF(FilterD.HighPass(500, fs).Run(new SignalD(above)));
            var dLow = new SignalF(FilterD.HighPass(500, fs).Run(new SignalD(below)));

            // Amplitude 0.7 passed whole gives RMS about 0.495.
            Assert.InRange(Rms(FilterF.HighPass(500, fs).Run(above).Data, 100), 0.45, 0.55);
            Assert.InRange(Rms(d.Data, 100), 0.45, 0.55);
            Assert.True(Rms(FilterF.HighPass(500, fs).Run(below).Data, 100) < 0.05, "50 Hz passed a 500 Hz high-pass (float)");
            Assert.True(Rms(dLow.Data, 100) < 0.05, "50 Hz passed a 500 Hz high-pass (double)");
        }

        [Fact]
        public void SpectrumOfSinePeaksAtItsFrequency()
        {
            // fs 8192 over 1024 points gives 8 Hz bins, so 1000 Hz falls exactly on bin 125.
            const double fs = 8192;
            SignalF spectrum = new RealDft(1024).Run(Sine(1000, 2, fs, 1024));

            int peak = Array.IndexOf(spectrum.Data, spectrum.Data.Max());

            Assert.Equal(1000, peak * spectrum.ScaleX, 0);
            Assert.Same(StaticUnits.Frequency, spectrum.UnitX);
            // A sine of amplitude 2 must peak at 1.0 in this spectrum.
            Assert.Equal(1.0, spectrum.Data[peak], 2);
        }

        [Fact]
        public void CrossingsTurningPointsAndPulseWidthOfMadeSignal()
        {
            // 10 ms period square wave, high for 3 ms, sampled at 1 kHz
            var square = new short[50];
            for (int i = 0; i < square.Length; i++)
                square[i] = (short)(i % 10 < 3 ? 100 : 0);
            // ScaleY 0.05 turns 100 into 5, which puts the 2.5 threshold halfway up each edge.
            var s = new SignalS(square, 0.001, 0.05);

            double[] rising = Crossings.Find(SignalF.Convert(s), 2.5, CrossingTypes.Positive);
            XYSignalD widths = new PulseWidth(PulseWidth.PulseWidthMode.HighPulse).Run(s);
            // 50 Hz at 1 kHz is 20 samples per period. The peak of 3 falls on sample 5, at 0.005
            // s.
            PointD max = TurningPoints.FindMaximum(Sine(50, 3, 1000, 20));

            // The signal starts high, so there is no rising edge at 0, only the ones at 10, 20, 30
            // and 40 ms. Rounding to 6 places removes float noise.
            Assert.Equal(new[] { 0.010, 0.020, 0.030, 0.040 }, rising.Select(x => Math.Round(x, 6)));
            // The pulse at sample 0 has no rising edge before it, which leaves four widths of 3
            // samples, 0.003 s.
            Assert.Equal(4, widths.DataLength);
            Assert.All(widths.Data.Take(4), p => Assert.Equal(0.003, p.Y, 9));
            Assert.Equal(0.005, max.X, 9);
            Assert.Equal(3, max.Y, 4);
        }

        [Fact]
        public void UnitsParseFormatAndConvert()
        {
            // The prefix scales the value: 5 mV parses to 0.005 V.
            Unit volts = StaticUnits.Voltage.Parse("5mV");
            Assert.IsType<Voltage>(volts);
            Assert.Equal(0.005, volts.Value, 12);
            Assert.Same(SIPrefix.Milli, new SIUnit(0.005).Prefix);
            Assert.Equal("5mV", StaticUnits.Voltage.ToString(0.005, SIPrefix.Milli));

            // FastParse picks the unit from the suffix alone, here miles per hour.
            Assert.True(UnitTools.FastParse("60mph", out Unit speed));
            Assert.IsType<RoadSpeedMph>(speed);
            Assert.Equal(60, speed.Value);

            // 10 Hz × 60 = 600 rpm, and 150 rpm / 60 = 2.5 Hz.
            Assert.Equal(600, FrequencyUnitConverter.HzToRpm(10, FrequencyRpm.Instance));
            Assert.Equal(2.5, FrequencyRpm.Instance.ConvertToHz(150));
        }
    }
}
