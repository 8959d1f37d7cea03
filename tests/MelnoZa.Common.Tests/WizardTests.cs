using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using MelnoZa.Common.WizardSteps;
using TSWizards;
using Xunit;

namespace MelnoZa.Common.Tests
{
    // Job H16: a wizard steps forward and back through its steps (run under Xvfb).
    public class WizardTests
    {
        private sealed class RecordingStep : BaseStep
        {
            public readonly List<string> Log = new List<string>();
            public bool Refuse;

            protected override void OnShowStep(ShowStepEventArgs e)
            {
                Log.Add("show " + e.Direction);
                base.OnShowStep(e);
            }

            protected override void OnValidateStep(CancelEventArgs e) => e.Cancel = Refuse;
            protected override void OnNext() => Log.Add("next");
            protected override void OnBack() => Log.Add("back");
            protected override void OnFinish() => Log.Add("finish");
        }

        private static (BaseWizard, RecordingStep[]) ShowWizard()
        {
            var steps = new[] { new RecordingStep { Name = "one" }, new RecordingStep { Name = "two" }, new RecordingStep { Name = "three" } };
            var wizard = new BaseWizard();
            wizard.InitializeWizardSteps(steps, "Set up");
            wizard.Show();
            Application.DoEvents();
            return (wizard, steps);
        }

        [Fact]
        public void StepsForwardAndBackThenFinishes()
        {
            var (wizard, steps) = ShowWizard();

            Assert.Same(wizard, steps[0].Wizard);
            Assert.False(wizard.BackEnabled);
            wizard.MoveNext();
            Assert.Null(steps[0].Wizard);
            Assert.Same(wizard, steps[1].Wizard);
            wizard.MoveBack();
            wizard.MoveNext();
            wizard.MoveNext();
            Assert.Equal(new[] { "one", "two", "three" }, wizard.GetNamesOfFirstStepThroughToLastStep());
            wizard.MoveNext();

            Assert.Equal(new[] { "show Forward", "next", "show Back", "next" }, steps[0].Log);
            Assert.Equal(new[] { "show Forward", "back", "show Forward", "next" }, steps[1].Log);
            Assert.Equal(new[] { "show Forward", "finish" }, steps[2].Log);
            Assert.Equal(DialogResult.OK, wizard.DialogResult);
            Assert.False(wizard.Visible);
        }

        [Fact]
        public void StepThatFailsValidationKeepsTheWizardOnIt()
        {
            var (wizard, steps) = ShowWizard();
            steps[0].Refuse = true;

            wizard.MoveNext();

            Assert.Same(wizard, steps[0].Wizard);
            Assert.Null(steps[1].Wizard);
            wizard.Close();
        }

        [Fact]
        public void InsertedAndRemovedStepsAreLinkedIn()
        {
            var (wizard, steps) = ShowWizard();
            var extra = new RecordingStep();

            wizard.InsertStepAfter("one", extra, "extra");
            Assert.Equal(new[] { "one", "extra", "two", "three" }, wizard.GetNamesOfFirstStepThroughToLastStep());
            wizard.MoveNext();
            Assert.Same(wizard, extra.Wizard);
            wizard.MoveBack();
            wizard.RemoveStepAndRelinkSurroundingSteps("extra", true);

            Assert.Equal(new[] { "one", "two", "three" }, wizard.GetNamesOfFirstStepThroughToLastStep());
            Assert.True(extra.IsDisposed);
            wizard.Close();
        }
    }
}
