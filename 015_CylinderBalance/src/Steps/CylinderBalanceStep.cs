/*
 * Lets the user pick a cylinder count on a wizard step and keeps that count in
 * Persistence.CylinderCount. The designer code copies the stored count into the static
 * CylinderSelector.CylinderCount. LoadCylinderSelection then pushes it into the selector, both at
 * construction and each time the step is shown. When the selector raises its option-change event,
 * DisplayCylinderCount writes the static count back to Persistence and has the selector refresh
 * its buttons.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TSWizards;
using MelnoZa.Common;
using MelnoZa.Common.Capture;
using MelnoZa.Common.Controls.MultimeterDisplay;
using Velbebex.Common;
using CylinderBalance.Properties;

namespace CylinderBalance {
    internal sealed class CylinderBalanceStep: BaseStep {
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Label SelectLabel;
        private System.Windows.Forms.Label TextLabel;
        private CylinderSelector CylSelector;
        private System.Windows.Forms.Label label1;

        public CylinderBalanceStep() {
            InitializeComponent();
            LoadCylinderSelection();
        }

        /// <summary>
        /// Static, so other code can read the stored count without an instance of the step; it
        /// reads straight from Persistence.
        /// </summary>
        public static int GetCylinderCount() {
            return Persistence.CylinderCount;
        }

        public static void SetCylinderCount(int aCount) {
            Persistence.CylinderCount = aCount;
        }
        /// <summary>
        /// Runs from the constructor and again from OnLoadStep, so the selector shows whatever
        /// count Persistence holds when the step appears.
        /// </summary>
        public void LoadCylinderSelection() {
            // register event for when buttons are pressed/unpressed
            CylSelector.OnOptionChangeEvent += new CylinderSelector.OnOptionChangeDelegate(DisplayCylinderCount);
            CylSelector.SetCylinder(GetCylinderCount());

            StepDescription = Resources.ResourceText90();
        }

        private void OnLoadStep(object sender, ShowStepEventArgs e) {
            Tracer.WriteInfo(Resources.OnLoadStepCalled, "", true, false, Resources.Press1_5, Resources.OnLoadStepCalled, ConstantTables.GetInt(61));
            LoadCylinderSelection();
        }

        /// <summary>
        /// Takes the new count from the static CylinderSelector.CylinderCount rather than from the
        /// sender. It stores that count and then asks the sender to redraw its count buttons.
        /// </summary>
        private void DisplayCylinderCount(object sender, EventArgs e) {
            CylinderSelector lSelector = sender as CylinderSelector;
            SetCylinderCount(CylinderSelector.CylinderCount);
            lSelector.ButtonCylCntUpdate();
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }



        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CylinderBalanceStep));
            this.SelectLabel = new System.Windows.Forms.Label();
            this.TextLabel = new System.Windows.Forms.Label();
            this.CylSelector = new CylinderSelector();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // SelectLabel
            // 
            this.SelectLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.SelectLabel, "SelectLabel");
            this.SelectLabel.MaximumSize = new System.Drawing.Size(0, 3);
            this.SelectLabel.Name = "SelectLabel";
            // 
            // TextLabel
            // 
            resources.ApplyResources(this.TextLabel, "TextLabel");
            this.TextLabel.Name = "TextLabel";
            // 
            // CylSelector
            // 
            CylinderSelector.CylinderCount = Persistence.CylinderCount;
            this.CylSelector.HideNonCylinderButtons = true;
            resources.ApplyResources(this.CylSelector, "CylSelector");
            this.CylSelector.Name = "CylSelector";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // CylinderBalanceStep
            // 
            this.Controls.Add(this.label1);
            this.Controls.Add(this.CylSelector);
            this.Controls.Add(this.TextLabel);
            this.Controls.Add(this.SelectLabel);
            this.Name = "Step1";
            this.ShowStep += new System.EventHandler<TSWizards.ShowStepEventArgs>(this.OnLoadStep);
            this.Controls.SetChildIndex(this.Description, 0);
            this.Controls.SetChildIndex(this.SelectLabel, 0);
            this.Controls.SetChildIndex(this.TextLabel, 0);
            this.Controls.SetChildIndex(this.CylSelector, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
