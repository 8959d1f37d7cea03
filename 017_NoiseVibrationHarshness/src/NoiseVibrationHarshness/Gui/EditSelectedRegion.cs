/*
 * A dialog for editing an RPM value and a road speed value, each paired with a checkbox that turns
 * its number box on or off. The public constructor first runs the protected one, which builds the
 * controls, sets the ranges and swaps the designer texts for resource strings. It then loads the
 * caller's values. After the dialog closes with OK or Cancel, the caller reads the checkbox states
 * and the two values through the read-only properties.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NoiseVibrationHarshness.Properties;

namespace NoiseVibrationHarshness.Gui
{
    public partial class EditSelectedRegion : Form
    {
        private IContainer components;

        private Button buttonCancel;

        private Button buttonOK;

        private TableLayoutPanel panelMain;

        private NumericUpDown numberMachineRpm;

        private NumericUpDown numberRoadSpeed;

        private TableLayoutPanel tableLayoutPanel1;

        private TableLayoutPanel tableLayoutPanel2;

        private CheckBox checkHasRoadSpeed;

        private CheckBox checkHasRpm;

        public EditSelectedRegion(double rpm, double roadSpeed) : this()
        {
            // This runs after the ranges are set. NumericUpDown rejects values outside
            // Minimum..Maximum, so an rpm of 12000 or a negative road speed throws here.
            this.numberMachineRpm.Value = (decimal)rpm;
            this.numberRoadSpeed.Value = (decimal)roadSpeed;
        }

        protected EditSelectedRegion()
        {
            this.InitializeComponent();
            // This overrides the NumericUpDown default range of 0..100. Without it, an rpm of 3000
            // would be rejected.
            this.numberMachineRpm.Minimum = decimal.Zero;
            this.numberMachineRpm.Maximum = new decimal(10000);
            this.numberRoadSpeed.Minimum = decimal.Zero;
            this.numberRoadSpeed.Maximum = new decimal(300);
            // This must follow InitializeComponent so the resource texts replace the hard-coded
            // designer texts.
            this.EditSelectedRegion_Load();
        }

        public bool HasRpm
        {
            get
            {
                return this.checkHasRpm.Checked;
            }
        }

        public bool HasRoadSpeed
        {
            get
            {
                return this.checkHasRoadSpeed.Checked;
            }
        }

        public double Rpm
        {
            get
            {
                // This returns the box's value whether or not HasRpm is true.
                return (double)this.numberMachineRpm.Value;
            }
        }

        public double RoadSpeed
        {
            get
            {
                return (double)this.numberRoadSpeed.Value;
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            base.DialogResult = DialogResult.OK;
            base.Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            base.DialogResult = DialogResult.Cancel;
            base.Close();
        }

        private void checkHasRpm_CheckedChanged(object sender, EventArgs e)
        {
            // Both checkboxes start checked, so both boxes start enabled. This only reacts to
            // later toggles.
            this.numberMachineRpm.Enabled = this.checkHasRpm.Checked;
        }

        private void checkHasRoadSpeed_CheckedChanged(object sender, EventArgs e)
        {
            this.numberRoadSpeed.Enabled = this.checkHasRoadSpeed.Checked;
        }

        private void EditSelectedRegion_Load()
        {
            this.buttonOK.Text = Resources.EditSelectedRegion_OK;
            this.buttonCancel.Text = Resources.EditSelectedRegion_Cancel;
            this.Text = Resources.EditSelectedRegion_EditValues;
            this.checkHasRpm.Text = Resources.EditSelectedRegion_RPM;
            this.checkHasRoadSpeed.Text = Resources.EditSelectedRegion_RoadSpeed;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.panelMain = new TableLayoutPanel();
            this.numberMachineRpm = new NumericUpDown();
            this.numberRoadSpeed = new NumericUpDown();
            this.checkHasRoadSpeed = new CheckBox();
            this.checkHasRpm = new CheckBox();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.panelMain.SuspendLayout();
            this.numberMachineRpm.BeginInit();
            this.numberRoadSpeed.BeginInit();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            base.SuspendLayout();
            this.buttonOK.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            this.buttonOK.AutoSize = true;
            this.buttonOK.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.buttonOK.Location = new Point(4, 4);
            this.buttonOK.Margin = new Padding(4);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(130, 169);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.buttonCancel.Location = new Point(208, 4);
            this.buttonCancel.Margin = new Padding(4);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(281, 169);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            this.panelMain.AutoSize = true;
            this.panelMain.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.panelMain.ColumnCount = 2;
            this.panelMain.ColumnStyles.Add(new ColumnStyle());
            this.panelMain.ColumnStyles.Add(new ColumnStyle());
            this.panelMain.Controls.Add(this.numberMachineRpm, 1, 0);
            this.panelMain.Controls.Add(this.numberRoadSpeed, 1, 1);
            this.panelMain.Controls.Add(this.checkHasRoadSpeed, 0, 1);
            this.panelMain.Controls.Add(this.checkHasRpm, 0, 0);
            this.panelMain.Location = new Point(22, 41);
            this.panelMain.Margin = new Padding(4);
            this.panelMain.Name = "panelMain";
            this.panelMain.Padding = new Padding(4);
            this.panelMain.RowCount = 3;
            this.panelMain.RowStyles.Add(new RowStyle());
            this.panelMain.RowStyles.Add(new RowStyle());
            this.panelMain.RowStyles.Add(new RowStyle());
            this.panelMain.Size = new Size(437, 280);
            this.panelMain.TabIndex = 2;
            this.numberMachineRpm.Anchor = AnchorStyles.Left;
            this.numberMachineRpm.Location = new Point(438, 54);
            this.numberMachineRpm.Margin = new Padding(4);
            this.numberMachineRpm.Name = "numberMachineRpm";
            this.numberMachineRpm.Size = new Size(203, 32);
            this.numberMachineRpm.TabIndex = 2;
            this.numberRoadSpeed.Anchor = AnchorStyles.Left;
            this.numberRoadSpeed.Location = new Point(438, 251);
            this.numberRoadSpeed.Margin = new Padding(4);
            this.numberRoadSpeed.Name = "numberRoadSpeed";
            this.numberRoadSpeed.Size = new Size(203, 32);
            this.numberRoadSpeed.TabIndex = 3;
            this.checkHasRoadSpeed.Anchor = AnchorStyles.Left;
            this.checkHasRoadSpeed.AutoSize = true;
            this.checkHasRoadSpeed.BackColor = Color.Transparent;
            this.checkHasRoadSpeed.Checked = true;
            this.checkHasRoadSpeed.CheckState = CheckState.Checked;
            this.checkHasRoadSpeed.ImeMode = ImeMode.NoControl;
            this.checkHasRoadSpeed.Location = new Point(54, 170);
            this.checkHasRoadSpeed.Margin = new Padding(4);
            this.checkHasRoadSpeed.Name = "checkHasRoadSpeed";
            this.checkHasRoadSpeed.Size = new Size(307, 27);
            this.checkHasRoadSpeed.TabIndex = 1;
            this.checkHasRpm.Anchor = AnchorStyles.Left;
            this.checkHasRpm.AutoSize = true;
            this.checkHasRpm.BackColor = Color.Transparent;
            this.checkHasRpm.Checked = true;
            this.checkHasRpm.CheckState = CheckState.Checked;
            this.checkHasRpm.ImeMode = ImeMode.NoControl;
            this.checkHasRpm.Location = new Point(54, 61);
            this.checkHasRpm.Margin = new Padding(4);
            this.checkHasRpm.Name = "checkHasRpm";
            this.checkHasRpm.Size = new Size(281, 27);
            this.checkHasRpm.TabIndex = 0;
            this.checkHasRpm.Text = "Filter by RPM";
            this.checkHasRpm.UseVisualStyleBackColor = false;
            this.checkHasRpm.CheckedChanged += new EventHandler(this.checkHasRpm_CheckedChanged);
            this.checkHasRoadSpeed.Text = "Filter by Road Speed";
            this.checkHasRoadSpeed.UseVisualStyleBackColor = false;
            this.checkHasRoadSpeed.CheckedChanged += new EventHandler(this.checkHasRoadSpeed_CheckedChanged);
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.panelMain, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 1);
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Margin = new Padding(4);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.Padding = new Padding(131, 159, 131, 159);
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.Size = new Size(440, 439);
            this.tableLayoutPanel1.TabIndex = 3;
            this.tableLayoutPanel2.Anchor = AnchorStyles.None;
            this.tableLayoutPanel2.AutoSize = true;
            this.tableLayoutPanel2.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this.buttonOK, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.buttonCancel, 1, 0);
            this.tableLayoutPanel2.Location = new Point(237, 206);
            this.tableLayoutPanel2.Margin = new Padding(4);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel2.Size = new Size(319, 165);
            this.tableLayoutPanel2.TabIndex = 4;
            base.AutoScaleDimensions = new SizeF(11f, 9f);
            base.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            base.ClientSize = new Size(440, 439);
            base.Controls.Add(this.tableLayoutPanel1);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.Margin = new Padding(4);
            base.Name = "EditSelectedRegion";
            this.Text = "Edit Values";
            this.panelMain.ResumeLayout(false);
            this.panelMain.PerformLayout();
            this.numberMachineRpm.EndInit();
            this.numberRoadSpeed.EndInit();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
