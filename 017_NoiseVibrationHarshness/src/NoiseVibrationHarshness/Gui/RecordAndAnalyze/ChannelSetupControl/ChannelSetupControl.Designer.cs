using System.ComponentModel;
using NoiseVibrationHarshness.Gui.ChannelSetup;
using Velbebex.Windows.Forms;
using System.Windows.Forms;
using System.Drawing;

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze
{
	partial class ChannelSetupControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private IContainer components = null!;

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ChannelSetupControl));
			comboBoxMode = new CancelableComboBox();
			labelMode = new Label();
			numericUpDownNumberOfInterfaces = new CancelableNumericUpDown();
			labelInterfaces = new Label();
			tableLayoutPanel = new TableLayoutPanel();
			nvhBoxContainer = new NVHBoxContainer();
			((System.ComponentModel.ISupportInitialize)numericUpDownNumberOfInterfaces).BeginInit();
			tableLayoutPanel.SuspendLayout();
			SuspendLayout();
			// 
			// comboBoxMode
			// 
			comboBoxMode.Anchor = AnchorStyles.Left;
			comboBoxMode.DisplayMember = "Text";
			comboBoxMode.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBoxMode.FormattingEnabled = true;
			comboBoxMode.Location = new Point(24, 3);
			comboBoxMode.Name = "comboBoxMode";
			comboBoxMode.Size = new Size(309, 158);
			comboBoxMode.TabIndex = 61;
			comboBoxMode.UserIndexChangeConfirmation += comboBoxMode_UserIndexChangeConfirmation;
			comboBoxMode.SelectedIndexChanged += comboBoxMode_SelectedIndexChanged;
			// 
			// numericUpDownNumberOfInterfaces
			// 
			numericUpDownNumberOfInterfaces.Anchor = AnchorStyles.Left;
			numericUpDownNumberOfInterfaces.Location = new Point(603, 3);
			numericUpDownNumberOfInterfaces.Maximum = new decimal(new int[] { 45, 0, 0, 0 });
			numericUpDownNumberOfInterfaces.Minimum = new decimal(new int[] { 2, 0, 0, 0 });
			numericUpDownNumberOfInterfaces.Name = "numericUpDownNumberOfInterfaces";
			numericUpDownNumberOfInterfaces.Size = new Size(133, 27);
			numericUpDownNumberOfInterfaces.TabIndex = 157;
			numericUpDownNumberOfInterfaces.UserValueChangeConfirmation += numericUpDownNumberOfInterfaces_UserValueChangeConfirmation;
			numericUpDownNumberOfInterfaces.Value = new decimal(new int[] { 2, 0, 0, 0 });
			numericUpDownNumberOfInterfaces.ValueChanged += OnNumberOfInterfacesChange;
			// 
			// labelInterfaces
			// 
			labelInterfaces.Anchor = AnchorStyles.Left;
			labelInterfaces.AutoSize = true;
			labelInterfaces.ImeMode = ImeMode.NoControl;
			labelInterfaces.Location = new Point(144, 53);
			labelInterfaces.Name = "labelInterfaces";
			labelInterfaces.Size = new Size(340, 131);
			labelInterfaces.TabIndex = 92;
			labelInterfaces.Text = "LABELINTERFACES TEXT";
			// 
			// labelMode
			// 
			labelMode.Anchor = AnchorStyles.Left;
			labelMode.AutoSize = true;
			labelMode.ImeMode = ImeMode.NoControl;
			labelMode.Location = new Point(3, 53);
			labelMode.Name = "labelMode";
			labelMode.Size = new Size(165, 131);
			labelMode.TabIndex = 54;
			labelMode.Text = "LABELMODE TEXT";
			// 
			// nvhBoxContainer
			// 
			nvhBoxContainer.AutoSize = true;
			nvhBoxContainer.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			nvhBoxContainer.Location = new Point(159, 11);
			nvhBoxContainer.Margin = new Padding(0, 0, 159, 0);
			nvhBoxContainer.Name = "nvhBoxContainer";
			nvhBoxContainer.Size = new Size(3, 3);
			nvhBoxContainer.TabIndex = 45;
			// 
			// tableLayoutPanel
			// 
			tableLayoutPanel.AutoSize = true;
			tableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			tableLayoutPanel.ColumnCount = 4;
			tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel.Controls.Add(labelMode, 0, 0);
			tableLayoutPanel.Controls.Add(comboBoxMode, 1, 0);
			tableLayoutPanel.Controls.Add(labelInterfaces, 2, 0);
			tableLayoutPanel.Controls.Add(numericUpDownNumberOfInterfaces, 3, 0);
			tableLayoutPanel.Location = new Point(0, 0);
			tableLayoutPanel.Name = "tableLayoutPanel";
			tableLayoutPanel.RowCount = 1;
			tableLayoutPanel.RowStyles.Add(new RowStyle());
			tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 100F));
			tableLayoutPanel.Size = new Size(430, 228);
			tableLayoutPanel.TabIndex = 41;
			// 
			// NvhBoxControl
			// 
			AutoScaleDimensions = new SizeF(9F, 20F);
			AutoScaleMode = AutoScaleMode.Font;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			Controls.Add(tableLayoutPanel);
			Controls.Add(nvhBoxContainer);
			Name = "NvhBoxControl";
			Size = new Size(148, 175);
			((System.ComponentModel.ISupportInitialize)numericUpDownNumberOfInterfaces).EndInit();
			tableLayoutPanel.ResumeLayout(false);
			tableLayoutPanel.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion
		private TableLayoutPanel tableLayoutPanel;
		private CancelableComboBox comboBoxMode;
		private Label labelMode;
		private Label labelInterfaces;
		private CancelableNumericUpDown numericUpDownNumberOfInterfaces;
		private NVHBoxContainer nvhBoxContainer;
	}
}
