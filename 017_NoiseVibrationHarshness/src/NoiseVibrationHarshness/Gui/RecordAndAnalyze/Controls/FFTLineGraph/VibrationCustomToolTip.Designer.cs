namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls.FFTLineGraph
{
    partial class VibrationCustomToolTip
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            label_Heading = new System.Windows.Forms.Label();
            label_InformationLine = new System.Windows.Forms.Label();
            linkLabel_More = new System.Windows.Forms.LinkLabel();
            panel1 = new System.Windows.Forms.Panel();
            tableLayoutPanel1.SuspendLayout();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.AutoSize = true;
            tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            tableLayoutPanel1.ColumnCount = 1;
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(label_Heading, 0, 0);
            tableLayoutPanel1.Controls.Add(label_InformationLine, 0, 1);
            tableLayoutPanel1.Controls.Add(linkLabel_More, 0, 2);
            tableLayoutPanel1.Location = new System.Drawing.Point(1, 1);
            tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(1);
            tableLayoutPanel1.MaximumSize = new System.Drawing.Size(194, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            tableLayoutPanel1.RowCount = 3;
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel1.Size = new System.Drawing.Size(157, 225);
            tableLayoutPanel1.TabIndex = 0;
            // 
            // label_Heading
            // 
            label_Heading.AutoSize = true;
            label_Heading.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold);
            label_Heading.Location = new System.Drawing.Point(3, 6);
            label_Heading.Margin = new System.Windows.Forms.Padding(4, 1, 4, 2);
            label_Heading.Name = "label_Heading";
            label_Heading.Size = new System.Drawing.Size(0, 17);
            label_Heading.TabIndex = 0;
            // 
            // label_InformationLine
            // 
            label_InformationLine.AutoSize = true;
            label_InformationLine.Location = new System.Drawing.Point(3, 32);
            label_InformationLine.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            label_InformationLine.Name = "label_InformationLine";
            label_InformationLine.Size = new System.Drawing.Size(0, 13);
            label_InformationLine.TabIndex = 1;
            // 
            // linkLabel_More
            // 
            linkLabel_More.AutoSize = true;
            linkLabel_More.Location = new System.Drawing.Point(3, 197);
            linkLabel_More.Margin = new System.Windows.Forms.Padding(4, 2, 4, 2);
            linkLabel_More.Name = "linkLabel_More";
            linkLabel_More.Size = new System.Drawing.Size(0, 13);
            linkLabel_More.TabIndex = 2;
            // 
            // panel1
            // 
            panel1.AutoSize = true;
            panel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            panel1.Controls.Add(tableLayoutPanel1);
            panel1.Location = new System.Drawing.Point(0, 0);
            panel1.Margin = new System.Windows.Forms.Padding(0);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(193, 42);
            panel1.TabIndex = 1;
            // 
            // VibrationCustomToolTip
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(11F, 9F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            AutoSize = true;
            AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            ClientSize = new System.Drawing.Size(166, 534);
            ControlBox = false;
            Controls.Add(panel1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            Name = "VibrationCustomToolTip";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            Text = "VibrationCustomToolTip";
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label label_Heading;
        private System.Windows.Forms.Label label_InformationLine;
        private System.Windows.Forms.LinkLabel linkLabel_More;
        private System.Windows.Forms.Panel panel1;
    }
}
