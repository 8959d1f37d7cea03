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
        private static Vehicle MakeVehicle() => new Vehicle("Make", "Model", 2020, "V8 4.0", TransmissionType.Manual, DriveTrainType.RearWheelDrive,
            EngineConfiguration.VConfiguration, 8, 3.55, "245/40 R18", "275/35 R18", 1.0, 3.2, 2.9, 1.0, 1.0, 1.2, 1.3, 1.4, 1.5,
            null, null, null, null, null, null, null, null, null, PulleyRatioType.Diameter, new[] { 3.5, 2.1, 1.4 });

        private static NvhData MakeNvhData()
        {
            var time = ComponentData.Create("time", (IEnumerable<double>)null, true, timeOfFirstSampleInSeconds: 0, timeBetweenSamplesInSeconds: 0.001);
            var accA = ComponentData.Create("Accelerometer A", new[] { 0.1, 0.2, -0.3, 0.4 }, unitsSymbol: "m/s²");
            var accB = ComponentData.Create("Accelerometer B", new[] { 1.5, -2.5, 3.5, 4.5 }, unitsSymbol: "m/s²");
            var rpm = ComponentData.Create("rpm", new[] { 800.0, 810, 820, 830 }, false, 12, "Engine speed", "((A*256)+B)/4");
            var sets = new List<RecordedDataSet>
            {
                new RecordedDataSet(new List<IComponentData> { time }, "time", "Time", UnitType.SecondTime, independentFlag: true, axisType: AxisType.XAxis),
                new RecordedDataSet(new List<IComponentData> { accA, accB }, "accelerometers", "Acceleration", UnitType.acceleration,
                    "TriAxialNvhBox", "NVH interface", "Accelerometer", null, "Auto", Orientation.Vertical),
                new RecordedDataSet(new List<IComponentData> { rpm }, "rpm", "Engine speed", UnitType.Undefined),
            };
            return new NvhData(new CustomerDetails("Customer", "0123", "Street 1"), "notes", MakeVehicle(), "Scope", sets,
                AtfxTachInputType.STRONIC_FMergeOBD, "J2534 scan tool", new UnitInfo("km/h"), new UnitInfo("Pa"), new UnitInfo("m/s²"),
                new UnitInfo("rpm"), new UnitInfo("s"), new UnitInfo("gear"));
        }

        [Fact]
        public void SaveWritesModelInstancesAndComponentFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), "atfx-" + Guid.NewGuid());
            var names = new AtfxFilenames(Path.Combine(dir, "test.atfx"), Path.Combine(dir, "test.bin"));
            AtfxFileWriter.Save(names, MakeNvhData(), new AtfxFileMetaData("user", "tool", "1.0", "short", "long"));
        }
    }
}
