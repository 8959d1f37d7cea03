/*
 * A wizard step that hides the wizard's help button whenever it is shown, and keeps a public
 * IsVisible flag that is true only while the step is on screen. The flag starts false, is cleared
 * before each Next or Back move, and is set after the base step has finished showing. Viability
 * checking comes from the base class.
 */
using System.ComponentModel;
using System.Windows.Forms;
using TSWizards;

namespace MelnoZa.Common.WizardSteps
{
    public class BaseStepNoHelp : BaseStepWithViabilityCheck
    {
        private bool _isVisible;
        private IContainer components;
        protected BaseStepNoHelp() : base()
        {
            this.InitializeComponent();
            // The step starts out treated as not shown, until OnShowStep runs.
            this.IsVisible = false;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool IsVisible
        {
            get
            {
                return this._isVisible;
            }
            set
            {
                this._isVisible = value;
            }
        }

        protected override void OnNext()
        {
            // The flag is cleared before the base moves on, so it is already false while the next
            // step is being shown.
            this.IsVisible = false;
            base.OnNext();
        }

        protected override void OnBack()
        {
            this.IsVisible = false;
            base.OnBack();
        }

        protected override void OnShowStep(ShowStepEventArgs e)
        {
            // The base call runs first, so the idle viability check is hooked up before the help
            // button is hidden.
            base.OnShowStep(e);
            BaseWizard wizard = this.Wizard;
            // A step not yet placed in a wizard has no help button to hide, so only the flag is
            // updated.
            if (wizard is null) {
            }
            else {
                wizard.SetHelpButtonVisibility(false);
            }

            this.IsVisible = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            base.SuspendLayout();
            base.Name = "BaseStepNoHelp";
            base.ResumeLayout(false);
        }
    }
}
