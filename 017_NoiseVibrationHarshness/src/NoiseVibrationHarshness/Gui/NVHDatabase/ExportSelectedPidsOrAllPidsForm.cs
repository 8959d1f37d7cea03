/*
 * Asks the user, through a modal dialog opened by the static ShowDialog, whether to export only
 * the selected PIDs or all PIDs. It builds the form, presets the radio buttons from the caller's
 * row count, shows it, and reads the chosen button back into a PidExportSelection.
 */
using System.ComponentModel;
using System.Windows.Forms;
using NoiseVibrationHarshness.Properties;

namespace NoiseVibrationHarshness.Gui.NVHDatabase;

public class ExportSelectedPidsOrAllPidsForm : Form
{
    private IContainer components;

    private Panel _okCancelButtonPanel;

    private Button _cancelButton;

    private Button _okButton;

    private RadioButton _selectedPidsRadioButton;

    private RadioButton _allPidsRadioButton;

    public ExportSelectedPidsOrAllPidsForm()
    {
        InitializeComponent();
        // Must run after InitializeComponent, whose placeholder texts these resource strings
        // replace.
        ApplyLocalizedTexts();
    }

    public static DialogResult ShowDialog(int selectedRowCount, out PidExportSelection selection)
    {
        DialogResult result = DialogResult.None;
        using ExportSelectedPidsOrAllPidsForm form = new ExportSelectedPidsOrAllPidsForm();
        // With 0 selected rows, all PIDs is preset and the selected option is disabled. With 3
        // rows, selected PIDs is preset and enabled.
        form._allPidsRadioButton.Checked = selectedRowCount == 0;
        form._selectedPidsRadioButton.Checked = selectedRowCount != 0;
        form._selectedPidsRadioButton.Enabled = selectedRowCount > 0;
        result = form.ShowDialog();
        // Set even when the dialog is cancelled, so callers should check the returned result
        // first.
        selection = ((!form._allPidsRadioButton.Checked) ? PidExportSelection.ExportSelectedPids : PidExportSelection.ExportAllPids);
        return result;
    }

    private void ApplyLocalizedTexts()
    {
        _okButton.Text = Resources.ExportSelectedPidsOrAllPidsForm_OK;
        Text = Resources.ExportSelectedPidsOrAllPidsForm_Title;
        _selectedPidsRadioButton.Text = Resources.ExportSelectedPidsOrAllPidsForm_ExportSelectedPids;
        _allPidsRadioButton.Text = Resources.ExportSelectedPidsOrAllPidsForm_ExportAllPids;
        _cancelButton.Text = Resources.ExportSelectedPidsOrAllPidsForm_Cancel;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            components?.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(ExportSelectedPidsOrAllPidsForm));
        this._allPidsRadioButton = new System.Windows.Forms.RadioButton();
        this._selectedPidsRadioButton = new System.Windows.Forms.RadioButton();
        this._okCancelButtonPanel = new System.Windows.Forms.Panel();
        this._okButton = new System.Windows.Forms.Button();
        this._cancelButton = new System.Windows.Forms.Button();
        this._okCancelButtonPanel.SuspendLayout();
        this.SuspendLayout();
        this._allPidsRadioButton.AutoSize = true;
        this._allPidsRadioButton.UseVisualStyleBackColor = true;
        this._selectedPidsRadioButton.AutoSize = true;
        this._selectedPidsRadioButton.Location = new System.Drawing.Point(103, 108);
        this._selectedPidsRadioButton.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
        this._selectedPidsRadioButton.MinimumSize = new System.Drawing.Size(22, 122);
        this._selectedPidsRadioButton.Name = "_selectedPidsRadioButton";
        this._selectedPidsRadioButton.Size = new System.Drawing.Size(110, 54);
        this._selectedPidsRadioButton.TabIndex = 4;
        this._selectedPidsRadioButton.TabStop = true;
        this._selectedPidsRadioButton.Text = "_selectedPidsRadioButton";
        this._selectedPidsRadioButton.UseVisualStyleBackColor = true;
        this._okCancelButtonPanel.BackColor = System.Drawing.SystemColors.Control;
        this._allPidsRadioButton.Location = new System.Drawing.Point(103, 289);
        this._allPidsRadioButton.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
        this._allPidsRadioButton.MinimumSize = new System.Drawing.Size(22, 122);
        this._allPidsRadioButton.Name = "_allPidsRadioButton";
        this._allPidsRadioButton.Size = new System.Drawing.Size(147, 54);
        this._allPidsRadioButton.TabIndex = 12;
        this._allPidsRadioButton.TabStop = true;
        this._allPidsRadioButton.Text = "_allPidsRadioButton";
        this._okCancelButtonPanel.Controls.Add(this._okButton);
        this._okCancelButtonPanel.Controls.Add(this._cancelButton);
        this._okCancelButtonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
        this._okCancelButtonPanel.Location = new System.Drawing.Point(0, 119);
        this._okCancelButtonPanel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
        this._okCancelButtonPanel.Name = "_okCancelButtonPanel";
        this._okCancelButtonPanel.Size = new System.Drawing.Size(440, 32);
        this._okCancelButtonPanel.TabIndex = 13;
        this._okButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
        this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
        this._okButton.Location = new System.Drawing.Point(341, 3);
        this._okButton.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
        this._okButton.Name = "_okButton";
        this._okButton.Size = new System.Drawing.Size(87, 22);
        this._okButton.TabIndex = 4;
        this._okButton.Text = "_okButton";
        this._okButton.UseVisualStyleBackColor = true;
        this._cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
        this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this._cancelButton.Location = new System.Drawing.Point(250, 3);
        this._cancelButton.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
        this._cancelButton.Name = "_cancelButton";
        this._cancelButton.Size = new System.Drawing.Size(87, 22);
        this._cancelButton.TabIndex = 12;
        this._cancelButton.Text = "_cancelButton";
        this._cancelButton.UseVisualStyleBackColor = true;
        this.AcceptButton = this._okButton;
        base.AutoScaleDimensions = new System.Drawing.SizeF(11f, 9f);
        base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.SystemColors.Window;
        this.CancelButton = this._cancelButton;
        base.ClientSize = new System.Drawing.Size(440, 151);
        this.Controls.Add(this._okCancelButtonPanel);
        this.Controls.Add(this._allPidsRadioButton);
        this.Controls.Add(this._selectedPidsRadioButton);
        base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        base.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
        base.MaximizeBox = false;
        base.MinimizeBox = false;
        base.Name = "ExportSelectedPidsOrAllPidsForm";
        base.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        this.Text = "_exportWhichPidsForm";
        this._okCancelButtonPanel.ResumeLayout(false);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
