using System;
using System.Windows.Forms;
using MelnoZa.Common.WizardSteps;
using Velbebex.Devices;
using PropshaftBalancing.Analyser;
using PropshaftBalancing.Analyser.NoPhase;
using PropshaftBalancing.Config;
using PropshaftBalancing.Config.Interfaces;
using PropshaftBalancing.Device;
using PropshaftBalancing.Wizard.Stages.Controls;
using BrivaVik.Signals;
using TSWizards;

namespace PropshaftBalancing.Wizard.Stages
{
    /// <summary>
    /// Wizard stage for setting the desired motor speed and verifying RPM is steady.
    /// 
    /// Uses <see cref="NoPhaseBalanceAnalyser.CheckRpmIsSteady"/> on each strobe update to
    /// drive the steady indicator. Once the text box contains a parsable integer it is
    /// written to <see cref="IBalanceConfig.DesiredRPM"/>. While the text box is disabled,
    /// a steady measured RPM is written into it.
    /// 
    /// The stage does a strobe initialisation each time the tab is shown.
    /// </summary>
    public class RPMStage : BaseStepNoHelp
    {
        private readonly IBalanceConfig config;

        /// <summary>
        /// Current hardware converter, or <c>null</c> until the host injects one.
        /// </summary>
        private IConverter hardware;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// With this constructor config stays null, so edits in the rpm box are not stored
        /// anywhere.
        /// </summary>
        public RPMStage()
        {
            InitializeComponent();
            hardware = null;
        }

        public RPMStage(IBalanceConfig config) : this()
        {
            this.config = config;
        }


        #region Hardware Functions

        /// <summary>
        /// Stores the hardware converter and, when the stage is visible, runs the strobe
        /// initialisation on it. A null <paramref name="converter"/> is treated as "no hardware".
        /// </summary>
        internal void SetHardware(IConverter converter)
        {
            hardware = converter;
            // A hidden stage waits for OnShowStep, which runs the initialisation on the next show.
            if (hardware != null && IsVisible)
            {
                StrobeInitialisation.TryInitRpm(hardware);
            }
        }

        public void ProcessNewData(SignalF vibration, SignalF vibration2, SignalF strobe)
        {
            if (strobe is null)
            {
                // No strobe means no update, so the steady indicator and the rpm box keep their
                // last values.
                return;
            }

            bool rpmSteady = NoPhaseBalanceAnalyser.CheckRpmIsSteady(strobe);
            // Trigger frequency in Hz times 60 gives rpm, e.g. 25 Hz gives 1500 rpm. The prompt
            // also needs more than 50 rpm (about 0.83 Hz), so a steady but near-stopped shaft is
            // not offered.
            double rpm = BalancingValidator.GetTriggerFrequency(strobe) * 60;
            UpdateRpmIndicator(rpm, prompted: rpmSteady && rpm > 50);
        }
        #endregion
        /// <summary>
        /// This runs on every show, before the base step is shown.
        /// </summary>
        protected override void OnShowStep(TSWizards.ShowStepEventArgs e)
        {
            if (hardware != null)
            {
                StrobeInitialisation.TryInitRpm(hardware);
            }

            base.OnShowStep(e);
        }

        private void UpdateRpmIndicator(double rpm, bool prompted)
        {
            rpmSteadyControl1.UpdateRPM(rpm, prompted);

            // Only a steady reading above 50 rpm can reach the rpm box.
            if (prompted)
            {
                UpdateRpmControl(rpm);
            }
        }
        /// <summary>
        /// Detail path — posted from the worker thread by
        /// <see cref="ProcessNewData"/>. Marshals to the UI thread
        /// before touching the rpm-box text.
        /// </summary>
        private void UpdateRpmControl(double rpm)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => UpdateRpmControl(rpm)));
                return;
            }

            // Don't clobber the operator's in-progress edits.
            // tb_SetRPM.TextChanged is wired to TextBox1_TextChanged which
            // pushes the parsed value into config.
            if (!tb_SetRPM.Enabled)
            {
                // The cast truncates, so 1499.9 rpm is written as 1499.
                tb_SetRPM.Text = $"{(int)rpm}";
            }
        }

        /// <summary>
        /// Checked lets the operator type a speed. Unchecked disables the box so steady readings
        /// fill it instead.
        /// </summary>
        private void RpmPromptCheckBox_CheckedChanged(object sender, EventArgs e) => tb_SetRPM.Enabled = rpmPromptCheckBox.Checked;


        private void TextBox1_TextChanged(object sender, EventArgs e)
        {
            if (config is not null)
            {
                // Text that is not an integer, such as empty text or "1500.5", leaves DesiredRPM
                // at its last parsed value. Zero and negative values are stored as typed.
                if (int.TryParse(tb_SetRPM.Text, out int val))
                {
                    config.DesiredRPM = val;
                }
            }
        }



        /// <summary>
        /// Releases the resources used by this object.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        private Label lbl_RPM;
        private Label label2;
        private Label tb_SetRPM_Label;
        private TextBox tb_SetRPM;
        private Label label1;
        private Label label3;
        private RPMSteady rpmSteadyControl1;
        private CheckBox rpmPromptCheckBox;
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for the Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RPMStage));
            lbl_RPM = new Label();
            label2 = new Label();
            tb_SetRPM_Label = new Label();
            tb_SetRPM = new TextBox();
            label1 = new Label();
            label3 = new Label();
            rpmSteadyControl1 = new RPMSteady();
            rpmPromptCheckBox = new CheckBox();
            tlp_Main = new TableLayoutPanel();
            tlp_Child = new TableLayoutPanel();
            tlp_Main.SuspendLayout();
            tlp_Child.SuspendLayout();
            SuspendLayout();
            // 
            // lbl_RPM
            // 
            resources.ApplyResources(lbl_RPM, "lbl_RPM");
            lbl_RPM.Name = "lbl_RPM";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // tb_SetRPM_Label
            // 
            resources.ApplyResources(tb_SetRPM_Label, "tb_SetRPM_Label");
            tb_SetRPM_Label.Name = "tb_SetRPM_Label";
            // 
            // tb_SetRPM
            // 
            resources.ApplyResources(tb_SetRPM, "tb_SetRPM");
            tb_SetRPM.Name = "tb_SetRPM";
            tb_SetRPM.TextChanged += TextBox1_TextChanged;
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // rpmSteadyControl1
            // 
            resources.ApplyResources(rpmSteadyControl1, "rpmSteadyControl1");
            rpmSteadyControl1.Name = "rpmSteadyControl1";
            // 
            // checkBox1
            // 
            resources.ApplyResources(rpmPromptCheckBox, "checkBox1");
            rpmPromptCheckBox.Name = "checkBox1";
            rpmPromptCheckBox.UseVisualStyleBackColor = true;
            rpmPromptCheckBox.CheckedChanged += RpmPromptCheckBox_CheckedChanged;
            // 
            // tlp_Main
            // 
            resources.ApplyResources(tlp_Main, "tlp_Main");
            tlp_Main.Controls.Add(lbl_RPM, 0, 0);
            tlp_Main.Controls.Add(label2, 0, 1);
            tlp_Main.Controls.Add(label3, 0, 18);
            tlp_Main.Controls.Add(rpmSteadyControl1, 0, 6);
            tlp_Main.Controls.Add(tlp_Child, 0, 5);
            tlp_Main.Name = "tlp_Main";
            // 
            // tlp_Child
            // 
            resources.ApplyResources(tlp_Child, "tlp_Child");
            tlp_Child.Controls.Add(label1, 6, 0);
            tlp_Child.Controls.Add(tb_SetRPM_Label, 0, 0);
            tlp_Child.Controls.Add(rpmPromptCheckBox, 5, 0);
            tlp_Child.Controls.Add(tb_SetRPM, 1, 0);
            tlp_Child.Name = "tlp_Child";
            // 
            // RPMStage
            // 
            Name = "RPMStage";
            Controls.SetChildIndex(Description, 0);
            Controls.Add(tlp_Main);
            Controls.SetChildIndex(tlp_Main, 0);
            tlp_Main.ResumeLayout(false);
            tlp_Main.PerformLayout();
            tlp_Child.ResumeLayout(false);
            tlp_Child.PerformLayout();
            ResumeLayout(false);

        }
        #endregion

        private TableLayoutPanel tlp_Main;
        private TableLayoutPanel tlp_Child;
    }
}
