/*
 * A WinForms user control that shows three checkboxes inside a group box and exposes each one's
 * checked state as a bool property, with no separate backing field. The constructor builds the
 * controls first and then replaces the designer's placeholder captions with texts from Resources.
 */
using System.Windows.Forms;

namespace NoiseVibrationHarshness.Gui
{
    using Properties;

    public class FeatureOptions : UserControl
    {
        public FeatureOptions()
        {
            InitializeComponent();
            // This must run after InitializeComponent, because the checkboxes and group box do not
            // exist until then.
            UpdateStrings();
        }

        /// <summary>
        /// With Visible, the designer writes this value into the hosting form's generated code.
        /// Reads and writes go straight to the checkbox.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public bool AdvancedMode
        {
            get { return m_chkAdvancedMode.Checked; }
            set { m_chkAdvancedMode.Checked = value; }
        }

        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public bool EnableWizard
        {
            get { return m_chkEnableWizard.Checked; }
            set { m_chkEnableWizard.Checked = value; }
        }

        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public bool CalculateRoadSpeed
        {
            get { return m_chkCalculateRoadSpeed.Checked; }
            set { m_chkCalculateRoadSpeed.Checked = value; }
        }

        private void UpdateStrings()
        {
            m_grpFeatures.Text = Resources.FeatureOptions_Title;
            m_chkCalculateRoadSpeed.Text = Resources.FeatureOptions_CalculateRoadSpeed;
            m_chkEnableWizard.Text = Resources.FeatureOptions_EnableWizard;
            m_chkAdvancedMode.Text = Resources.FeatureOptions_EnableAdvancedFeatures;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // When disposing is false, only base cleanup runs and the container is left untouched.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_grpFeatures = new System.Windows.Forms.GroupBox();
            this.m_chkCalculateRoadSpeed = new System.Windows.Forms.CheckBox();
            this.m_chkEnableWizard = new System.Windows.Forms.CheckBox();
            this.m_chkAdvancedMode = new System.Windows.Forms.CheckBox();
            this.m_grpFeatures.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_grpFeatures
            // 
            this.m_grpFeatures.AutoSize = true;
            this.m_grpFeatures.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.m_grpFeatures.Controls.Add(this.m_chkCalculateRoadSpeed);
            this.m_grpFeatures.Controls.Add(this.m_chkEnableWizard);
            this.m_grpFeatures.Controls.Add(this.m_chkAdvancedMode);
            this.m_grpFeatures.Location = new System.Drawing.Point(4, 4);
            this.m_grpFeatures.Margin = new System.Windows.Forms.Padding(4);
            this.m_grpFeatures.Name = "m_grpFeatures";
            this.m_grpFeatures.Padding = new System.Windows.Forms.Padding(4);
            this.m_grpFeatures.Size = new System.Drawing.Size(318, 20);
            this.m_grpFeatures.TabIndex = 0;
            this.m_grpFeatures.TabStop = false;
            this.m_grpFeatures.Text = "Advanced Features";
            // 
            // m_chkCalculateRoadSpeed
            // 
            this.m_chkCalculateRoadSpeed.AutoSize = true;
            this.m_chkCalculateRoadSpeed.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.m_chkCalculateRoadSpeed.Location = new System.Drawing.Point(231, 142);
            this.m_chkCalculateRoadSpeed.Margin = new System.Windows.Forms.Padding(4);
            this.m_chkCalculateRoadSpeed.Name = "m_chkCalculateRoadSpeed";
            this.m_chkCalculateRoadSpeed.Size = new System.Drawing.Size(292, 46);
            this.m_chkCalculateRoadSpeed.TabIndex = 5;
            this.m_chkCalculateRoadSpeed.Text = "cc_CalculateRoadSpeed";
            this.m_chkCalculateRoadSpeed.UseVisualStyleBackColor = true;
            // 
            // m_chkEnableWizard
            // 
            this.m_chkEnableWizard.AutoSize = true;
            this.m_chkEnableWizard.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.m_chkEnableWizard.Location = new System.Drawing.Point(231, 215);
            this.m_chkEnableWizard.Margin = new System.Windows.Forms.Padding(4);
            this.m_chkEnableWizard.Name = "m_chkEnableWizard";
            this.m_chkEnableWizard.Size = new System.Drawing.Size(17, 46);
            this.m_chkEnableWizard.TabIndex = 4;
            this.m_chkEnableWizard.Text = "";
            this.m_chkEnableWizard.UseVisualStyleBackColor = true;
            // 
            // m_chkAdvancedMode
            // 
            this.m_chkAdvancedMode.AutoSize = true;
            this.m_chkAdvancedMode.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.m_chkAdvancedMode.Location = new System.Drawing.Point(231, 172);
            this.m_chkAdvancedMode.Margin = new System.Windows.Forms.Padding(4);
            this.m_chkAdvancedMode.Name = "m_chkAdvancedMode";
            this.m_chkAdvancedMode.Size = new System.Drawing.Size(222, 46);
            this.m_chkAdvancedMode.TabIndex = 6;
            this.m_chkAdvancedMode.Text = "cccc_EnableAdvancedFeatures";
            this.m_chkAdvancedMode.UseVisualStyleBackColor = true;
            // 
            // FeatureOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.m_grpFeatures);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "FeatureOptions";
            this.Size = new System.Drawing.Size(439, 275);
            this.m_grpFeatures.ResumeLayout(false);
            this.m_grpFeatures.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox m_grpFeatures;
        private System.Windows.Forms.CheckBox m_chkCalculateRoadSpeed;
        private System.Windows.Forms.CheckBox m_chkEnableWizard;
        private System.Windows.Forms.CheckBox m_chkAdvancedMode;
    }
}
