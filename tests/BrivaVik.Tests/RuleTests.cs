/*
 * Checks the rules behind signal and unit persistence, MAT-4 import, filter and DFT design,
 * crossing detection, range-sample extremes, SI prefixes and frequency units, mostly through their
 * error paths. Round trips write with BinaryWriter into a MemoryStream, rewind it and read it back
 * with BinaryReader. The MAT-4 tests write a real temporary file with Mat4 and delete it
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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
    // The rules and error paths the signal, file, filter and unit jobs rest on.
    public class RuleTests
    {
        public RuleTests() => Ipp.Register();

        /// <summary>
        /// Collects every public static field of StaticUnits whose type is a UnitBase, plus four
        /// units that are not among those fields.
        /// </summary>
        private static IEnumerable<UnitBase> KnownUnits() =>
            typeof(StaticUnits).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => typeof(UnitBase).IsAssignableFrom(f.FieldType))
                .Select(f => (UnitBase)f.GetValue(null))
                .Concat(new UnitBase[] { FrequencyRpm.Instance, FrequencyCpm.Instance, RoadSpeedUnits.Mph, RoadSpeedUnits.Kph });

        [Fact]
        public void EveryUnitLoadsBackAsItselfFromItsSaveId()
        {
            foreach (UnitBase unit in KnownUnits())
            {
                var stream = new MemoryStream();
                unit.Save(new BinaryWriter(stream));
                stream.Position = 0;

                // Same, not Equal: Load must hand back the registered instance itself.
                Assert.Same(unit, UnitBase.Load(new BinaryReader(stream)));
            }
        }

        [Theory]
        [InlineData(typeof(SignalF))]
        [InlineData(typeof(SignalS))]                                          // a compression test saved without a capture
        [InlineData(typeof(SignalD))]
        public void EmptySignalWrittenBetweenOthersKeepsTheFileReadable(Type type)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            // An empty signal of the type under test.
            Signal empty = type == typeof(SignalF) ? new SignalF(0) : type == typeof(SignalS) ? new SignalS(new short[0]) : new SignalD(new double[0]);
            empty.Save(writer);
            new SignalS(new short[] { 4, 5 }, 1, 1).Save(writer);
            // A null signal is written too, and LoadOne must read it back as null.
            Signal.Save(writer, (Signal)null);
            stream.Position = 0;
            var reader = new BinaryReader(stream);

            // The reads follow the write order. The empty signal must use exactly its own bytes,
            // or the short signal after it would be read from the wrong place.
            var loaded = Signal.LoadOne(reader);
            Assert.IsType(type, loaded);
            Assert.Equal(0, ((Signal1)loaded).Length);
            Assert.Equal(new short[] { 4, 5 }, Assert.IsType<SignalS>(Signal.LoadOne(reader)).Data);
            Assert.Null(Signal.LoadOne(reader));
        }

        [Fact]
        public void SignalFileOfUnknownTypeIsRefused()
        {
            var stream = new MemoryStream();
            // BinaryWriter writes the string with a length prefix, in the place a signal's type
            // name goes.
            new BinaryWriter(stream).Write("SignalX");
            stream.Position = 0;

            var e = Assert.Throws<Exception>(() => Signal.Load(new BinaryReader(stream)));
            // The thrown Exception wraps an inner one whose message names the type it could not
            // read.
            Assert.Contains("SignalX", e.InnerException.Message);
        }

        /// <summary>
        /// Writes each matrix as a MAT-4 header of five int32 values (type, 1 row, 1 column, no
        /// imaginary part, name length with terminator), then the null-terminated ASCII name and
        /// one double.
        /// </summary>
        private static string Mat4(params (int type, string name, double value)[] matrices)
        {
            string file = Path.Combine(Path.GetTempPath(), "brivavik-" + Guid.NewGuid().ToString("N") + ".mat");
            using var w = new BinaryWriter(File.Create(file));
            foreach (var m in matrices)
            {
                w.Write(m.type);
                w.Write(1);
                w.Write(1);
                w.Write(0);
                w.Write(m.name.Length + 1);
                w.Write(Encoding.ASCII.GetBytes(m.name + "\0"));
                w.Write(m.value);
            }
            return file;
        }

        [Theory]
        [InlineData(1000, "ay", "machine format")]     // big-endian data
        [InlineData(0, "ax", "x vectors")]
        [InlineData(0, "bStart", "Offset variable of signal b")]
        [InlineData(0, "q", "Unknown MAT-4 variable q")]
        public void Mat4ImportRefusesWhatItCannotRead(int type, string name, string message)
        {
            // A valid matrix comes first, so the refusal is caused by the second.
            string file = Mat4((0, "ay", 1.0), (type, name, 2.0));
            try
            {
                var e = Assert.Throws<BrivaVikFileErrorException>(() => SignalImport.FromMatlab4(file));
                Assert.Contains(message, e.Message);
            }
            finally
            {
                // Runs even when an assertion fails, so no temporary file is left behind.
                File.Delete(file);
            }
        }

        [Fact]
        public void FiltersAndDftRefuseImpossibleDesigns()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => new FilterF(FilterKind.Lowpass, 0.5, 32, WindowTypes.Hamming, false));
            Assert.Throws<ArgumentOutOfRangeException>(() => new FilterF(FilterKind.Highpass, 0.1, 7, WindowTypes.Hamming, false));
            Assert.Throws<NotSupportedException>(() => new FilterF(FilterKind.BandPass, 0.1, 32, WindowTypes.Hamming, false));
            Assert.Throws<ArgumentException>(() => new RealDft(1000));
            // The transform is built for 8 points but given 16 samples.
            Assert.Throws<ArgumentException>(() => new RealDft(8).Run(new SignalF(16, 1.0)));
        }

        [Fact]
        public void BandPassKeepsTheBandOnly()
        {
            FilterF band = FilterF.BandPass(new RangeD(0.1, 0.2), 101);
            // A unit sine of f cycles per sample, 2000 samples long, passed through the 101-tap
            // band filter.
            float[] Run(double f) => band.Run(new SignalF(2000, 1.0, Enumerable.Range(0, 2000).Select(i => (float)Math.Sin(2 * Math.PI * f * i)).ToArray())).Data;

            // The first 200 samples are skipped to leave out the filter's start-up. 0.15 lies
            // inside the 0.1 to 0.2 band; 0.02 and 0.35 lie outside it.
            Assert.True(Run(0.15).Skip(200).Max() > 0.9);
            Assert.True(Run(0.02).Skip(200).Max() < 0.05);
            Assert.True(Run(0.35).Skip(200).Max() < 0.05);
        }

        [Fact]
        public void CrossingDirectionsAreTheOnesAskedFor()
        {
            var a = new float[] { -1, 1, 1, -1, -1, 1 };

            // ArrayTools gives the index before the crossing: the rise between samples 0 and 1 is
            // reported as 0.
            Assert.Equal(new[] { 0, 4 }, ArrayTools.Crossings(a, 0, ArrayTools.CrossingTypes.Positive));
            Assert.Equal(new[] { 2 }, ArrayTools.Crossings(a, 0, ArrayTools.CrossingTypes.Negative));
            // Crossings.Find gives the time of the sample after it. At 1 s per sample, the same
            // rises come out as 1.0 and 5.0, and the fall as 3.0.
            Assert.Equal(new[] { 1.0, 5.0 }, Crossings.Find(new SignalF(6, 1.0, a), 0, CrossingTypes.Positive));
            Assert.Equal(new[] { 3.0 }, Crossings.Find(new SignalF(6, 1.0, a), 0, CrossingTypes.Falling));
        }

        [Fact]
        public void CrossingsAskedUpAreTheRisingOnes()
        {
            var a = new float[] { -1, 1, 1, -1, -1, 1 };

            // Up and Down give the same indices as Positive and Negative.
            Assert.Equal(new[] { 0, 4 }, ArrayTools.Crossings(a, 0, ArrayTools.CrossingTypes.Up));
            Assert.Equal(new[] { 2 }, ArrayTools.Crossings(a, 0, ArrayTools.CrossingTypes.Down));
        }

        [Fact]
        public void RangeSamplesGiveTheirExtremesAndRuns()
        {
            var ranges = new[] { new RangeS(-2, 3), new RangeS(-9, 1), new RangeS(0, 8), new RangeS(4, 6) };
            var s = new SignalRS(ranges, 1.0, 0.5);

            TurningPoints.FindMaximum((IList<IRange<short>>)ranges.Cast<IRange<short>>().ToList(), out short max, out int maxAt);
            TurningPoints.FindMinimum((IList<IRange<short>>)ranges.Cast<IRange<short>>().ToList(), out short min, out int minAt);

            // The maximum is the high end of RangeS(0, 8) at index 2; the minimum is the low end
            // of RangeS(-9, 1) at index 1.
            Assert.Equal((8, 2), (max, maxAt));
            Assert.Equal((-9, 1), (min, minAt));
            // The raw extremes are scaled by 0.5: −9 × 0.5 = −4.5 and 8 × 0.5 = 4.
            Assert.Equal(new RangeD(-4.5, 4), s.RangeY);
            Assert.Equal(4.0, TurningPoints.FindMaximum(s, 0, 3).Y);
        }

        [Theory]
        [InlineData(1e-25, "y")]
        [InlineData(2e-21, "z")]
        [InlineData(0.999, "m")]
        [InlineData(1.0, "")]
        [InlineData(999.0, "")]
        [InlineData(1000.0, "k")]
        [InlineData(5e24, "Y")]
        public void PrefixIsChosenByTheDecadeOfTheValue(double value, string prefix)
        {
            // 0.999 falls in the milli decade, 999 and 1 take no prefix, and 1000 takes kilo.
            // Values beyond the ends of the table keep its first or last prefix.
            Assert.Equal(prefix, new SIUnit(value).Prefix.ShortPrefix);
        }

        [Fact]
        public void FrequencyUnitsConvertBothWaysAndRefuseOthers()
        {
            // 150 cycles a minute over 60 is 2.5 Hz, and 2.5 Hz times 60 is 150 rpm.
            Assert.Equal(2.5, FrequencyCpm.Instance.ConvertToHz(150));
            Assert.Equal(150, FrequencyRpm.Instance.ConvertFromHz(2.5));
            Assert.Equal(2.5, FrequencyBase.Instance.ConvertToHz(2.5));
            // A unit that is not a frequency throws a plain Exception.
            Assert.Throws<Exception>(() => StaticUnits.Voltage.ConvertToHz(1));
            Assert.Same(FrequencyRpm.Instance, FrequencyUnitFactory.Create("rpm"));
        }
    }
}
