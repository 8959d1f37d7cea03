using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using NoiseVibrationHarshness.Gui.NVHDatabase;
using Velbebex.Automotive.OBD.Commands;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    public sealed class PidTests
    {
        // N10: the PID library's export (as its Export button writes the file) imports back into another library.
        [Fact]
        public void N10_ExportedPidsImportBack()
        {
            var exported = new[] { new ObdiiCustom(0x0C, "(A*256+B)/4", "Engine speed", "rpm"), new ObdiiCustom(0x05, "A-40", "Coolant", "°C") };
            using var file = new MemoryStream();
            typeof(ObdiiControllerPopUp).GetMethod("ExportToStream", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { file, exported });
            file.Position = 0;

            var loaded = ObdiiPidDataImporter.LoadExportedPidLibrary(file, out var errors);
            var library = new List<ObdiiBase<double>>();
            new ObdiiPidDataImporter(library, new List<ObdiiBase<double>>()).ImportLoadedPidConfigurationData(loaded.OfType<ObdiiCustom>().ToList());

            Assert.Empty(errors);
            Assert.Equal(new[] { "Engine speed (A*256+B)/4 12", "Coolant A-40 5" }, library.Cast<ObdiiCustom>().Select(p => $"{p.Name} {p.Formula} {p.Pid}"));
        }
    }
}
