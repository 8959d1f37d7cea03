namespace NoiseVibrationHarshness.Gui
{
    partial class FftOptions
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblWindow = new System.Windows.Forms.Label();
            this.cmbWindow = new System.Windows.Forms.ComboBox();
            this.groupSpectrum = new System.Windows.Forms.GroupBox();
            this.lblHigherAccuracy = new System.Windows.Forms.Label();
            this.lblFasterResponse = new System.Windows.Forms.Label();
            this.trackScanTime = new System.Windows.Forms.TrackBar();
            this.lblLowerSeparator = new System.Windows.Forms.Label();
            this.lblUpperSeparator = new System.Windows.Forms.Label();
            this.lblFFTCount = new System.Windows.Forms.Label();
            this.cmbFFTCount = new System.Windows.Forms.ComboBox();
            this.groupSpectrum.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackScanTime)).BeginInit();
            this.SuspendLayout();
            // 
            // lblWindow
            // 
            this.lblWindow.AutoSize = true;
            this.lblWindow.Location = new System.Drawing.Point(20, 28);
            this.lblWindow.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblWindow.Name = "lblWindow";
            this.lblWindow.Size = new System.Drawing.Size(60, 17);
            this.lblWindow.TabIndex = 2;
            // 
            // cmbWindow
            // 
            this.cmbWindow.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbWindow.FormattingEnabled = true;
            this.cmbWindow.Location = new System.Drawing.Point(24, 50);
            this.cmbWindow.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cmbWindow.Name = "cmbWindow";
            this.cmbWindow.Size = new System.Drawing.Size(160, 24);
            this.cmbWindow.TabIndex = 3;
            this.cmbWindow.SelectedIndexChanged += new System.EventHandler(this.cmbWindow_SelectedIndexChanged);
            // 
            // groupSpectrum
            // 
            this.groupSpectrum.Controls.Add(this.lblHigherAccuracy);
            this.groupSpectrum.Controls.Add(this.lblFasterResponse);
            this.groupSpectrum.Controls.Add(this.trackScanTime);
            this.groupSpectrum.Controls.Add(this.lblLowerSeparator);
            this.groupSpectrum.Controls.Add(this.lblUpperSeparator);
            this.groupSpectrum.Controls.Add(this.lblFFTCount);
            this.groupSpectrum.Controls.Add(this.cmbFFTCount);
            this.groupSpectrum.Controls.Add(this.lblWindow);
            this.groupSpectrum.Controls.Add(this.cmbWindow);
            this.groupSpectrum.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupSpectrum.Location = new System.Drawing.Point(0, 0);
            this.groupSpectrum.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupSpectrum.Name = "groupSpectrum";
            this.groupSpectrum.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupSpectrum.Size = new System.Drawing.Size(444, 200);
            this.groupSpectrum.TabIndex = 0;
            this.groupSpectrum.TabStop = false;
            // 
            // lblHigherAccuracy
            // 
            this.lblHigherAccuracy.AutoSize = true;
            this.lblHigherAccuracy.Location = new System.Drawing.Point(320, 172);
            this.lblHigherAccuracy.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblHigherAccuracy.Name = "lblHigherAccuracy";
            this.lblHigherAccuracy.Size = new System.Drawing.Size(104, 17);
            this.lblHigherAccuracy.TabIndex = 2;
            // 
            // lblFasterResponse
            // 
            this.lblFasterResponse.AutoSize = true;
            this.lblFasterResponse.Location = new System.Drawing.Point(20, 172);
            this.lblFasterResponse.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblFasterResponse.Name = "lblFasterResponse";
            this.lblFasterResponse.Size = new System.Drawing.Size(118, 17);
            this.lblFasterResponse.TabIndex = 2;
            // 
            // trackScanTime
            // 
            this.trackScanTime.LargeChange = 1;
            this.trackScanTime.Location = new System.Drawing.Point(20, 100);
            this.trackScanTime.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.trackScanTime.Maximum = 4;
            this.trackScanTime.Name = "trackScanTime";
            this.trackScanTime.Size = new System.Drawing.Size(404, 56);
            this.trackScanTime.TabIndex = 4;
            this.trackScanTime.Value = 1;
            this.trackScanTime.ValueChanged += new System.EventHandler(this.trackScanTime_ValueChanged);
            // 
            // lblLowerSeparator
            // 
            this.lblLowerSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblLowerSeparator.Location = new System.Drawing.Point(12, 164);
            this.lblLowerSeparator.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblLowerSeparator.MaximumSize = new System.Drawing.Size(420, 2);
            this.lblLowerSeparator.MinimumSize = new System.Drawing.Size(420, 2);
            this.lblLowerSeparator.Name = "lblLowerSeparator";
            this.lblLowerSeparator.Size = new System.Drawing.Size(420, 2);
            this.lblLowerSeparator.TabIndex = 6;
            // 
            // lblUpperSeparator
            // 
            this.lblUpperSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblUpperSeparator.Location = new System.Drawing.Point(12, 88);
            this.lblUpperSeparator.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblUpperSeparator.MaximumSize = new System.Drawing.Size(420, 2);
            this.lblUpperSeparator.MinimumSize = new System.Drawing.Size(420, 2);
            this.lblUpperSeparator.Name = "lblUpperSeparator";
            this.lblUpperSeparator.Size = new System.Drawing.Size(420, 2);
            this.lblUpperSeparator.TabIndex = 6;
            // 
            // lblFFTCount
            // 
            this.lblFFTCount.AutoSize = true;
            this.lblFFTCount.Location = new System.Drawing.Point(236, 28);
            this.lblFFTCount.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblFFTCount.Name = "lblFFTCount";
            this.lblFFTCount.Size = new System.Drawing.Size(104, 17);
            this.lblFFTCount.TabIndex = 0;
            // 
            // cmbFFTCount
            // 
            this.cmbFFTCount.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFFTCount.FormattingEnabled = true;
            this.cmbFFTCount.Location = new System.Drawing.Point(240, 50);
            this.cmbFFTCount.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cmbFFTCount.Name = "cmbFFTCount";
            this.cmbFFTCount.Size = new System.Drawing.Size(160, 24);
            this.cmbFFTCount.TabIndex = 1;
            this.cmbFFTCount.SelectedIndexChanged += new System.EventHandler(this.cmbFFTCount_SelectedIndexChanged);
            // 
            // FftOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupSpectrum);
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Name = "FftOptions";
            this.Size = new System.Drawing.Size(444, 200);
            this.groupSpectrum.ResumeLayout(false);
            this.groupSpectrum.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackScanTime)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label lblWindow;
        private System.Windows.Forms.ComboBox cmbWindow;
        private System.Windows.Forms.GroupBox groupSpectrum;
        private System.Windows.Forms.Label lblFFTCount;
        private System.Windows.Forms.ComboBox cmbFFTCount;
        private System.Windows.Forms.Label lblUpperSeparator;
        private System.Windows.Forms.Label lblHigherAccuracy;
        private System.Windows.Forms.Label lblFasterResponse;
        private System.Windows.Forms.TrackBar trackScanTime;
        private System.Windows.Forms.Label lblLowerSeparator;
    }
}
