using System.Drawing;

partial class DifferentialStageView
{
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true to release managed resources.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (components != null)
            {
                components.Dispose();
            }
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
        this.components = new System.ComponentModel.Container();
        this._promptLabel = new System.Windows.Forms.Label();
        this._tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
        this._differentialRatioLabel = new System.Windows.Forms.Label();
        this._differentialRatioNumericUpDown = new System.Windows.Forms.NumericUpDown();
        this.bindingSource1 = new System.Windows.Forms.BindingSource(this.components);
        this._finalDriveRatioLabel = new System.Windows.Forms.Label();
        this._finalDriveRatioNumericUpDown = new System.Windows.Forms.NumericUpDown();
        this._1sto4thLabel = new System.Windows.Forms.Label();
        this._firstToFourthNumericUpDown = new System.Windows.Forms.NumericUpDown();
        this._5thto6thLabel = new System.Windows.Forms.Label();
        this._fifthToSixthNumericUpDown = new System.Windows.Forms.NumericUpDown();
        this._promptBeforeTachSelectionLabel = new System.Windows.Forms.Label();
        this._next_step_pressing_label = new System.Windows.Forms.Label();
        this._tableLayoutPanel.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this._differentialRatioNumericUpDown)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.bindingSource1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this._finalDriveRatioNumericUpDown)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this._firstToFourthNumericUpDown)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this._fifthToSixthNumericUpDown)).BeginInit();
        this.SuspendLayout();
        // 
        // Description
        // 
        this.Description.Text = "";
        // 
        // _promptLabel
        // 
        this._promptLabel.AutoSize = true;
        this._promptLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
        this._promptLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        this._promptLabel.Location = new System.Drawing.Point(24, 0);
        this._promptLabel.Name = "_promptLabel";
        this._promptLabel.Size = new System.Drawing.Size(304, 22);
        this._promptLabel.TabIndex = 133;
        this._promptLabel.Text = "Enter the differential ratio";
        // 
        // _tableLayoutPanel
        // 
        this._tableLayoutPanel.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this._tableLayoutPanel.AutoSize = true;
        this._tableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this._tableLayoutPanel.BackColor = System.Drawing.Color.Transparent;
        this._tableLayoutPanel.ColumnCount = 6;
        this._tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this._tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this._tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this._tableLayoutPanel.Controls.Add(this._finalDriveRatioNumericUpDown, 1, 5);
        this._tableLayoutPanel.Controls.Add(this._finalDriveRatioLabel, 0, 5);
        this._tableLayoutPanel.Controls.Add(this._differentialRatioNumericUpDown, 1, 0);
        this._tableLayoutPanel.Controls.Add(this._differentialRatioLabel, 0, 0);
        this._tableLayoutPanel.Controls.Add(this._1sto4thLabel, 5, 5);
        this._tableLayoutPanel.Controls.Add(this._firstToFourthNumericUpDown, 1, 6);
        this._tableLayoutPanel.Controls.Add(this._5thto6thLabel, 5, 6);
        this._tableLayoutPanel.Controls.Add(this._fifthToSixthNumericUpDown, 1, 1);
        this._tableLayoutPanel.Controls.Add(this._promptBeforeTachSelectionLabel, 0, 1);
        this._tableLayoutPanel.Location = new System.Drawing.Point(298, 213);
        this._tableLayoutPanel.Margin = new System.Windows.Forms.Padding(6, 175, 6, 6);
        this._tableLayoutPanel.Name = "_tableLayoutPanel";
        this._tableLayoutPanel.RowCount = 4;
        this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this._tableLayoutPanel.Size = new System.Drawing.Size(299, 83);
        this._tableLayoutPanel.TabIndex = 46;
        // 
        // _differentialRatioLabel
        // 
        this._differentialRatioLabel.AutoSize = true;
        this._differentialRatioLabel.BackColor = System.Drawing.Color.Transparent;
        this._differentialRatioLabel.Dock = System.Windows.Forms.DockStyle.Fill;
        this._differentialRatioLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
        this._differentialRatioLabel.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
        this._differentialRatioLabel.Location = new System.Drawing.Point(6, 0);
        this._differentialRatioLabel.Name = "_differentialRatioLabel";
        this._differentialRatioLabel.Size = new System.Drawing.Size(271, 153);
        this._differentialRatioLabel.TabIndex = 41;
        this._differentialRatioLabel.Text = "Differential Ratio";
        this._differentialRatioLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
        this._differentialRatioLabel.Visible = false;
        // 
        // _differentialRatioNumericUpDown
        // 
        this._differentialRatioNumericUpDown.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this._differentialRatioNumericUpDown.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.bindingSource1, "DifferentialRatio", true));
        this._differentialRatioNumericUpDown.DecimalPlaces = 5;
        this._differentialRatioNumericUpDown.Location = new System.Drawing.Point(287, 6);
        this._differentialRatioNumericUpDown.Name = "_differentialRatioNumericUpDown";
        this._differentialRatioNumericUpDown.Size = new System.Drawing.Size(300, 32);
        this._differentialRatioNumericUpDown.TabIndex = 46;
        this._differentialRatioNumericUpDown.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
        this._differentialRatioNumericUpDown.Visible = false;
        // 
        // bindingSource1
        // 
        this.bindingSource1.DataSource = typeof(NoiseVibrationHarshness.ViewModels.PowertrainEditor.Wizard.DifferentialStageViewModel);
        // 
        // _finalDriveRatioLabel
        // 
        this._finalDriveRatioLabel.AutoSize = true;
        this._finalDriveRatioLabel.BackColor = System.Drawing.Color.Transparent;
        this._finalDriveRatioLabel.Dock = System.Windows.Forms.DockStyle.Fill;
        this._finalDriveRatioLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
        this._finalDriveRatioLabel.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
        this._finalDriveRatioLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        this._finalDriveRatioLabel.Location = new System.Drawing.Point(6, 301);
        this._finalDriveRatioLabel.Name = "_finalDriveRatioLabel";
        this._finalDriveRatioLabel.Size = new System.Drawing.Size(271, 153);
        this._finalDriveRatioLabel.TabIndex = 27;
        this._finalDriveRatioLabel.Text = "Final Drive Ratio";
        this._finalDriveRatioLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
        // 
        // _finalDriveRatioNumericUpDown
        // 
        this._finalDriveRatioNumericUpDown.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this._finalDriveRatioNumericUpDown.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.bindingSource1, "FinalDriveRatio", true));
        this._finalDriveRatioNumericUpDown.DecimalPlaces = 5;
        this._finalDriveRatioNumericUpDown.Location = new System.Drawing.Point(287, 281);
        this._finalDriveRatioNumericUpDown.Name = "_finalDriveRatioNumericUpDown";
        this._finalDriveRatioNumericUpDown.Size = new System.Drawing.Size(300, 32);
        this._finalDriveRatioNumericUpDown.TabIndex = 130;
        this._finalDriveRatioNumericUpDown.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
        // 
        // _1sto4thLabel
        // 
        this._1sto4thLabel.AutoSize = true;
        this._1sto4thLabel.Dock = System.Windows.Forms.DockStyle.Fill;
        this._1sto4thLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
        this._1sto4thLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        this._1sto4thLabel.Location = new System.Drawing.Point(302, 301);
        this._1sto4thLabel.Name = "_1sto4thLabel";
        this._1sto4thLabel.Size = new System.Drawing.Size(253, 153);
        this._1sto4thLabel.TabIndex = 208;
        this._1sto4thLabel.Text = "Gear Ratio 1st to 4th";
        this._1sto4thLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
        // 
        // _firstToFourthNumericUpDown
        // 
        this._firstToFourthNumericUpDown.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this._firstToFourthNumericUpDown.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.bindingSource1, "GearRatioFirstToFourth", true));
        this._firstToFourthNumericUpDown.DecimalPlaces = 5;
        this._firstToFourthNumericUpDown.Location = new System.Drawing.Point(287, 303);
        this._firstToFourthNumericUpDown.Name = "_firstToFourthNumericUpDown";
        this._firstToFourthNumericUpDown.Size = new System.Drawing.Size(300, 32);
        this._firstToFourthNumericUpDown.TabIndex = 108;
        this._firstToFourthNumericUpDown.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
        // 
        // _5thto6thLabel
        // 
        this._5thto6thLabel.AutoSize = true;
        this._5thto6thLabel.Dock = System.Windows.Forms.DockStyle.Fill;
        this._5thto6thLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
        this._5thto6thLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        this._5thto6thLabel.Location = new System.Drawing.Point(302, 238);
        this._5thto6thLabel.Name = "_5thto6thLabel";
        this._5thto6thLabel.Size = new System.Drawing.Size(253, 153);
        this._5thto6thLabel.TabIndex = 204;
        this._5thto6thLabel.Text = "Gear Ratio 5th to 6th";
        this._5thto6thLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
        // 
        // _fifthToSixthNumericUpDown
        // 
        this._fifthToSixthNumericUpDown.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this._fifthToSixthNumericUpDown.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.bindingSource1, "GearRatioFifthToSixth", true));
        this._fifthToSixthNumericUpDown.DecimalPlaces = 5;
        this._fifthToSixthNumericUpDown.Location = new System.Drawing.Point(287, 172);
        this._fifthToSixthNumericUpDown.Name = "_fifthToSixthNumericUpDown";
        this._fifthToSixthNumericUpDown.Size = new System.Drawing.Size(300, 32);
        this._fifthToSixthNumericUpDown.TabIndex = 164;
        this._fifthToSixthNumericUpDown.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
        this._fifthToSixthNumericUpDown.Visible = false;
        // 
        // _promptBeforeTachSelectionLabel
        // 
        this._promptBeforeTachSelectionLabel.AutoSize = true;
        this._promptBeforeTachSelectionLabel.Dock = System.Windows.Forms.DockStyle.Fill;
        this._promptBeforeTachSelectionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
        this._promptBeforeTachSelectionLabel.Location = new System.Drawing.Point(6, 153);
        this._promptBeforeTachSelectionLabel.Name = "_promptBeforeTachSelectionLabel";
        this._promptBeforeTachSelectionLabel.Size = new System.Drawing.Size(271, 153);
        this._promptBeforeTachSelectionLabel.TabIndex = 35;
        this._promptBeforeTachSelectionLabel.Text = "";
        this._promptBeforeTachSelectionLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
        this._promptBeforeTachSelectionLabel.Visible = false;
        // 
        // _next_step_pressing_label
        // 
        this._next_step_pressing_label.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this._next_step_pressing_label.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
        this._next_step_pressing_label.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        this._next_step_pressing_label.Location = new System.Drawing.Point(305, 256);
        this._next_step_pressing_label.Name = "_next_step_pressing_label";
        this._next_step_pressing_label.Size = new System.Drawing.Size(306, 22);
        this._next_step_pressing_label.TabIndex = 165;
        this._next_step_pressing_label.Text = "Press {Next} to continue";
        this._next_step_pressing_label.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // DifferentialStageView
        // 
        this.Controls.Add(this._next_step_pressing_label);
        this.Controls.Add(this._promptLabel);
        this.Controls.Add(this._tableLayoutPanel);
        this.Name = "DifferentialStageView";
        this.StepDescription = "";
        this.StepTitle = "Wizard Title";
        this.Controls.SetChildIndex(this.Description, 0);
        this.Controls.SetChildIndex(this._tableLayoutPanel, 0);
        this.Controls.SetChildIndex(this._promptLabel, 0);
        this.Controls.SetChildIndex(this._next_step_pressing_label, 0);
        this._tableLayoutPanel.ResumeLayout(false);
        this._tableLayoutPanel.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this._differentialRatioNumericUpDown)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.bindingSource1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this._finalDriveRatioNumericUpDown)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this._firstToFourthNumericUpDown)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this._fifthToSixthNumericUpDown)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.Label _promptLabel;
    private System.Windows.Forms.Label _promptBeforeTachSelectionLabel;
    private System.Windows.Forms.Label _next_step_pressing_label;
    private System.Windows.Forms.TableLayoutPanel _tableLayoutPanel;
    private System.Windows.Forms.Label _differentialRatioLabel;
    private System.Windows.Forms.NumericUpDown _differentialRatioNumericUpDown;
    private System.Windows.Forms.Label _finalDriveRatioLabel;
    private System.Windows.Forms.NumericUpDown _finalDriveRatioNumericUpDown;
    private System.Windows.Forms.Label _1sto4thLabel;
    private System.Windows.Forms.NumericUpDown _firstToFourthNumericUpDown;
    private System.Windows.Forms.Label _5thto6thLabel;
    private System.Windows.Forms.NumericUpDown _fifthToSixthNumericUpDown;
    private System.Windows.Forms.BindingSource bindingSource1;

}
