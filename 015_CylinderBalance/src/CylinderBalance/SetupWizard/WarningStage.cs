/*
 * Wizard stage that shows a label loaded from resources and lets the wizard go on only when a
 * device is connected.
 */
using System.ComponentModel;
using System.Windows.Forms;
using CylinderBalance.Properties;
using MelnoZa.Common.WizardSteps;

namespace CylinderBalance.SetupWizard
{
    public class WarningStage : BaseStepWithViabilityCheck
    {
        private IContainer components;
        private Label label1;

        public WarningStage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Viable only when the stage is hosted in a CylinderBalanceWizard whose cylinder balance
        /// reports a connected device; any other wizard, or none, gives false.
        /// </summary>
        protected override bool CheckWizardViability()
        {
            var viable = false;

            if (Wizard is CylinderBalanceWizard wiz)
            {
                viable = wiz.GetCylinderBalance().DeviceConnected;
            }

            return viable;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Designer Code

        private void InitializeComponent()
        {
            this.components = new Container();
            var resources = new ComponentResourceManager(typeof(WarningStage));
            this.label1 = new Label();
            this.SuspendLayout();

            resources.ApplyResources(this.Description, "Description");

            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";

            this.Controls.Add(this.label1);
            this.Name = "WarningStage";
            resources.ApplyResources(this, "$this");
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.Description, 0);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
