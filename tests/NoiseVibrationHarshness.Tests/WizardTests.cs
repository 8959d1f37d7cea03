using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness.ViewModels.PowertrainEditor.Wizard;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    [Collection("host")]
    public sealed class WizardTests
    {
        private readonly Host host;

        private const BindingFlags Inner = BindingFlags.NonPublic | BindingFlags.Instance;

        public WizardTests(Host host) => this.host = host;

        // the plug-in's set-up wizard, made as the plug-in makes it (on the window's thread)
        private static Form RunSetupWizard(object plugIn)
        {
            typeof(VibrationAnalyser).GetMethod("RunSetupWizard", Inner).Invoke(plugIn, null);
            return (Form)typeof(VibrationAnalyser).GetMethod("GetWizardForm", Inner).Invoke(plugIn, null);
        }

        // N2: opening the plug-in with its button shows its set-up wizard, once the plug-in has the host's scope, on the
        // welcome step, which offers to skip to the recording; its "new test" button moves on to the scope step, which
        // says in words that it has no scope for NVH (the host's scope stand-in is not licensed for it).
        [Fact]
        public void N02_TheSetupWizardOpensAndMovesOnFromItsWelcome()
        {
            host.OpenPlugIn();

            Assert.Equal(2, host.SetupWizardSteps.Count);
            Assert.Equal("WelcomeStep", host.SetupWizardSteps[0]);
            Assert.True(host.SetupWizardSkipEnabled);
            Assert.Equal("PSConnectStage", host.SetupWizardSteps[1]);
            Assert.Contains("GarraRio not detected", host.SetupWizardTexts);
            Assert.Contains("Searching for a GarraRio scope...", host.SetupWizardTexts);
        }

        // N2: the welcome step's "skip the set-up" leads to the completed step, which shows the Record and analyze tab;
        // its Finish closes the wizard (under Mono, Close raises FormClosed at once, which hands the wizard back again).
        [Fact]
        public void N02_SkippingTheSetUpFinishesOnTheRecordAndAnalyzeTab()
        {
            var plugIn = host.OpenPlugIn();
            host.Ui(() =>
            {
                var wizard = RunSetupWizard(plugIn);
                wizard.GetType().GetMethod("SetConverter", Inner).Invoke(wizard, new object[] { MelnoZa.ScopeDeviceManager.Device }); // the plug-in's scope (OpenPlugIn waits for it)
                wizard.Show();
                ((Button)wizard.Controls.Find("button3", true)[0]).PerformClick(); // skip the set-up
                Assert.Equal(3, ((TabControl)typeof(VibrationAnalyser).GetField("mainTabs", Inner).GetValue(plugIn)).SelectedIndex);
                ((Button)wizard.Controls.Find("Next", true)[0]).PerformClick(); // Finish
                Assert.False(wizard.Visible);
            });
        }

        // N2: "Load a saved test" closes the wizard and runs the host's Open inside the click (its file dialog is
        // cancelled here); the wizard's ShowDialog then returns. Disposed inside its ShowDialog, Mono's wizard waited
        // for a quit message that the Open's own message pumping took: the host froze.
        [Fact]
        public void N02_LoadingASavedTestFromTheWizardEndsItsDialog()
        {
            var plugIn = host.OpenPlugIn();
            var wizard = host.Ui(() => RunSetupWizard(plugIn));
            var shown = host.Form.BeginInvoke(new Action(() => typeof(VibrationAnalyser).GetMethod("ShowSetupDialog", Inner).Invoke(plugIn, null)));
            Host.WaitUntil(() => host.Ui(() => wizard.Visible));
            host.Form.BeginInvoke(new Action(() => ((Button)wizard.Controls.Find("button2", true)[0]).PerformClick())); // load a saved test
            Host.WaitUntil(() => host.Ui(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "DialogForm")) is { } files
                && host.Form.BeginInvoke(new Action(files.Close)) != null);
            Host.WaitUntil(() => shown.IsCompleted, 10);
        }

        // N2: the gearing step shows the vehicle's transmission type selected as it opens (the type was selected before
        // the list had its types, so none showed).
        [Fact]
        public void N02_TheGearingStepShowsTheTransmissionType()
        {
            var plugIn = host.OpenPlugIn();
            var services = (IServiceProvider)typeof(VibrationAnalyser).GetMethod("GetServiceProvider", Inner).Invoke(plugIn, null);
            var (selected, type) = host.Ui(() =>
            {
                using var step = (Control)ActivatorUtilities.CreateInstance(services, typeof(VibrationAnalyser).Assembly.GetType("GearingStageStep"));
                var viewModel = (GearingStageViewModel)step.GetType().GetField("viewModel", Inner).GetValue(step);
                return (((ComboBox)step.GetType().GetField("transTypeComboBox", Inner).GetValue(step)).SelectedItem, viewModel.TransmissionGearType);
            });

            Assert.Equal(type, selected);
        }
    }
}
