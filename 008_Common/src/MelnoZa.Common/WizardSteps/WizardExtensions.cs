/*
 * Links an ordered list of steps into a wizard. Each step gets its neighbours' names as
 * PreviousStep and NextStep, and the last step leads to "WizardComplete".
 */
using System.Collections.Generic;
using System.Windows.Forms;
using TSWizards;

namespace MelnoZa.Common.WizardSteps
{
    public static class WizardExtensions
    {
        public static void InitializeWizardSteps(this BaseWizard wizard, IList<BaseStep> steps, string wizardTitle = null)
        {
            // An empty list throws here, because steps[0] is read before the loop.
            wizard.FirstStepName = steps[0].Name;
            for (int i = 0; i < steps.Count; i++)
            {
                BaseStep stepCurrent = steps[i];
                // Title precedence: the given wizardTitle, then the step's own title, then an
                // empty string.
                stepCurrent.StepTitle = wizardTitle ?? stepCurrent.StepTitle ?? string.Empty;

                // A description still equal to the literal placeholder "StepDescription" is
                // cleared so it does not appear in the wizard.
                if (stepCurrent.StepDescription == "StepDescription")
                {
                    stepCurrent.StepDescription = string.Empty;
                }

                stepCurrent.NextStep = i + 1 < steps.Count ? steps[i + 1].Name : "WizardComplete";
                if (i > 0)
                {
                    stepCurrent.PreviousStep = steps[i - 1].Name;
                }

                wizard.AddStep(stepCurrent.Name, stepCurrent);
            }
        }
    }
}
