namespace NoiseVibrationHarshness.Gui
{
    partial class SoundControl
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            buttonPlay = new System.Windows.Forms.Button();
            buttonLoad = new System.Windows.Forms.Button();
            groupBox = new System.Windows.Forms.GroupBox();
            textFile = new System.Windows.Forms.TextBox();
            labelF = new System.Windows.Forms.Label();
            textSampleRate = new System.Windows.Forms.TextBox();
            labelS = new System.Windows.Forms.Label();
            textChannels = new System.Windows.Forms.TextBox();
            label2 = new System.Windows.Forms.Label();
            textLength = new System.Windows.Forms.TextBox();
            labelT = new System.Windows.Forms.Label();
            buttonCreate = new System.Windows.Forms.Button();
            groupBox.SuspendLayout();
            SuspendLayout();
            // 
            // buttonPlay
            // 
            buttonPlay.Location = new System.Drawing.Point(166, 215);
            buttonPlay.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            buttonPlay.Name = "buttonPlay";
            buttonPlay.Size = new System.Drawing.Size(140, 35);
            buttonPlay.TabIndex = 1;
            buttonPlay.Text = "Play";
            buttonPlay.UseVisualStyleBackColor = true;
            buttonPlay.Click += new System.EventHandler(ButtonPlayClick);
            // 
            // buttonLoad
            // 
            buttonLoad.Location = new System.Drawing.Point(12, 215);
            buttonLoad.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            buttonLoad.Name = "buttonLoad";
            buttonLoad.Size = new System.Drawing.Size(140, 35);
            buttonLoad.TabIndex = 0;
            buttonLoad.Text = "Load";
            buttonLoad.UseVisualStyleBackColor = true;
            buttonLoad.Click += new System.EventHandler(buttonLoad_Click);
            // 
            // groupBox
            // 
            groupBox.Controls.Add(textFile);
            groupBox.Controls.Add(labelF);
            groupBox.Controls.Add(textSampleRate);
            groupBox.Controls.Add(labelS);
            groupBox.Controls.Add(textChannels);
            groupBox.Controls.Add(label2);
            groupBox.Controls.Add(textLength);
            groupBox.Controls.Add(labelT);
            groupBox.Location = new System.Drawing.Point(12, 4);
            groupBox.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            groupBox.Name = "groupBox";
            groupBox.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            groupBox.Size = new System.Drawing.Size(460, 200);
            groupBox.TabIndex = 3;
            groupBox.TabStop = false;
            groupBox.Text = "Sound Properties";
            // 
            // textFile
            // 
            textFile.Location = new System.Drawing.Point(140, 28);
            textFile.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            textFile.Name = "textFile";
            textFile.ReadOnly = true;
            textFile.Size = new System.Drawing.Size(310, 27);
            textFile.TabIndex = 1;
            // 
            // labelF
            // 
            labelF.AutoSize = true;
            labelF.Location = new System.Drawing.Point(8, 32);
            labelF.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            labelF.Name = "labelF";
            labelF.Size = new System.Drawing.Size(70, 20);
            labelF.TabIndex = 0;
            labelF.Text = "File";
            // 
            // textSampleRate
            // 
            textSampleRate.Location = new System.Drawing.Point(140, 148);
            textSampleRate.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            textSampleRate.Name = "textSampleRate";
            textSampleRate.ReadOnly = true;
            textSampleRate.Size = new System.Drawing.Size(310, 27);
            textSampleRate.TabIndex = 7;
            // 
            // labelS
            // 
            labelS.AutoSize = true;
            labelS.Location = new System.Drawing.Point(8, 152);
            labelS.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            labelS.Name = "labelS";
            labelS.Size = new System.Drawing.Size(100, 20);
            labelS.TabIndex = 6;
            labelS.Text = "Sample Rate";
            // 
            // textChannels
            // 
            textChannels.Location = new System.Drawing.Point(140, 68);
            textChannels.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            textChannels.Name = "textChannels";
            textChannels.ReadOnly = true;
            textChannels.Size = new System.Drawing.Size(310, 27);
            textChannels.TabIndex = 3;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(8, 72);
            label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(70, 20);
            label2.TabIndex = 2;
            label2.Text = "Channels";
            // 
            // textLength
            // 
            textLength.Location = new System.Drawing.Point(140, 108);
            textLength.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            textLength.Name = "textLength";
            textLength.ReadOnly = true;
            textLength.Size = new System.Drawing.Size(310, 27);
            textLength.TabIndex = 5;
            // 
            // labelT
            // 
            labelT.AutoSize = true;
            labelT.Location = new System.Drawing.Point(8, 112);
            labelT.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            labelT.Name = "labelT";
            labelT.Size = new System.Drawing.Size(60, 20);
            labelT.TabIndex = 4;
            labelT.Text = "Length";
            // 
            // buttonCreate
            // 
            buttonCreate.Location = new System.Drawing.Point(320, 215);
            buttonCreate.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            buttonCreate.Name = "buttonCreate";
            buttonCreate.Size = new System.Drawing.Size(152, 35);
            buttonCreate.TabIndex = 2;
            buttonCreate.Text = "Create Signal";
            buttonCreate.UseVisualStyleBackColor = true;
            buttonCreate.Click += new System.EventHandler(ButtonCreateClick);
            // 
            // SoundControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(buttonCreate);
            Controls.Add(groupBox);
            Controls.Add(buttonLoad);
            Controls.Add(buttonPlay);
            Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            Name = "SoundControl";
            Size = new System.Drawing.Size(484, 262);
            groupBox.ResumeLayout(false);
            groupBox.PerformLayout();
            ResumeLayout(false);
        }

        private System.Windows.Forms.Button buttonPlay;
        private System.Windows.Forms.Button buttonLoad;
        private System.Windows.Forms.GroupBox groupBox;
        private System.Windows.Forms.TextBox textChannels;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textLength;
        private System.Windows.Forms.Label labelT;
        private System.Windows.Forms.TextBox textSampleRate;
        private System.Windows.Forms.Label labelS;
        private System.Windows.Forms.Button buttonCreate;
        private System.Windows.Forms.TextBox textFile;
        private System.Windows.Forms.Label labelF;
    }
}
