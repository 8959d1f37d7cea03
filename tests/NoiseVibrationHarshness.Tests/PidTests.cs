using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NoiseVibrationHarshness.Gui.NVHDatabase;
using Velbebex.Automotive.Configuration;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.OBD.Commands;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    [Collection("host")]
    public sealed class PidTests
    {
        private readonly Host host;

        public PidTests(Host host) => this.host = host;

        // N10: the PID library's export (as its Export button writes the file) imports back into another library.
        [Fact]
        public void N10_ExportedPidsImportBack()
        {
            // PIDs 0x0C and 0x05, which the assertion below prints in decimal as 12 and 5.
            var exported = new[] { new ObdiiCustom(0x0C, "(A*256+B)/4", "Engine speed", "rpm"), new ObdiiCustom(0x05, "A-40", "Coolant", "°C") };
            using var file = new MemoryStream();
            // This is the private static writer the Export button uses, reached by reflection.
            typeof(ObdiiControllerPopUp).GetMethod("ExportToStream", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { file, exported });
            // The stream is rewound so the loader reads from its start.
            file.Position = 0;

            var loaded = ObdiiPidDataImporter.LoadExportedPidLibrary(file, out var errors);
            var library = new List<ObdiiBase<double>>();
            // Only the custom PIDs from the loaded set are imported into the library list.
            new ObdiiPidDataImporter(library, new List<ObdiiBase<double>>()).ImportLoadedPidConfigurationData(loaded.OfType<ObdiiCustom>().ToList());

            Assert.Empty(errors);
            // The order of the export is kept, and the Pid is shown in decimal.
            Assert.Equal(new[] { "Engine speed (A*256+B)/4 12", "Coolant A-40 5" }, library.Cast<ObdiiCustom>().Select(p => $"{p.Name} {p.Formula} {p.Pid}"));
        }

        // N10: the PID library window's Import button, through its file dialog, with a file of three PIDs as the Export
        // button writes them: the library lists the imported PIDs (road speed, 0x0D, stays the protected one) and both
        // lists paint (the grids took their columns from the first PID's class, which the others do not share)
        [Fact]
        public void N10_ThePidLibraryWindowImportsAFile()
        {
            var file = Path.Combine(Host.DataHome, "pids.xml");
            using (var stream = File.Create(file))
            {
                // 0x0D, road speed, is included so the test can check that the protected entry is
                // not replaced by the imported one.
                typeof(ObdiiControllerPopUp).GetMethod("ExportToStream", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { stream, new[] { new ObdiiCustom(0x0C, "(A*256+B)/4", "Engine speed", "rpm"), new ObdiiCustom(0x05, "A-40", "Coolant", "°C"), new ObdiiCustom(0x0D, "A", "Road speed", "km/h") } });
            }

            // No VCI or protocol is selected; the window is shown without a connected interface.
            var handler = new VciCommunicationHandler(new VciCommunicationHandlerConstructorArguments { CustomObdiiStoringClass = new CustomObdiiStoringClass(), AdvancedConfiguration = AdvancedConfiguration.GetDefaultNvhPlugInConfiguration(), UserSelectedVciAndProtocol = null });
            var form = host.Ui(() => { var f = new ObdiiControllerPopUp(handler); f.Show(); return f; });
            T Field<T>(string name) => (T)typeof(ObdiiControllerPopUp).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            // The Import click waits on a modal file dialog, so it is posted and the dialog is
            // answered from another UI call.
            var clicked = host.Form.BeginInvoke(new System.Action(Field<Button>("importPidButton").PerformClick));
            var dialog = Host.WaitFor(() => host.Ui(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "DialogForm" && f.Visible)));
            host.Ui(() =>
            {
                dialog.Controls.OfType<ComboBox>().Single(c => c.GetType() == typeof(ComboBox) && !c.Items.Cast<object>().Any(i => i.ToString().Contains("*."))).Text = file;
                dialog.Controls.OfType<Button>().Single(b => b.Text == "Open").PerformClick();
            });
            Assert.True(clicked.AsyncWaitHandle.WaitOne(System.TimeSpan.FromSeconds(20)), "the import did not end");
            host.Form.EndInvoke(clicked);

            var grid = Field<DataGridView>("AvailablePidDataGrid");
            // Only visible rows count, each printed as a two-digit hex PID.
            var listed = host.Ui(() => grid.Rows.Cast<DataGridViewRow>().Where(r => r.Visible).Select(r => r.DataBoundItem).OfType<ObdiiCustom>().Select(p => $"{p.Pid:X2} {p.Name}").ToArray());
            using var painted = new System.Drawing.Bitmap(grid.Width, grid.Height);
            // Drawing both grids must not throw; one bitmap is reused because only the painting
            // matters.
            host.Ui(() => { grid.DrawToBitmap(painted, grid.ClientRectangle); Field<DataGridView>("CurrentlyCapturedPidsGrid").DrawToBitmap(painted, grid.ClientRectangle); }); // the capturing list: engine and road speed
            // The window is closed before the assertions so a failure does not leave it open in
            // the shared host.
            host.Ui(form.Close);

            Assert.Contains("05 Coolant", listed);
            Assert.Contains("0C Engine speed", listed);
            // Road speed stays the protected entry, so it is not listed among the available PIDs.
            Assert.DoesNotContain("0D Road speed", listed);
        }
    }
}
