using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AtfxTools;
using AtfxTools.AtfxEnums;
using AtfxTools.WriterInput;
using Xunit;

namespace AtfxTools.Tests
{
    public class AtfxFileWriterTests
    {
        private static readonly XNamespace Ods = "http://www.asam.net/ods";

        private static readonly double[] AccelerometerA = { 0.1, 0.2, -0.3, 0.4 };
        private static readonly double[] Microphone = { 0.01, 0.02, 0.03, 0.04 };
        private static readonly int[] Gears = { 1, 1, 2, 2 };

        // The recorded data sets as the NVH plug-in hands them over: time axis, an accelerometer box, a microphone box,
        // an OBD PID, engine and road speed read as PIDs, and the gear.
        private static NvhData MakeNvhData()
        {
            var vehicle = new Vehicle("Make", "Model", 2020, "V8 4.0", TransmissionType.Manual, DriveTrainType.RearWheelDrive,
                EngineConfiguration.VConfiguration, 8, 3.55, "245/40 R18", "275/35 R18", 1.0, 3.2, 2.9, 1.0, 1.0, 1.2, 1.3, 1.4, 1.5,
                2.5, "Fan", "F", null, null, null, null, null, null, PulleyRatioType.Diameter, new[] { 3.5, 2.1, 1.4 });
            var sets = new List<RecordedDataSet>
            {
                new RecordedDataSet(new List<IComponentData> { ComponentData.Create("time", (IEnumerable<double>)null, true, timeOfFirstSampleInSeconds: 0, timeBetweenSamplesInSeconds: 0.001) },
                    "time", "Time", UnitType.SecondTime, null, null, null, null, null, null, true, AxisType.XAxis),
                new RecordedDataSet(new List<IComponentData> { ComponentData.Create("Accelerometer A", AccelerometerA), ComponentData.Create("Accelerometer B", new[] { 1.5, -2.5, 3.5, 4.5 }) },
                    "accelerometers", "Acceleration", UnitType.acceleration, "TriAxialNvhBox", "NVH interface", "Accelerometer", null, "Auto", Orientation.Vertical),
                new RecordedDataSet(new List<IComponentData> { ComponentData.Create("Microphone", Microphone) },
                    "microphones", "Sound pressure", UnitType.sound_pressure, "BncPlusMicrophone", "NVH interface", "Microphone", "notes", "200mV", Orientation.Unspecified),
                new RecordedDataSet(new List<IComponentData> { ComponentData.Create("Coolant", new[] { 80.0, 81, 82, 83 }, false, 5, "Coolant (OBD PID 5)", "A-40", "°C") },
                    "Coolant", "Coolant", UnitType.Undefined),
                new RecordedDataSet(new List<IComponentData> { ComponentData.Create("rpm", new[] { 800.0, 810, 820, 830 }, false, 159, "Engine speed", "((A*256)+B)/4") },
                    "rpm", "Engine speed", UnitType.Rpm),
                new RecordedDataSet(new List<IComponentData> { ComponentData.Create("speed", new[] { 10.0, 11, 12, 13 }, false, 131, "Road speed", "A") },
                    "speed", "Road speed", UnitType.KilometerPerHour),
                new RecordedDataSet(new List<IComponentData> { ComponentData.Create("gear", Gears) }, "gear", "gear", UnitType.Undefined),
            };
            return new NvhData(new CustomerDetails("Customer", "0123", "Street 1"), "notes", vehicle, "Scope", sets,
                AtfxTachInputType.STRONIC_FMergeOBD, "J2534 scan tool", new UnitInfo("km/h"), new UnitInfo("Pa"), new UnitInfo("m/s²"),
                new UnitInfo("rpm"), new UnitInfo("s"), new UnitInfo("gear"));
        }

        [Fact]
        public void SaveWritesModelInstancesAndComponentFile()
        {
            // A fresh folder under the temp path for each test, so parallel runs never share
            // files; the finally block removes it with everything in it.
            string dir = Path.Combine(Path.GetTempPath(), "atfx-" + Guid.NewGuid());
            var names = new AtfxFilenames(Path.Combine(dir, "test.atfx"), Path.Combine(dir, "test.bin"));
            try
            {
                AtfxFileWriter.Save(names, MakeNvhData(), new AtfxFileMetaData("user", "tool", "1.0", "short", "long"));

                XElement root = XDocument.Load(names.AftxFilename).Root;
                // The ATFX file names the component file only by its file name, without the folder
                // it was saved to.
                Assert.Equal("test.bin", root.Element(Ods + "files").Descendants(Ods + "filename").Single().Value);

                // Application model: one declaration per application element, derived from its ODS base element
                string[] declared = root.Element(Ods + "ExporterVersion").Elements().Select(e => (string)e.Element(Ods + "name") ?? (string)e.Element(Ods + "Element")).ToArray();
                Assert.Contains("Measurement", declared);
                Assert.Contains("MeasurementQuantity", declared);
                Assert.Contains("NvhBox", declared);
                // MeasurementQuantity derives from AoMeasurementQuantity and keeps the base
                // relation measurement, pointing at the Measurement element.
                XElement mqDeclaration = root.Element(Ods + "ExporterVersion").Elements().Single(e => (string)e.Element(Ods + "name") == "MeasurementQuantity");
                Assert.Equal("AoMeasurementQuantity", (string)mqDeclaration.Element(Ods + "basename"));
                Assert.Contains(mqDeclaration.Elements(Ods + "r"), r => (string)r.Element(Ods + "baseName") == "measurement" && (string)r.Element(Ods + "refTo") == "Measurement");

                // Instances: units, measurement quantities pointing at their units, one local column per channel
                XElement instances = root.Element(Ods + "atfxFile");
                var units = instances.Elements(Ods + "Unit").ToDictionary(u => (string)u.Element(Ods + "Id"), u => (string)u.Element(Ods + "Name"));
                // Unit instances in file order. The coolant PID's unit is built from its unit text
                // and PID number 5. The speed and rpm PIDs share the km/h and rpm units.
                Assert.Equal(new[] { "s", "m/s²", "Pa", "°C_obdii_5_unit", "rpm", "km/h", "_obdii_0_unit" }, units.Values);
                var quantities = instances.Elements(Ods + "MeasurementQuantity").ToDictionary(q => (string)q.Element(Ods + "name"));
                // One quantity per component: time, two accelerometers, microphone, coolant, rpm,
                // speed and gear make 8.
                Assert.Equal(8, quantities.Count);
                Assert.Equal("m/s²", units[(string)quantities["Accelerometer B"].Element(Ods + "Unit")]);
                // Gear values are ints, so they are written as DT_LONG, not DT_DOUBLE.
                Assert.Equal("DT_LONG", (string)quantities["gear"].Element(Ods + "datatype"));
                // Only the accelerometer and microphone sets name a box type, so there are two
                // boxes.
                Assert.Equal(2, instances.Elements(Ods + "NvhBox").Count());
                // Coolant, rpm and speed each carry a PID number (5, 159, 131), so there are three
                // PIDs.
                Assert.Equal(3, instances.Elements(Ods + "ObdiiPid").Count());

                // Values: the time column is implicit, each other column points into the component file
                var columns = instances.Elements(Ods + "LocalColumn").ToDictionary(c => (string)c.Element(Ods + "name"));
                // The time set holds no values, only its first sample 0 and interval 0.001. It is
                // written as a generated time string with no values.
                Assert.Equal("0 + N * 0.001", (string)columns["time"].Element(Ods + "time_string"));
                Assert.Null(columns["time"].Element(Ods + "values"));
                byte[] component = File.ReadAllBytes(names.SupplementalDataFilename);
                // Six double columns (A, B, microphone, coolant, rpm, speed) x 4 samples x 8 bytes
                // = 192, plus gear at 4 x 4 = 16, gives 208 bytes. Time adds nothing.
                Assert.Equal(6 * 4 * sizeof(double) + 4 * sizeof(int), component.Length);
                Assert.Equal(AccelerometerA, ReadColumn(columns["Accelerometer A"], component, BitConverter.ToDouble));
                Assert.Equal(Microphone, ReadColumn(columns["Microphone"], component, BitConverter.ToDouble));
                Assert.Equal(Gears, ReadColumn(columns["gear"], component, BitConverter.ToInt32));
                Assert.Equal("dt_long", (string)columns["gear"].Descendants(Ods + "soft_query_uri").Single());
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void SaveWritesTheVehiclesRatiosWithTheirDecimals()
        {
            string dir = Path.Combine(Path.GetTempPath(), "atfx-" + Guid.NewGuid());
            var names = new AtfxFilenames(Path.Combine(dir, "test.atfx"), Path.Combine(dir, "test.bin"));
            try
            {
                AtfxFileWriter.Save(names, MakeNvhData(), new AtfxFileMetaData("user", "tool", "1.0", "short", "long"));

                XElement instances = XDocument.Load(names.AftxFilename).Root.Element(Ods + "atfxFile");
                XElement vehicle = instances.Elements(Ods + "Vehicle").Single();
                // A ratio is written with the decimals it has: 3.55 stays 3.55, and 1.0 comes out
                // as 1.
                Assert.Equal("3.55", (string)vehicle.Element(Ods + "RearDiffRatio"));
                Assert.Equal("1", (string)vehicle.Element(Ods + "TireCorrectionFactor"));
                // One GearRatio instance per ratio, in the order the vehicle lists them.
                Assert.Equal(new[] { "3.5", "2.1", "1.4" }, instances.Elements(Ods + "GearRatio").Select(g => (string)g.Element(Ods + "ratio")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void SaveWritesInstancesUnderTheirElementNamesAndPidsInHex()
        {
            string dir = Path.Combine(Path.GetTempPath(), "atfx-" + Guid.NewGuid());
            var names = new AtfxFilenames(Path.Combine(dir, "test.atfx"), Path.Combine(dir, "test.bin"));
            try
            {
                AtfxFileWriter.Save(names, MakeNvhData(), new AtfxFileMetaData("user", "tool", "1.0", "short", "long"));

                XElement root = XDocument.Load(names.AftxFilename).Root;
                XElement instances = root.Element(Ods + "atfxFile");
                Assert.Single(instances.Elements(Ods + "Environment"));
                Assert.Single(instances.Elements(Ods + "EngineRpm"));
                XElement rpmPid = instances.Elements(Ods + "ObdiiPid").Single(p => (string)p.Element(Ods + "description") == "rpm");
                // PID 159 is written in hexadecimal: 0x9F.
                Assert.Equal("9F", (string)rpmPid.Element(Ods + "hex_pid"));
                // NvhTest is declared through the Element child and must still carry the name
                // attribute.
                XElement nvhTest = root.Element(Ods + "ExporterVersion").Elements().Single(e => (string)e.Element(Ods + "Element") == "NvhTest");
                Assert.Contains(nvhTest.Elements(Ods + "a"), a => (string)a.Element(Ods + "name") == "name");
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Reads item_count values from start_offset, one every bytes_per_value bytes, so a column
        /// must lie in one contiguous block. BitConverter uses the machine's byte order.
        /// </summary>
        private static T[] ReadColumn<T>(XElement column, byte[] component, Func<byte[], int, T> read)
        {
            XElement values = column.Element(Ods + "values").Element(Ods + "component");
            int start = (int)values.Element(Ods + "start_offset");
            int size = (int)values.Element(Ods + "bytes_per_value");
            return Enumerable.Range(0, (int)values.Element(Ods + "item_count")).Select(i => read(component, start + i * size)).ToArray();
        }
    }
}
