#pragma warning disable 1591

namespace CylinderBalance.Controls {
    partial class SignalQualityMeter {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SignalQualityMeter));
            tablePanelMain = new System.Windows.Forms.TableLayoutPanel();
            titleLabel = new System.Windows.Forms.Label();
            tablePanel2 = new System.Windows.Forms.TableLayoutPanel();
            tablePanel3 = new System.Windows.Forms.TableLayoutPanel();
            qualityMeter = new SignalQualityMeterControl();
            descriptionLabel = new System.Windows.Forms.Label();
            tablePanel1 = new System.Windows.Forms.TableLayoutPanel();
            rpmMeter = new MelnoZa.Common.Controls.RpmMeter();
            workingLabel = new System.Windows.Forms.Label();
            tipLabel = new System.Windows.Forms.Label();
            tablePanelMain.SuspendLayout();
            tablePanel2.SuspendLayout();
            tablePanel3.SuspendLayout();
            tablePanel1.SuspendLayout();
            SuspendLayout();
            // 
            // tablePanelMain
            // 
            tablePanelMain.BackColor = System.Drawing.SystemColors.ButtonFace;
            resources.ApplyResources(tablePanelMain, "tablePanelMain");
            tablePanelMain.Controls.Add(titleLabel, 0, 0);
            tablePanelMain.Controls.Add(tablePanel2, 0, 1);
            tablePanelMain.Name = "tablePanelMain";
            // 
            // titleLabel
            // 
            resources.ApplyResources(titleLabel, "titleLabel");
            titleLabel.BackColor = System.Drawing.SystemColors.ButtonFace;
            titleLabel.Name = "titleLabel";
            // 
            // tablePanel2
            // 
            resources.ApplyResources(tablePanel2, "tablePanel2");
            tablePanel2.Controls.Add(tablePanel3, 0, 0);
            tablePanel2.Controls.Add(tablePanel1, 0, 1);
            tablePanel2.Name = "tablePanel2";
            // 
            // tablePanel3
            // 
            resources.ApplyResources(tablePanel3, "tablePanel3");
            tablePanel3.Controls.Add(qualityMeter, 0, 1);
            tablePanel3.Controls.Add(descriptionLabel, 0, 0);
            tablePanel3.Name = "tablePanel3";
            // 
            // qualityMeter
            // 
            resources.ApplyResources(qualityMeter, "qualityMeter");
            qualityMeter.BackColor = System.Drawing.Color.Gray;
            qualityMeter.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            qualityMeter.LinearMode = false;
            qualityMeter.Name = "qualityMeter";
            // 
            // descriptionLabel
            // 
            resources.ApplyResources(descriptionLabel, "descriptionLabel");
            descriptionLabel.Name = "descriptionLabel";
            // 
            // tablePanel1
            // 
            resources.ApplyResources(tablePanel1, "tablePanel1");
            tablePanel1.Controls.Add(rpmMeter, 3, 0);
            tablePanel1.Controls.Add(workingLabel, 1, 0);
            tablePanel1.Controls.Add(tipLabel, 0, 0);
            tablePanel1.Name = "tablePanel1";
            // 
            // rpmMeter
            // 
            rpmMeter.BackColor = System.Drawing.Color.Gray;
            rpmMeter.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            rpmMeter.DisplayUnit = "RPM";
            resources.ApplyResources(rpmMeter, "rpmMeter");
            rpmMeter.ErrorMessage = "---";
            rpmMeter.ForeColor = System.Drawing.Color.Black;
            rpmMeter.Name = "rpmMeter";
            // 
            // workingLabel
            // 
            resources.ApplyResources(workingLabel, "workingLabel");
            workingLabel.BackColor = System.Drawing.SystemColors.ButtonFace;
            workingLabel.Name = "workingLabel";
            // 
            // tipLabel
            // 
            resources.ApplyResources(tipLabel, "tipLabel");
            tipLabel.Name = "tipLabel";
            // 
            // SignalQualityMeter
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(tablePanelMain);
            Name = "SignalQualityMeter";
            tablePanelMain.ResumeLayout(false);
            tablePanelMain.PerformLayout();
            tablePanel2.ResumeLayout(false);
            tablePanel3.ResumeLayout(false);
            tablePanel1.ResumeLayout(false);
            tablePanel1.PerformLayout();
            ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tablePanelMain;
        private System.Windows.Forms.Label titleLabel;
        private System.Windows.Forms.TableLayoutPanel tablePanel2;
        private System.Windows.Forms.TableLayoutPanel tablePanel3;
        private SignalQualityMeterControl qualityMeter;
        private System.Windows.Forms.Label descriptionLabel;
        private System.Windows.Forms.TableLayoutPanel tablePanel1;
        private MelnoZa.Common.Controls.RpmMeter rpmMeter;
        private System.Windows.Forms.Label workingLabel;
        private System.Windows.Forms.Label tipLabel;
    }
}

#pragma warning restore 1591
