namespace PropshaftBalancing.Wizard.Stages
{
    partial class OptoConnectStage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label lblStep1Explanation;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.Label lblstep1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;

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
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(OptoConnectStage));
            lblStep1Explanation = new System.Windows.Forms.Label();
            lblstep1 = new System.Windows.Forms.Label();
            pictureBox2 = new System.Windows.Forms.PictureBox();
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)pictureBox2).BeginInit();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // lblStep1Explanation
            // 
            resources.ApplyResources(lblStep1Explanation, "lblStep1Explanation");
            lblStep1Explanation.Name = "lblStep1Explanation";
            // 
            // lblstep1
            // 
            resources.ApplyResources(lblstep1, "lblstep1");
            lblstep1.Name = "lblstep1";
            // 
            // pictureBox2
            // 
            resources.ApplyResources(pictureBox2, "pictureBox2");
            pictureBox2.Image = Properties.Resources.Optocoupler;
            pictureBox2.Name = "pictureBox2";
            pictureBox2.TabStop = false;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(lblstep1, 0, 0);
            tableLayoutPanel1.Controls.Add(pictureBox2, 0, 1);
            tableLayoutPanel1.Controls.Add(lblStep1Explanation, 0, 6);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // OptoConnectStage
            // 
            Controls.Add(tableLayoutPanel1);
            Name = "OptoConnectStage";
            Controls.SetChildIndex(tableLayoutPanel1, 0);
            Controls.SetChildIndex(Description, 0);
            ((System.ComponentModel.ISupportInitialize)pictureBox2).EndInit();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
