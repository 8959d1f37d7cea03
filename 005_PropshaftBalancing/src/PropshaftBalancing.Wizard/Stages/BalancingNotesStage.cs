/*
 * A help-less wizard step whose layout comes entirely from its designer partial.
 */
using System.Windows.Forms;
using MelnoZa.Common.WizardSteps;

namespace PropshaftBalancing.Wizard.Stages
{
    public partial class BalancingNotesStage : BaseStepNoHelp
    {
        public BalancingNotesStage()
        {
            InitializeComponent();
        }
    }

}
