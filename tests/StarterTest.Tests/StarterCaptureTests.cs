using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BrivaVik.Controls;
using QuavoRix;
using Velbebex.Devices;
using Xunit;

namespace StarterTest.Tests
{
    // Job ST1: the Dump button captures the battery voltage and current through a start from the scope
    // (the stand-in's simulated unit), the analyser judges it and the form shows the result.
    public class StarterCaptureTests
    {
        // The signal classes' level search, registered as the host's Bootstrap does
        static StarterCaptureTests() => Velbebex.SimpleIoC.RegisterSingleton<Velbebex.Interfaces.Performance.ILevels, Velbebex.Performance.IPP.Levels.LevelsIPP>();

        [Fact]
        public void DumpCapturesAStartAndShowsItsResult()
        {
            // 3 V and 1 A (0.1 V on the 10 A/V clamp) at rest; from 6 s a 0.3 s starting pulse: 0.5 V, 30 A
            string csv = Path.GetTempFileName();
            // The first row is the 1 ms sample interval, so 14000 rows make 14 s. Rows 6000 to
            // 6299 are the 0.3 s pulse from 6.0 s, and 3.0 V on the clamp is 30 A.
            var rows = new StringBuilder("0.001\n");
            for (int i = 0; i < 14000; i++)
            {
                bool pulse = i >= 6000 && i < 6300;
                rows.AppendLine(pulse ? "0.5,3.0" : "3.0,0.1");
            }
            File.WriteAllText(csv, rows.ToString());
            Environment.SetEnvironmentVariable("SCOPE_STUB_WAVEFORM", csv);
            try
            {
                using var scope = new PS4000();
                var opening = scope.BeginOpen();
                Assert.True(SpinWait.SpinUntil(() => opening.IsCompleted, 10000), "the scope did not open");
                scope.EndOpen(opening);

                // Kept in a local so the property's setter can swap the active scope.
                IConverter active = scope;
                using var host = new Form { Size = new Size(420, 400) };
                var plugIn = new StarterTestForm(new StarterTestPlugInDescriptor(), new Property<IConverter>(() => active, c => active = c)) { Dock = DockStyle.Fill };
                host.Controls.Add(plugIn);
                plugIn.ActiveScope = scope;
                host.Show();
                var dump = (Button)plugIn.Controls.Find("buttonDump", true).Single();
                var result = (Label)plugIn.Controls.Find("labelResult", true).Single();
                var view = (SignalView)plugIn.Controls.Find("channelControl", true).Single();

                dump.PerformClick();
                var watch = Stopwatch.StartNew();
                // Pumps messages while waiting up to 40 s, since the capture re-enables Dump when
                // it finishes.
                while (!dump.Enabled && watch.Elapsed.TotalSeconds < 40)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }

                Assert.True(dump.Enabled, "the capture did not finish");
                Assert.True(plugIn.HasCapturedData);
                Assert.Equal(Color.Green, result.ForeColor);
                Assert.StartsWith("Passed: pulse 0.300 s", result.Text);
                Assert.Contains("peak 30.0 A", result.Text);
                // The pulse runs from 6.0 s to 6.3 s, and the view spans 5.8 s to 6.8 s.
                Assert.Equal(5.8, view.Channel[0].Signal.RangeX.Low, 2);
                Assert.Equal(6.8, view.Channel[1].Signal.RangeX.High, 2);
            }
            finally
            {
                // Cleared even on failure, so later scope opens do not read this waveform.
                Environment.SetEnvironmentVariable("SCOPE_STUB_WAVEFORM", null);
                File.Delete(csv);
            }
        }
    }
}
