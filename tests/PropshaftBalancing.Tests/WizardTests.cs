/*
 * Tests the balancing set-up wizard. One test runs the whole flow from the OEM menu against a
 * PS4000A whose signal comes from a CSV file named in an environment variable; a timer clicks Next
 * on each step and records which step is showing. The other tests build the wizard directly
 * through Wizard. They check where step texts sit, the optical signal verdict, the step order for
 * nut and jubilee configurations, and that the speed and bolts steps write into the configuration.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MelnoZa.Common;
using QuavoRix;
using Velbebex.Devices;
using PropshaftBalancing.Controls;
using Timer = System.Windows.Forms.Timer;
using PropshaftBalancing.Config;
using PropshaftBalancing.Device;
using PropshaftBalancing.Wizard;
using PropshaftBalancing.Wizard.Stages;
using Xunit;

namespace PropshaftBalancing.Tests
{
    /// <summary>PB2: the balancing setup wizard.</summary>
    public class WizardTests
    {
        public WizardTests()
        {
            Ipp.Register();
            HostFeatures.Install();
        }

        /// <summary>The wizard as the OEM menu opens it, for a scope that takes the BNC+ accelerometer adaptor on any channel.</summary>
        private static BalanceSetupWizard Wizard(Config.Interfaces.IBalanceConfig config)
        {
            // Allows the qdIepeBnc probe on every channel, so the wizard accepts it wherever it is
            // fitted.
            var probes = new AllowedIntelligentProbes();
            probes.AllowProbesOnAnyChannel(Velbebex.Interfaces.DalDefinitions.VelbebexConnectProbe.qdIepeBnc);
            return new(null, config, new BalanceDeviceController(StrobeInitialisation.SetUpDeviceNoTrigger, _ => true), probes);
        }

        [Fact]
        public void AConfigurationChosenInTheOemMenuIsSetUpThroughTheWizard()
        {
            string[] steps = null;
            var shown = new List<string>();
            Exception error = null;
            // A fresh GUID in the file name keeps each run's file separate in the shared temp
            // folder.
            string wave = Path.Combine(Path.GetTempPath(), $"strobe-{Guid.NewGuid():N}.csv");   // 1, 1, 2.5 and 1 V at 50 Hz x channel: the strobe on C crosses the plug-in's 1.5 V trigger level
            // The first line holds 1.6e-5, the same spacing used for t below. Each of the 1250
            // rows has one value per channel c (0 to 3), at 50·(c+1) Hz: 50, 100, 150 and 200 Hz.
            // 1250 × 16 µs = 20 ms, one 50 Hz period.
            File.WriteAllLines(wave, new[] { "1.6E-05" }.Concat(Enumerable.Range(0, 1250).Select(k => string.Join(",",
                new[] { 1, 1, 2.5, 1 }.Select((volts, c) => (volts * Math.Sin(2 * Math.PI * 50 * (c + 1) * k * 1.6e-5)).ToString(CultureInfo.InvariantCulture))))));
            Environment.SetEnvironmentVariable("SCOPE_STUB_WAVEFORM", wave);
            Environment.SetEnvironmentVariable("SCOPE_STUB_PROBES", "A:26");
            using var scope = new PS4000A();
            var opening = scope.BeginOpen();
            // SpinUntil gives up after 60000 ms; EndOpen is called either way.
            System.Threading.SpinWait.SpinUntil(() => opening.IsCompleted, 60000);
            scope.EndOpen(opening);
            // Cleared once the scope is open, so only this open sees the probe setting.
            Environment.SetEnvironmentVariable("SCOPE_STUB_PROBES", null);
            HostFeatures.WithTheHostsOwn(() =>
            {
                var plugIn = (HellCatPlugIn)new PropshaftBalancingPlugInDescriptor().CreatePlugIn(new Property<IConverter>(() => scope, _ => { }));
                plugIn.ActiveScope = scope;
                using var menu = ViewTests.ClickThroughMenu(tag => tag is BalancingCategory { Description: "Strobe_Balancing" },
                                                            tag => tag is NutStrobeBalancingConfig);
                using var timer = new Timer { Interval = 200 };
                timer.Tick += (_, _) =>
                {
                    var wizard = Application.OpenForms.OfType<BalanceSetupWizard>().FirstOrDefault(w => w.Visible);
                    // ??= captures the step names once, on the first tick where a visible wizard
                    // exists.
                    steps ??= wizard?.GetNamesOfFirstStepThroughToLastStep().ToArray();
                    // The current step is the one whose control has a parent, that is, the one
                    // placed in the wizard.
                    var step = steps?.FirstOrDefault(name => wizard?.GetStep(name).Parent != null);
                    if (step == null)
                        return;
                    shown.Add(step);
                    // At 200 ms per tick, 100 entries for RPMStage give the measured speed about
                    // 20 s before Next is clicked anyway.
                    if (step == "RPMStage" && wizard.GetStep(step).Controls.Find("tb_SetRPM", true).Single().Text == "" && shown.Count(name => name == step) < 100)
                        return;                                                          // waits for the speed measured from the strobe
                    try
                    {
                        ((Button)wizard.Controls.Find("Next", true).Single()).PerformClick();   // as the user clicks Next on each step
                    }
                    catch (Exception e)
                    {
                        // The error is kept and the wizard closed, so the read of Control returns
                        // and Assert.Null reports it.
                        error = e;
                        wizard.Close();
                    }
                };
                timer.Start();
                var view = (GenericBalancingUI)plugIn.Control;

                Assert.Null(error);
                Assert.Equal(["PSConnectStage", "InterfaceSelectionStage"], steps.Take(2));
                // Distinct keeps the first showing of each step; the list is compared from the
                // optical signal step onward.
                Assert.Equal(["OptoSignalStrengthStage", "MountOptoStage", "NutPlacementConfigStage", "NoOfBoltsStage", "BalancingNotesStage", "RPMStage", "BalanceCopmletedStep"],
                             shown.Distinct().SkipWhile(name => name != "OptoSignalStrengthStage"));
                // Channel C at 150 Hz is 150 × 60 = 9000 rpm, checked within ±50.
                Assert.InRange(view.Analyser.Config.DesiredRPM, 8950, 9050);            // the strobe channel C: 150 Hz
            });
            Environment.SetEnvironmentVariable("SCOPE_STUB_WAVEFORM", null);
            File.Delete(wave);
        }

        [Fact]
        public void TheMountOpticalSensorFlangeAndSignalStrengthStepsShowTheirTextsBelowTheDescriptionLine()
        {
            using var wizard = Wizard((NutStrobeBalancingConfig)StandardBalancingConfigurations.M156Prop);
            foreach (var step in new[] { "MountOptoStage", "NutPlacementConfigStage", "SensorSignalStrengthStageBalancing" }.Select(wizard.GetStep))
            {
                step.Size = new System.Drawing.Size(500, 300);                   // as the wizard's step panel docks it
                var description = step.Controls.Find("Description", false).Single();
                var top = description.Text == "" ? 0 : description.Bottom;      // an empty description line is hidden
                // Labels and check boxes with text are leaves; other controls are searched inside,
                // and the description line is skipped.
                IEnumerable<Control> texts(Control c) => c.Controls.Cast<Control>().Where(k => k != description)
                    .SelectMany(k => k is Label or CheckBox && k.Text != "" ? [k] : texts(k));
                foreach (var text in texts(step))
                {
                    var at = text.Bounds;
                    // Adds each parent's Location up to the step, turning the text's bounds into
                    // step coordinates.
                    for (var parent = text.Parent; parent != step; parent = parent.Parent)
                        at.Offset(parent.Location);
                    Assert.True(at.Top >= top && at.Bottom <= step.Height, $"{step.Name}: '{text.Text}' at {at}");
                }
            }
        }

        [Fact]
        public void OpticalSensorSignalStepCallsAFlatStrobeUnsatisfactoryAndAPulsingOneSatisfactory()
        {
            using var stage = new OptoSignalStrengthStage();
            var status = stage.Controls.Find("label11", true).Single();

            // 65536 zero samples spaced 1/SampleRate apart give a flat signal, which must turn the
            // status red.
            stage.ProcessNewData(null, null, new BrivaVik.Signals.SignalF(new float[65536]) { ScaleX = 1 / Shaft.SampleRate });   // the sensor sees no tape
            Assert.Equal(System.Drawing.Color.Red, status.ForeColor);

            stage.ProcessNewData(null, null, new Shaft().Strobe(65536));
            Assert.Equal(System.Drawing.Color.Green, status.ForeColor);
        }

        [Fact]
        public void WizardTakesTheWeightStagesOfTheConfigurationAndSetsItsSpeed()
        {
            var nuts = (NutStrobeBalancingConfig)StandardBalancingConfigurations.M156Prop;
            using var wizard = Wizard(nuts);
            using var jubilee = Wizard(new JubileeStrobeBalanceConfig { TrialWeight = 18, Diameter = 80 });

            // The first eight steps are shared; from the ninth on, the steps depend on the weight
            // type, nuts or jubilee clip.
            Assert.Equal(["PSConnectStage"], wizard.GetNamesOfFirstStepThroughToLastStep().Take(1));
            Assert.Equal(["NutPlacementConfigStage", "NoOfBoltsStage", "BalancingNotesStage", "RPMStage", "BalanceCopmletedStep"],
                         wizard.GetNamesOfFirstStepThroughToLastStep().Skip(8));
            Assert.Equal(["JubileeWeightConfigStage", "JubileeShaftDiamStage", "BalancingNotesStage", "RPMStage", "BalanceCopmletedStep"],
                         jubilee.GetNamesOfFirstStepThroughToLastStep().Skip(8));

            // Shown so that the steps' controls are live before their values are edited.
            wizard.Show();
            var speed = wizard.GetStep("RPMStage");
            ((CheckBox)speed.Controls.Find("checkBox1", true).Single()).Checked = true;
            speed.Controls.Find("tb_SetRPM", true).Single().Text = "1800";
            var bolts = (NoOfBoltsStage)wizard.GetStep("NoOfBoltsStage");
            bolts.Value = 8;

            // Editing the steps writes straight into nuts, the configuration passed in, without
            // clicking Next.
            Assert.Equal(1800, nuts.DesiredRPM);
            Assert.Equal(8, nuts.NumberOfPositions);
        }
    }
}
