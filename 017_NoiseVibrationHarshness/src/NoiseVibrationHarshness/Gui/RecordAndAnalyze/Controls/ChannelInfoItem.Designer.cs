namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls;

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
		labelInfo = new System.Windows.Forms.Label();
		labelLocation = new System.Windows.Forms.Label();
		labelOrientation = new System.Windows.Forms.Label();
		labelNotes = new System.Windows.Forms.Label();
		labelHeader = new System.Windows.Forms.Label();
		SuspendLayout();
		// 
		// labelInfo
		// 
		labelInfo.AutoSize = true;
		labelInfo.Location = new System.Drawing.Point(46, 131);
		labelInfo.Margin = new System.Windows.Forms.Padding(53, 0, 53, 0);
		labelInfo.Name = "labelInfo";
		labelInfo.Size = new System.Drawing.Size(219, 229);
		labelInfo.TabIndex = 0;
		labelInfo.Text = "Info";
		// 
		// labelLocation
		// 
		labelLocation.AutoSize = true;
		labelLocation.Location = new System.Drawing.Point(46, 124);
		labelLocation.Margin = new System.Windows.Forms.Padding(53, 0, 53, 0);
		labelLocation.Name = "labelLocation";
		labelLocation.Size = new System.Drawing.Size(167, 229);
		labelLocation.TabIndex = 5;
		labelLocation.Text = "Location";
		// 
		// labelOrientation
		// 
		labelOrientation.AutoSize = true;
		labelOrientation.Location = new System.Drawing.Point(46, 103);
		labelOrientation.Margin = new System.Windows.Forms.Padding(53, 0, 53, 0);
		labelOrientation.Name = "labelOrientation";
		labelOrientation.Size = new System.Drawing.Size(271, 229);
		labelOrientation.TabIndex = 1;
		labelOrientation.Text = "Orientation";
		// 
		// labelNotes
		// 
		labelNotes.AutoSize = true;
		labelNotes.Location = new System.Drawing.Point(46, 337);
		labelNotes.Margin = new System.Windows.Forms.Padding(53, 0, 53, 0);
		labelNotes.MaximumSize = new System.Drawing.Size(510, 0);
		labelNotes.Name = "labelNotes";
		labelNotes.Size = new System.Drawing.Size(81, 229);
		labelNotes.TabIndex = 6;
		labelNotes.Text = "Notes";
		// 
		// labelHeader
		// 
		labelHeader.AutoSize = true;
		labelHeader.Location = new System.Drawing.Point(46, 29);
		labelHeader.Margin = new System.Windows.Forms.Padding(53, 0, 53, 0);
		labelHeader.Name = "labelHeader";
		labelHeader.Size = new System.Drawing.Size(0, 229);
		labelHeader.TabIndex = 4;
		// 
		// ChannelInfoItem
		// 
		AutoScaleDimensions = new System.Drawing.SizeF(52F, 52F);
		AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		AutoSize = true;
		AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
		Controls.Add(labelHeader);
		Controls.Add(labelNotes);
		Controls.Add(labelLocation);
		Controls.Add(labelOrientation);
		Controls.Add(labelInfo);
		Margin = new System.Windows.Forms.Padding(53);
		Name = "ChannelInfoItem";
		Padding = new System.Windows.Forms.Padding(53);
		Size = new System.Drawing.Size(511, 512);
		ResumeLayout(false);
		PerformLayout();
	}

	#endregion

	private System.Windows.Forms.Label labelInfo;
	private System.Windows.Forms.Label labelOrientation;
	private System.Windows.Forms.Label labelLocation;
	private System.Windows.Forms.Label labelNotes;
	private System.Windows.Forms.Label labelHeader;
}
