namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls
{
    partial class ChannelInfoItem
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelChannelInfo = new System.Windows.Forms.Label();
            this.labelOrientation = new System.Windows.Forms.Label();
            this.labelLocation = new System.Windows.Forms.Label();
            this.labelNotes = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelChannelInfo
            // 
            this.labelChannelInfo.AutoSize = true;
            this.labelChannelInfo.Location = new System.Drawing.Point(4, 131);
            this.labelChannelInfo.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelChannelInfo.Name = "labelChannelInfo";
            this.labelChannelInfo.Size = new System.Drawing.Size(221, 46);
            this.labelChannelInfo.TabIndex = 0;
            this.labelChannelInfo.Text = "Channel info";
            // 
            // labelOrientation
            // 
            this.labelOrientation.AutoSize = true;
            this.labelOrientation.Location = new System.Drawing.Point(4, 102);
            this.labelOrientation.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelOrientation.Name = "labelOrientation";
            this.labelOrientation.Size = new System.Drawing.Size(275, 46);
            this.labelOrientation.TabIndex = 1;
            this.labelOrientation.Text = "Orientation";
            // 
            // labelLocation
            // 
            this.labelLocation.AutoSize = true;
            this.labelLocation.Location = new System.Drawing.Point(4, 124);
            this.labelLocation.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelLocation.Name = "labelLocation";
            this.labelLocation.Size = new System.Drawing.Size(170, 46);
            this.labelLocation.TabIndex = 2;
            this.labelLocation.Text = "Location";
            // 
            // labelNotes
            // 
            this.labelNotes.AutoSize = true;
            this.labelNotes.Location = new System.Drawing.Point(4, 339);
            this.labelNotes.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelNotes.MaximumSize = new System.Drawing.Size(585, 0);
            this.labelNotes.Name = "labelNotes";
            this.labelNotes.Size = new System.Drawing.Size(81, 46);
            this.labelNotes.TabIndex = 6;
            this.labelNotes.Text = "Notes";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(4, 133);
            this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(0, 46);
            this.label3.TabIndex = 4;
            // 
            // ChannelInfoItem
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(42F, 95F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowOnly;
            this.Controls.Add(this.label3);
            this.Controls.Add(this.labelNotes);
            this.Controls.Add(this.labelLocation);
            this.Controls.Add(this.labelOrientation);
            this.Controls.Add(this.labelChannelInfo);
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Name = "ChannelInfoItem";
            this.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Size = new System.Drawing.Size(552, 586);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelChannelInfo;
        private System.Windows.Forms.Label labelOrientation;
        private System.Windows.Forms.Label labelLocation;
        private System.Windows.Forms.Label labelNotes;
        private System.Windows.Forms.Label label3;
    }
}
