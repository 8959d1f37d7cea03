namespace PropshaftBalancing.Wizard.Stages
{
    partial class NutPlacementConfigStage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label _label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label13;
        private BrivaVik.Controls.UnitNumericUpDown numBeamDiameter;
        private System.Windows.Forms.NumericUpDown numMeasurementPositionCount;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.CheckBox chkEnableDialHeight;
        private BrivaVik.Controls.UnitNumericUpDown numDialHeight;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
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
            components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(NutPlacementConfigStage));
            _label1 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            numDialHeight = new BrivaVik.Controls.UnitNumericUpDown();
            label12 = new System.Windows.Forms.Label();
            label13 = new System.Windows.Forms.Label();
            numBeamDiameter = new BrivaVik.Controls.UnitNumericUpDown();
            numMeasurementPositionCount = new System.Windows.Forms.NumericUpDown();
            label7 = new System.Windows.Forms.Label();
            chkEnableDialHeight = new System.Windows.Forms.CheckBox();
            label1 = new System.Windows.Forms.Label();
            tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)numDialHeight).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numBeamDiameter).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numMeasurementPositionCount).BeginInit();
            tableLayoutPanel2.SuspendLayout();
            tableLayoutPanel3.SuspendLayout();
            tableLayoutPanel4.SuspendLayout();
            tableLayoutPanel5.SuspendLayout();
            SuspendLayout();
            // 
            // _label1
            // 
            resources.ApplyResources(_label1, "_label1");
            _label1.Name = "_label1";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // numDialHeight
            // 
            resources.ApplyResources(numDialHeight, "numDialHeight");
            numDialHeight.Increment = new decimal(new int[] { 5, 0, 0, 65536 });
            numDialHeight.Maximum = new decimal(new int[] { 1, 0, 0, 0 });
            numDialHeight.Minimum = new decimal(new int[] { 1, 0, 0, 65536 });
            numDialHeight.Name = "numDialHeight";
            numDialHeight.Unit = null;
            numDialHeight.Value = new decimal(new int[] { 5, 0, 0, 65536 });
            // 
            // label12
            // 
            resources.ApplyResources(label12, "label12");
            label12.Name = "label12";
            // 
            // label13
            // 
            resources.ApplyResources(label13, "label13");
            label13.Name = "label13";
            // 
            // numBeamDiameter
            // 
            resources.ApplyResources(numBeamDiameter, "numBeamDiameter");
            numBeamDiameter.Name = "numBeamDiameter";
            numBeamDiameter.Unit = null;
            // 
            // numMeasurementPositionCount
            // 
            resources.ApplyResources(numMeasurementPositionCount, "numMeasurementPositionCount");
            numMeasurementPositionCount.Maximum = new decimal(new int[] { 12, 0, 0, 0 });
            numMeasurementPositionCount.Minimum = new decimal(new int[] { 3, 0, 0, 0 });
            numMeasurementPositionCount.Name = "numMeasurementPositionCount";
            numMeasurementPositionCount.Value = new decimal(new int[] { 3, 0, 0, 0 });
            numMeasurementPositionCount.ValueChanged += label7_TextChanged;
            // 
            // label7
            // 
            resources.ApplyResources(label7, "label7");
            label7.Name = "label7";
            // 
            // chkEnableDialHeight
            // 
            resources.ApplyResources(chkEnableDialHeight, "chkEnableDialHeight");
            chkEnableDialHeight.Name = "chkEnableDialHeight";
            chkEnableDialHeight.UseVisualStyleBackColor = true;
            chkEnableDialHeight.CheckedChanged += chkEnableStrategy2_CheckedChanged;
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
            tableLayoutPanel2.Controls.Add(_label1, 0, 0);
            tableLayoutPanel2.Controls.Add(label1, 0, 1);
            tableLayoutPanel2.Controls.Add(tableLayoutPanel3, 0, 6);
            tableLayoutPanel2.Controls.Add(tableLayoutPanel4, 0, 3);
            tableLayoutPanel2.Controls.Add(label2, 0, 2);
            tableLayoutPanel2.Controls.Add(chkEnableDialHeight, 0, 4);
            tableLayoutPanel2.Controls.Add(tableLayoutPanel5, 0, 5);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(tableLayoutPanel3, "tableLayoutPanel3");
            tableLayoutPanel3.Controls.Add(label12, 0, 0);
            tableLayoutPanel3.Controls.Add(numDialHeight, 1, 0);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // tableLayoutPanel4
            // 
            resources.ApplyResources(tableLayoutPanel4, "tableLayoutPanel4");
            tableLayoutPanel4.Controls.Add(label13, 0, 0);
            tableLayoutPanel4.Controls.Add(numBeamDiameter, 1, 0);
            tableLayoutPanel4.Name = "tableLayoutPanel4";
            // 
            // tableLayoutPanel5
            // 
            resources.ApplyResources(tableLayoutPanel5, "tableLayoutPanel5");
            tableLayoutPanel5.Controls.Add(label7, 0, 0);
            tableLayoutPanel5.Controls.Add(numMeasurementPositionCount, 1, 0);
            tableLayoutPanel5.Name = "tableLayoutPanel5";
            // 
            // NutPlacementConfigStage
            // 
            Controls.Add(tableLayoutPanel2);
            Name = "NutPlacementConfigStage";
            Controls.SetChildIndex(tableLayoutPanel2, 0);
            Controls.SetChildIndex(Description, 0);
            ((System.ComponentModel.ISupportInitialize)numDialHeight).EndInit();
            ((System.ComponentModel.ISupportInitialize)numBeamDiameter).EndInit();
            ((System.ComponentModel.ISupportInitialize)numMeasurementPositionCount).EndInit();
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            tableLayoutPanel3.ResumeLayout(false);
            tableLayoutPanel3.PerformLayout();
            tableLayoutPanel4.ResumeLayout(false);
            tableLayoutPanel4.PerformLayout();
            tableLayoutPanel5.ResumeLayout(false);
            tableLayoutPanel5.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
