using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BrivaVik.Signals;
using MelnoZa;
using MelnoZa.Common;
using MelnoZa.Common.Capture;
using QuavoRix;
using TSWizards;
using Velbebex.Automotive;
using Velbebex.Devices;
using Xunit;

// The plug-in keeps its cylinder count in a shared static: the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CylinderBalance.Tests
{
    /// <summary>The plug-in as the host shows it (run under Xvfb).</summary>
    public class PlugInTests
    {
        public PlugInTests()
        {
            Host.Ensure();
        }

        /// <summary>
        /// Depth-first, each control before its children, so nested buttons and steps are found
        /// too.
        /// </summary>
        private static IEnumerable<Control> All(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        /// <summary>
        /// GetField returns null for a misspelt name, and the call then throws
        /// NullReferenceException rather than failing an assertion.
        /// </summary>
        private static T Field<T>(CylinderBalance plugIn, string name) =>
            (T)typeof(CylinderBalance).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plugIn);

        private static CylinderBalance Open(Form form)
        {
            // Starts with no converter; the property lets the plug-in set and read its active one
            // through this local.
            IConverter active = null;
            var plugIn = (CylinderBalance)new CylinderBalancePlugInDescriptor().CreatePlugIn(new Property<IConverter>(() => active, v => active = v));
            form.Controls.Add(plugIn);
            form.Show();
            // Lets the handle and layout messages through before a test clicks anything.
            Application.DoEvents();
            return plugIn;
        }

        [Fact]
        public void SetupWizardOpensOnItsWarningAndGoesNoFurtherWithoutAScope()
        {
            using var form = new Form();
            CylinderBalance plugIn = Open(form);
            var shown = new List<string>();
            bool nextEnabled = true;
            int ticks = 0;
            // The click below opens the wizard modally and returns only when it closes, so this
            // timer drives it from inside its message loop.
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                var wizard = Application.OpenForms.OfType<CylinderBalanceWizard>().FirstOrDefault(w => w.Visible);
                if (wizard == null)
                {
                    return;
                }
                // The step whose Wizard is set is the one on screen.
                shown.Add(All(wizard).OfType<BaseStep>().First(s => s.Wizard != null).Name);
                Button next = All(wizard).OfType<Button>().Single(b => b.Name == "Next");
                // Only the last value seen is asserted, after five clicks.
                nextEnabled = next.Enabled;
                next.PerformClick();
                // After five Next clicks, Cancel closes the wizard so the button click below can
                // return.
                if (++ticks == 5)
                {
                    All(wizard).OfType<Button>().Single(b => b.Name == "Cancel").PerformClick();
                }
            };
            timer.Start();
            All(plugIn).OfType<Button>().Single(b => b.Name == "btnConnection").PerformClick();
            timer.Stop();

            // All five ticks saw the warning, so Next never moved on without a scope.
            Assert.Equal(Enumerable.Repeat("WarningStage", 5), shown);
            Assert.False(nextEnabled);
        }

        private static PS4000 OpenScope()
        {
            var scope = new PS4000();
            AsyncOpenResult<PS4000> open = scope.BeginOpen();
            // No timeout: a scope that never finishes opening hangs the test.
            while (!open.IsCompleted)
            {
                Application.DoEvents();
            }
            scope.EndOpen(open);
            return scope;
        }

        /// <summary>Ends the plug-in's capture thread before its scope closes.</summary>
        private static void Close(CylinderBalance plugIn, PS4000 scope)
        {
            Field<CaptureController>(plugIn, "captureController").EndThread();
            // EndThread only asks the thread to stop, so this waits until it has before the scope
            // is closed under it.
            while (Field<CaptureControllerStart>(plugIn, "captureControllerStart").Running)
            {
                Application.DoEvents();                                          // what it may still hand this thread
            }
            scope.Close();
        }

        [Fact]
        public void WithAScopeTheSetupWizardMovesOnToTheCaptureWhoseSignalCheckJudgesTheInput()
        {
            // the scope first reads an all-zero input, then the battery ripple of a 250 rpm crank with a weak cylinder
            string zero = Path.Combine(Path.GetTempPath(), $"cylinder-zero-{Guid.NewGuid():N}.csv");
            string ripple = Path.Combine(Path.GetTempPath(), $"cylinder-ripple-{Guid.NewGuid():N}.csv");
            // A first row, then 40000 rows of 0.
            File.WriteAllLines(zero, new[] { "5E-05" }.Concat(Enumerable.Repeat("0", 40000)));
            // Four cylinder weights, the third at 0.2 against 0.5 for the others.
            File.WriteAllLines(ripple, CrankSignals.BatteryRipple(250, new[] { 0.5, 0.5, 0.2, 0.5 }, 6));
            Environment.SetEnvironmentVariable("SCOPE_STUB_WAVEFORM", zero);
            var verdicts = new List<string>();
            DateTime? tryAgainAt = null;
            using var host = new MainForm(new CommandLineParser(new string[0]));  // the host as it starts: it opens the scope stand-in
            host.Show();
            // The wizard needs the host's scope, so the host must have found its device before the
            // plug-in is opened.
            while (ScopeDeviceManager.Device == null)
            {
                Application.DoEvents();
            }
            CylinderBalance plugIn = null;
            CaptureController capture = null;
            bool stuck = false;                                                  // a Next stuck waiting for the capture to stop is let go
            // Fires once, 60 s in; a set stuck fails the test at the end.
            using var watchdog = new System.Threading.Timer(_ => { stuck = true; capture?.SetWaitHandle(); }, null, 60000, Timeout.Infinite);
            var shown = new List<string>();
            bool? connectedAtStart = null;
            var timer = new System.Windows.Forms.Timer { Interval = 300 };
            timer.Tick += (sender, e) =>
            {
                var wizard = Application.OpenForms.OfType<CylinderBalanceWizard>().FirstOrDefault(w => w.Visible);
                if (wizard == null)
                {
                    return;
                }
                // Once stuck, the capture step is no longer judged, so the wizard can be
                // cancelled.
                if (All(wizard).OfType<CaptureStep>().SingleOrDefault(s => s.Wizard != null) is CaptureStep check && !stuck)
                {
                    string status = All(check).Single(c => c.Name == "statusLabel").Text;
                    if (status == Properties.Resources.ResourceText122())
                    {
                        return;                                                  // the signal check's five captures are not in yet
                    }
                    // The first verdict is on the all-zero input; the waveform then changes to the
                    // crank.
                    if (verdicts.Count == 0)
                    {
                        verdicts.Add(status);
                        Environment.SetEnvironmentVariable("SCOPE_STUB_WAVEFORM", ripple);  // the next blocks capture the crank
                        tryAgainAt = DateTime.Now.AddSeconds(3);                 // once the block under way is in
                        return;
                    }
                    // Try again is pressed only 3 s later, so the new verdict is on ripple blocks
                    // alone.
                    if (tryAgainAt != null)
                    {
                        if (DateTime.Now > tryAgainAt)
                        {
                            tryAgainAt = null;
                            All(check).OfType<Button>().Single(b => b.Name == "tryAgainButton").PerformClick();
                        }
                        return;
                    }
                    verdicts.Add(status);
                }
                // Kept for the watchdog and the clean-up, which need the plug-in's capture thread.
                plugIn = wizard.GetCylinderBalance();
                capture = Field<CaptureController>(plugIn, "captureController");
                connectedAtStart ??= plugIn.DeviceConnected;                    // what the first step's viability check reads
                shown.Add(All(wizard).OfType<BaseStep>().First(s => s.Wizard != null).GetType().Name);
                if (shown.Last() == nameof(VoltageCaptureStep))
                {
                    Thread.Sleep(300);    // busy past an update: Next comes while a live reading waits for this thread
                }
                // Cancel on the capture step, or after six steps, so the wizard always closes and
                // the click below returns.
                string button = shown.Last() == nameof(CaptureStep) || shown.Count == 6 ? "Cancel" : "Next";
                All(wizard).OfType<Button>().Single(b => b.Name == button).PerformClick();
            };
            timer.Start();
            try
            {
                // the plug-in's button on the host's start page: the plug-in shows its wizard once it has the host's scope
                host.Controls.Find("LayoutPanel", false)[0].Controls.OfType<Button>().Single(b => (string)b.Tag == new CylinderBalancePlugInDescriptor().Name).PerformClick();
            }
            finally
            {
                timer.Stop();
                // Stopped first, so it cannot mark the run stuck during clean-up.
                watchdog.Change(Timeout.Infinite, Timeout.Infinite);
                capture?.EndThread();                                            // the plug-in's capture thread ends before its scope
                while (plugIn != null && Field<CaptureControllerStart>(plugIn, "captureControllerStart").Running)
                {
                    Application.DoEvents();                                      // what it may still hand this thread
                }
                host.Close();
                // Cleared so later tests do not stream a deleted file.
                Environment.SetEnvironmentVariable("SCOPE_STUB_WAVEFORM", null);
                File.Delete(zero);
                File.Delete(ripple);
            }

            Assert.False(stuck);
            Assert.True(connectedAtStart);
            Assert.Equal(new[] { "WarningStage", "VoltageCaptureStep", "CylinderBalanceStep", nameof(CaptureStep) }, shown);
            // The verdict on the zero input first, then the one on the ripple.
            Assert.Equal(new[] { Properties.Resources.ResourceText124(), Properties.Resources.ResourceText123() }, verdicts);
        }

        /// <summary>
        /// Starts and stops a capture from the plug-in's own button, the scope giving the battery ripple of a four-cylinder
        /// engine cranking at 250 rpm whose third cylinder compresses least; returns the last battery analysis.
        /// </summary>
        private static CylinderBalanceAnalyzeResult Capture(CylinderBalance plugIn, IEnumerable<string> rows = null)
        {
            All(plugIn).OfType<Button>().Single(b => b.Name == "btnCyl04").PerformClick();
            string wave = Path.Combine(Path.GetTempPath(), $"cylinder-ripple-{Guid.NewGuid():N}.csv");
            File.WriteAllLines(wave, rows ?? CrankSignals.BatteryRipple(250, new[] { 0.5, 0.5, 0.2, 0.5 }, 6));
            Environment.SetEnvironmentVariable("SCOPE_STUB_WAVEFORM", wave);
            PS4000 scope = OpenScope();
            // Closing the indicator lets the start click return even if no capture fills.
            var stuck = new System.Windows.Forms.Timer { Interval = 30000 };     // a capture that never fills is let go
            stuck.Tick += (sender, e) => Application.OpenForms.OfType<IndicatorForm>().ToList().ForEach(f => f.Close());
            try
            {
                plugIn.ActiveScope = scope;
                Button start = All(plugIn).OfType<Button>().Single(b => b.Name == "btnStart");
                stuck.Start();
                start.PerformClick();                                            // returns when the capture has filled
                DateTime end = DateTime.Now.AddSeconds(10);
                // Waits up to 10 s for the tracker; on timeout the result is read anyway and the
                // assertions decide.
                while (Field<CylinderBalanceTracker>(plugIn, "tracker").GetResults() == null && DateTime.Now < end)
                {
                    Application.DoEvents();
                }
                // The second click stops the capture.
                start.PerformClick();
                return Field<CylinderBalanceAnalyzeResult>(plugIn, "analysisResult_Battery");
            }
            finally
            {
                stuck.Dispose();
                Close(plugIn, scope);
                Environment.SetEnvironmentVariable("SCOPE_STUB_WAVEFORM", null);
                File.Delete(wave);
            }
        }

        [Fact]
        public void CapturedBatteryRippleGivesTheWeakCylinderTheLowestContribution()
        {
            using var form = new Form();
            CylinderBalance plugIn = Open(form);
            CylinderBalanceAnalyzeResult result = Capture(plugIn);

            Assert.Null(result.Exception);
            // Around the 250 rpm cranked; a 15 rpm shortfall is accepted.
            Assert.InRange(result.Rpm, 235, 260);
            Assert.InRange(Field<CylinderBalanceTracker>(plugIn, "tracker").GetRpm(), 235, 260);
            float[] contributions = result.Cylinder.Select(c => c.Average).OrderBy(a => a).ToArray();
            Assert.Equal(4, contributions.Length);
            // The weak cylinder must fall below 70 % of the next lowest; with contributions of 0.2
            // and 0.5 that is 0.4 < 0.7.
            Assert.True(contributions[0] < 0.7 * contributions[1], string.Join(" ", contributions));
        }

        [Fact]
        public void CrankSensorChosenInTheOptionsIsCapturedAndAnalysed()
        {
            using var form = new Form();
            CylinderBalance plugIn = Open(form);
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                OptionsForm options = Application.OpenForms.OfType<OptionsForm>().FirstOrDefault(f => f.Visible);
                if (options != null)
                {
                    ComboBox choice = All(options).OfType<ComboBox>().Single();
                    // IndexOf gives -1 for a missing entry, which clears the choice rather than
                    // failing here.
                    choice.SelectedIndex = choice.Items.IndexOf("CrankSensor");
                    All(options).OfType<Button>().Single(b => b.Name == "btnOk").PerformClick();
                }
            };
            timer.Start();
            // Opens the options modally; the timer picks the sensor and presses OK.
            plugIn.Menu.PerformClick();
            timer.Stop();
            // Same shape as the battery case, the third cylinder weakest at 0.05 against 0.12.
            Capture(plugIn, CrankSignals.Rows(CrankSignals.Make(250, new[] { 0.12, 0.12, 0.05, 0.12 }, 12, -1)));

            CylinderBalanceAnalyzeResult result = Field<CylinderBalanceAnalyzeResult>(plugIn, "analysisResult_CrankSensor");
            Assert.Null(result.Exception);
            Assert.InRange(result.Rpm, 250, 280);
        }

        /// <summary>Saves a plug-in holding the results of a capture and loads the file into another.</summary>
        private static (CylinderBalance Saved, CylinderBalance Loaded) SaveAndLoad(Form form)
        {
            CylinderBalance saved = Open(form);
            Capture(saved);

            var file = new MemoryStream();
            saved.SaveToBinaryWriter(new BinaryWriter(file), null);
            // Rewound so the load reads from the start of what was saved.
            file.Position = 0;
            CylinderBalance loaded = Open(form);
            loaded.LoadFromBinaryReader(new BinaryReader(file), new Version(3, 1), null, "test.pddata", LoadingProgressWindowsRequirements.None);
            // The load must consume exactly what the save wrote, no more and no less.
            Assert.Equal(file.Length, file.Position);
            return (saved, loaded);
        }

        [Fact]
        public void SavedTestLoadsBackTheSame()
        {
            using var form = new Form();
            var (saved, loaded) = SaveAndLoad(form);

            Assert.True(loaded.HasCapturedData);
            // the captured ripple comes back for replay
            Assert.Equal(Field<CaptureController>(saved, "captureController").TimeSignalLoop.History(0).Data, Field<SignalS>(loaded, "signalBattery").Data);
            var tracker = Field<CylinderBalanceTracker>(saved, "tracker");
            var back = Field<CylinderBalanceTracker>(loaded, "tracker");
            Assert.Equal(tracker.GetRpm(), back.GetRpm());
            Assert.Equal(tracker.GetLevel(), back.GetLevel());
            Assert.False(back.IsNoiseDetected());                               // the report's signal quality: not noise
            CylinderSpec[] before = tracker.GetResults();
            CylinderSpec[] after = back.GetResults();
            Assert.Equal(4, after.Length);
            for (int i = 0; i < 4; i++)
            {
                Assert.Equal(before[i].GetAverage(), after[i].GetAverage());
                Assert.Equal(before[i].GetCumulativeCount(), after[i].GetCumulativeCount());
                Assert.Equal(before[i].GetCylinder().Events, after[i].GetCylinder().Events);
            }
        }

        [Fact]
        public void LoadedTestsReportPrintsToAPreview()
        {
            BatteryTest.Tests.PrinterStandIn.Load();
            using var form = new Form();
            var (_, loaded) = SaveAndLoad(form);

            PrintDocument document = loaded.PrintDocument;
            // Renders the pages to images instead of a printer.
            document.PrintController = new PreviewPrintController();
            document.Print();
            // Single: the report must fit on one page.
            PreviewPageInfo page = ((PreviewPrintController)document.PrintController).GetPreviewPageInfo().Single();

            // the bars stand on the page: the rows that hold their colours span more than a quarter of its height
            var image = (Bitmap)page.Image;
            // Every fourth pixel of each row; a match has blue under 40, red over 200 or green
            // over 90, and red and green at least 60 apart: (0,128,0) passes, any grey fails.
            int[] barRows = Enumerable.Range(0, image.Height).Where(y => Enumerable.Range(0, image.Width / 4).Select(x => image.GetPixel(x * 4, y))
                .Any(c => c.B < 40 && (c.R > 200 || c.G > 90) && Math.Abs(c.R - c.G) > 60)).ToArray();
            // The matching rows must span more than a quarter of the page: on an 1100-row page,
            // more than 275.
            Assert.True(barRows.Length > 0 && barRows.Last() - barRows.First() > image.Height / 4, $"bars over rows {barRows.FirstOrDefault()}..{barRows.LastOrDefault()} of {image.Height}");
        }
    }
}
