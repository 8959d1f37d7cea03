/*
 * Dialog that builds a custom OBD-II PID from four text entries. The behaviour supplies the title,
 * the starting entries and the duplicate check. OK runs CreatePid, which checks the entries in
 * order and marks the first fault. Only a valid PID is passed to AddPid, and then the dialog
 * closes with OK.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using NoiseVibrationHarshness.Properties;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.OBD.Commands;

namespace NoiseVibrationHarshness.Gui.NVHDatabase.ObdPidLibrary;

/// <summary>
/// Creates a custom OBD-II PID (mode 01) or edits one: its number, description, formula and units. OK checks the
/// entries and raises <see cref="AddPid"/> with the new PID.
/// </summary>
public sealed class AddEditPid : Form
{
    /// <summary>
    /// Supplies the title and starting texts, and decides whether a built PID duplicates one
    /// already held.
    /// </summary>
    private readonly IAddEditBehaviour behaviour;
    private readonly VciCommunicationHandler? vciCommunicationHandler;
    private readonly TextBox pidTextBox = new() { Dock = DockStyle.Fill, Name = "pidTextBox" };
    private readonly TextBox descriptionTextBox = new() { Dock = DockStyle.Fill, Name = "descriptionTextBox" };
    private readonly TextBox formulaTextBox = new() { Dock = DockStyle.Fill, Name = "formulaTextBox" };
    private readonly TextBox unitsTextBox = new() { Dock = DockStyle.Fill, Name = "unitsTextBox" };
    private readonly Button okButton = new() { Text = Resources.AddEditPid_OK, Name = "okButton", AutoSize = true };
    private readonly Button cancelButton = new() { Text = Resources.AddEditPid_Cancel, DialogResult = DialogResult.Cancel, AutoSize = true };
    private readonly ErrorProvider errorProvider = new();

    public AddEditPid(IAddEditBehaviour behaviour, VciCommunicationHandler? vciCommunicationHandler)
    {
        this.behaviour = behaviour;
        this.vciCommunicationHandler = vciCommunicationHandler;

        Text = behaviour.Title;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        StartPosition = FormStartPosition.CenterParent;
        MinimizeBox = MaximizeBox = false;
        AutoSize = true;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;

        // Five rows: the four labelled entries, then the buttons spanning both columns.
        var table = new TableLayoutPanel { ColumnCount = 2, RowCount = 5, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(8) };
        table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 260));
        AddRow(table, 0, Resources.AddEditPid_Pid, pidTextBox);
        AddRow(table, 1, Resources.AddEditPid_Description, descriptionTextBox);
        AddRow(table, 2, Resources.AddEditPid_Formula, formulaTextBox);
        AddRow(table, 3, Resources.AddEditPid_Units, unitsTextBox);
        var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Fill };
        buttons.Controls.Add(cancelButton);
        buttons.Controls.Add(okButton);
        table.Controls.Add(buttons, 0, 4);
        table.SetColumnSpan(buttons, 2);
        Controls.Add(table);

        // The OK button has no DialogResult, so pressing it or Enter leaves the dialog open until
        // OkButton_Click finds the entries valid. Cancel closes at once.
        AcceptButton = okButton;
        CancelButton = cancelButton;
        okButton.Click += OkButton_Click;

        pidTextBox.Text = behaviour.Pid;
        descriptionTextBox.Text = behaviour.Description;
        formulaTextBox.Text = behaviour.Formula;
        unitsTextBox.Text = behaviour.Units;
    }

    /// <summary>Raised with the PID the dialog made when the user confirms it.</summary>
    public event Action<ObdiiCustom>? AddPid;

    /// <summary>The PID made from the entries, or null with the error shown beside the entry at fault.</summary>
    public ObdiiCustom? CreatePid()
    {
        // Clearing first leaves at most one error shown, beside the entry at fault.
        errorProvider.Clear();

        // The number is read as hexadecimal: "0C" gives 12, while an empty entry, "G1" or "1FF"
        // (above FF) fails.
        if (!byte.TryParse(pidTextBox.Text.Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out byte pidNumber))
        {
            errorProvider.SetError(pidTextBox, Resources.AddEditPid_TxtPidTextChanged_PID_is_not_within_valid_range__00_FF_);
            return null;
        }

        if (string.IsNullOrWhiteSpace(descriptionTextBox.Text))
        {
            errorProvider.SetError(descriptionTextBox, Resources.AddEditPid_TxtDescriptionTextChanged_Field_is_Required);
            return null;
        }

        ObdiiCustom pid;
        try
        {
            // The constructor is what checks the formula. Any exception from it, except running
            // out of memory, is shown beside the formula with its message.
            pid = new ObdiiCustom(pidNumber, formulaTextBox.Text.Trim(), descriptionTextBox.Text.Trim(), unitsTextBox.Text.Trim());
        }
        catch (Exception exception) when (exception is not OutOfMemoryException)
        {
            errorProvider.SetError(formulaTextBox, string.Format(CultureInfo.CurrentCulture,
                Resources.AddEditPid_CheckFormulaTextErrorProvider_Not_a_valid_formula___0_, exception.Message));
            return null;
        }

        // The duplicate check runs last, on the PID built from valid entries, and its error is
        // also placed beside the formula.
        if (behaviour.FoundDuplicate(pid))
        {
            errorProvider.SetError(formulaTextBox, Resources.AddEditPid_CheckFormulaTextErrorProvider_A_PID_already_exists_in_the_library_matching_this_PID_and_Formula);
            return null;
        }

        return pid;
    }

    private void OkButton_Click(object? sender, EventArgs e)
    {
        if (CreatePid() is not { } pid)
        {
            return;
        }

        // Listeners get the PID before the dialog closes.
        AddPid?.Invoke(pid);
        DialogResult = DialogResult.OK;
        Close();
    }

    private static void AddRow(TableLayoutPanel table, int row, string caption, Control control)
    {
        table.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left }, 0, row);
        table.Controls.Add(control, 1, row);
    }

    /// <summary>
    /// The error provider is not among the form's controls, so it is disposed here with the form.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            errorProvider.Dispose();
        }

        base.Dispose(disposing);
    }
}
