/*
 * Runs a modal dialog for choosing which OBD-II PIDs the communication handler captures and for
 * managing the PID library those PIDs come from. The dialog works on two local lists: the library
 * and the capturing set. Grid actions (buttons, drag and drop, double-click editing, import)
 * change the lists, and then UpdateUi re-sorts both lists, rebinds both grids and pushes the
 * capturing set to the handler as its active command list. Live values arrive through
 * NewPidValueReceived and are written into an added CurrentValue column. When the form is
 * disposed, the dialog result decides the outcome: a result of No restores the snapshot of active
 * commands taken at construction, and any other result saves the library.
 */
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.OBD.Commands;
using Velbebex.Collections.Generic;
using Velbebex.Common;
using System.ComponentModel;
using System.Xml;

namespace NoiseVibrationHarshness.Gui.NVHDatabase;

public partial class ObdiiControllerPopUp : Form, IVciCommunicationHandlerListener
{
    /// <summary>
    /// Name of the unbound column that UpdateUi appends to the capturing grid, and the key
    /// OnNewPidValueReceived uses to find the value cell.
    /// </summary>
    private const string CurrentValue = "CurrentValue";

    /// <summary>
    /// Communication handler given to the constructor; every read and write of the library and the
    /// active command list goes through it.
    /// </summary>
    private readonly VciCommunicationHandler internalVdd;

    /// <summary>
    /// Active commands read once at construction. Dispose restores them on No, and it is compared
    /// against the working capturing list to detect changes.
    /// </summary>
    private readonly ObdiiCommandList _vddCmds;

    /// <summary>
    /// Rows that a drag carries or that the edit action targets; the double-click handler sets it
    /// to a single row or to null.
    /// </summary>
    private List<DataGridViewRow>? _rows;

    /// <summary>
    /// Working capturing set, bound to CurrentlyCapturedPidsGrid as an array in UpdateUi, so grid
    /// row i shows item i until the list next changes.
    /// </summary>
    private List<ObdiiBase<double>> _currentCapturingPids;

    /// <summary>
    /// Working copy of the PID library, bound to AvailablePidDataGrid; Dispose writes it back to
    /// the handler unless the result is No.
    /// </summary>
    private List<ObdiiBase<double>> _availablePidLibrary;

    private bool _dragging;

    /// <summary>
    /// Backing field for CapturingListChanged, set only by CapturingListUpdated.
    /// </summary>
    private bool _capturingListChanged;

    /// <summary>
    /// Container disposed together with the form in Dispose.
    /// </summary>
    private IContainer? components;

    private Button CancelButton;

    private Button ApplyButton;

    private DataGridView AvailablePidDataGrid;

    private DataGridView CurrentlyCapturedPidsGrid;

    private TableLayoutPanel pidLibraryPanel;

    private TableLayoutPanel dialogButtonsPanel;

    private TableLayoutPanel pidCaptureHeaderPanel;

    private Label label2;

    private Button createPidButton;

    private Button deletePidButton;

    private Button editPidButton;

    private TableLayoutPanel pidLibraryAddRemoveButtonsPanel;

    private Button addToCapturingButton;

    private Button removeFromCapturingButton;

    private TableLayoutPanel deletePidPanel;

    private TableLayoutPanel basePanel;

    private Panel pidCapturePanel;

    private TableLayoutPanel sidePanel;

    private Label label1;

    private Button importPidButton;

    private Button exportPidButton;

    /// <summary>
    /// Name of the grid a drag started from; DragDrop and MouseUp compare it with the grid under
    /// the pointer to tell a drop on the other grid from a click on the same grid.
    /// </summary>
    private string _dragGridName = string.Empty;

    public ObdiiControllerPopUp(VciCommunicationHandler diagnosticDeviceDecoder)
    {
        // Controls must exist before ApplyLocalizedTexts sets their text.
        InitializeComponent();

        internalVdd = diagnosticDeviceDecoder;
        _vddCmds = internalVdd.GetActiveObdiiCommands();

        // Spreading into new lists lets edits here leave the handler's own collections untouched
        // until they are committed; Cast throws if any command is not an ObdiiBase<double>.
        _currentCapturingPids = [.. _vddCmds.Cast<ObdiiBase<double>>()];
        _availablePidLibrary = [.. internalVdd.GetPidLibrary().Cast<ObdiiBase<double>>()];

        ApplyLocalizedTexts();

        // Only positions the form; the grids are first filled from the Load handler.
        StartPosition = FormStartPosition.CenterParent;
    }

    /// <summary>
    /// True when the capturing set differs from the snapshot taken at open, as last computed by
    /// CapturingListUpdated.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public bool CapturingListChanged
    {
        get { return _capturingListChanged; }
        private set { _capturingListChanged = value; }
    }

    /// <summary>
    /// Hidden rows are filtered out because a hidden row can still be selected. In the library
    /// grid, rows already being captured are hidden.
    /// </summary>
    private DataGridViewRow[] SelectedPidRows()
    {
        return CurrentlyCapturedPidsGrid.SelectedRows.Cast<DataGridViewRow>().Where(x => x.Visible).ToArray();
    }

    /// <summary>
    /// Same visible-only filter for the library grid, so a PID that is already captured cannot be
    /// added or deleted twice through a stale selection.
    /// </summary>
    private DataGridViewRow[] SelectedPidAvailableRows()
    {
        return AvailablePidDataGrid.SelectedRows.Cast<DataGridViewRow>().Where(x => x.Visible).ToArray();
    }

    /// <summary>
    /// Setting DialogResult on a modal form closes it; No then makes Dispose restore the original
    /// active commands.
    /// </summary>
    public void Cancel()
    {
        DialogResult = DialogResult.No;
    }

    public void OnNewPidValueReceived(object? sender, PidValueEventArgs e)
    {

        // Values can arrive on a non-UI thread, so the call is re-posted to the UI thread and the
        // current call stops.
        if (this.InvokeRequired)
        {
            this.BeginInvoke(() => OnNewPidValueReceived(sender, e));

            return;
        }

        // Ignores non-double results, PIDs that are not in the capturing set, and the case where
        // the grid has not been bound yet.
        if (e.Request is not ObdiiBase<double> pid || _currentCapturingPids.Contains(pid) is false || CurrentlyCapturedPidsGrid.Rows.Count is 0)
        {
            return;
        }

        // The list index is the row index because UpdateUi binds the grid to this same list in the
        // same order.
        var pidRowIndex = _currentCapturingPids.IndexOf(pid);

        var pidValue = pid.Result;

        var cell = CurrentlyCapturedPidsGrid.Rows[pidRowIndex].Cells[CurrentValue];

        // A NaN result is treated as a failed read. A null value makes the cell show the column's
        // NullValue error text, and the tooltip explains why; only ObdiiCustom supplies a result
        // state and error message.
        if(double.IsNaN(pidValue))
        {
            cell.Value = null;

            string errorMessage = string.Empty;

            var custom = pid as ObdiiCustom;

            if (custom?.CustomResultError is not null)
            {
                errorMessage = custom.CustomResultError.Message;
            }

            cell.ErrorText = VciCommunicationHandler.GetErrorMessageForResultState(custom?.CustomResultState, errorMessage, true);
        }
        else
        {
            // Formats with "F3", three decimal places, through the PID's unit, and clears any
            // earlier error tooltip.
            cell.Value = pid.Units.ToString(pid.Result, "F3");
            cell.ErrorText = null;
        }
    }

    public void CapturingListUpdated()
    {
        // Both sides are sorted by Pid before comparing, so only membership matters. For example,
        // PIDs {0C,0D} against {0D,0C} gives false.
        _capturingListChanged = _vddCmds.OrderBy(x => x.Pid).SequenceEqual(_currentCapturingPids.OrderBy(x => x.Pid)) is false;
    }

    /// <summary>
    /// Commits or rolls back the edits based on DialogResult, then detaches from the handler.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if(disposing)
        {
            if (DialogResult == DialogResult.No)
            {
                // Cancelling puts back the active list that UpdateUi replaced each time it ran;
                // the library is not saved.
                internalVdd.SetActiveCommandList(_vddCmds);
            }
            else
            {
                ObdiiCommandList cmds = new();

                cmds.AddRange(_availablePidLibrary);

                internalVdd.SetPidLibrary(cmds);

                // Visibility is reset only when the capturing membership actually changed, using
                // the same Pid-sorted comparison as CapturingListUpdated.
                if(_vddCmds.OrderBy(x => x.Pid).SequenceEqual(_currentCapturingPids.OrderBy(x => x.Pid)) is false)
                {
                    internalVdd.ResetVisibility();
                }
            }
            // Detaches the listener and the two events attached in the Load handler, so the
            // handler no longer calls into a disposed form.
            internalVdd.RemoveEvents(this);
            internalVdd.VciStateMachineStateChanged -= VciStateMachineStateChanged;
            internalVdd.NewPidValueReceived -= OnNewPidValueReceived;

            components?.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Wraps the PIDs in a command list so its XML serializer writes them with all properties under
    /// the given element name.
    /// </summary>
    private static void CreatePidAsXml(XmlWriter writer, IEnumerable<ObdiiCustom> customFunctions)
    {
        // create xml markup
        ObdiiCommandList list = [];

        list.AddRange(customFunctions);

        list.SaveAsXml(writer, "velbebex_obdii_pid_profile", ObdiiPropertySet.All);
    }

    /// <summary>
    /// Returns the user's choice. fileName is assigned even when the dialog is cancelled, so
    /// callers must check for OK first.
    /// </summary>
    private static DialogResult ShowExportDialog(out string fileName)
    {
        using SaveFileDialog dialog = new()
        {
            AddExtension = true,
            AutoUpgradeEnabled = true,
            CheckFileExists = false,
            CheckPathExists = true,
            CreatePrompt = false,
            DefaultExt = "pid",
            DereferenceLinks = true,
            Filter = NoiseVibrationHarshness.Properties.Resources.ObdiiControllerPopUpImportAndExportDialogFilter,
            OverwritePrompt = true,
            ValidateNames = true,
            Title = NoiseVibrationHarshness.Properties.Resources.ObdiiControllerPopUp_ShowExportDialog_Export_PID_configuration_data
        };

        var result = dialog.ShowDialog();

        fileName = dialog.FileName;

        return result;
    }

    /// <summary>
    /// FileMode.Create truncates an existing file, and FileShare.None keeps other openers out until
    /// writing ends.
    /// </summary>
    private static void ExportToFile(string filePath, IEnumerable<ObdiiCustom> customFunctions)
    {
        using FileStream fs = new(filePath, FileMode.Create, FileAccess.Write, FileShare.None);

        ExportToStream(fs, customFunctions);
    }

    /// <summary>
    /// Writes an outer root element around the PID profile; the using block flushes and closes the
    /// writer when the method returns.
    /// </summary>
    private static void ExportToStream(System.IO.Stream stream, IEnumerable<ObdiiCustom> customFunctions)
    {
        using XmlWriter writer = XmlWriter.Create(stream);

        writer.WriteStartElement("velbebex_exported_ecu_messaging_configuration");

        CreatePidAsXml(writer, customFunctions);

        writer.WriteEndElement();
    }

    /// <summary>
    /// Replaces the designer default texts with resource strings; it must run after
    /// InitializeComponent.
    /// </summary>
    private void ApplyLocalizedTexts()
    {
        label2.Text = NoiseVibrationHarshness.Properties.Resources.ObdiiControllerPopUp_CurrentCapturingPids;
        Text = NoiseVibrationHarshness.Properties.Resources.ObdiiControllerPopUp_Title;
        label1.Text = NoiseVibrationHarshness.Properties.Resources.ObdiiControllerPopUp_AvailablePidLibrary;
        addToCapturingButton.Text = NoiseVibrationHarshness.Properties.Resources.ObdiiControllerPopUp_StartCapturing;
        removeFromCapturingButton.Text = NoiseVibrationHarshness.Properties.Resources.ObdiiControllerPopUp_StopCapturing;
        createPidButton.Text = NoiseVibrationHarshness.Properties.Resources.ObdiiControllerPopUp_Create;
        deletePidButton.Text = NoiseVibrationHarshness.Properties.Resources.ObdiiControllerPopUp_Delete;
        editPidButton.Text = NoiseVibrationHarshness.Properties.Resources.ObdiiControllerPopUp_Edit;
        importPidButton.Text = NoiseVibrationHarshness.Properties.Resources.ObdiiControllerPopUp_Import;
        exportPidButton.Text = NoiseVibrationHarshness.Properties.Resources.ObdiiControllerPopUp_Export;
        ApplyButton.Text = NoiseVibrationHarshness.Properties.Resources.ObdiiControllerPopUp_Apply;
        CancelButton.Text = NoiseVibrationHarshness.Properties.Resources.ObdiiControllerPopUp_Cancel;
    }

    /// <summary>
    /// Rebuilds the grids only when the handler reports that the vehicle or the interface has
    /// disconnected. The Load handler calls it directly with the current state.
    /// </summary>
    private void VciStateMachineStateChanged(object? sender, EventArgs e)
    {
        if (sender is VciCommunicationHandler vdd && vdd.StateMachineState is VciStateMachineState.VehicleDisconnected or VciStateMachineState.VehicleCommunicationInterfaceDisconnected)
        {
            UpdateUi();
        }
    }

    private void UpdateUi()
    {
        // State events can come from another thread, so the rebuild is posted to the UI thread.
        if (this.InvokeRequired)
        {
            this.BeginInvoke(UpdateUi);
            return;
        }
        // Both lists are re-sorted by Pid so the grid order, the row-index lookup in
        // OnNewPidValueReceived and the comparisons in FormClosing all use the same order.
        _availablePidLibrary = [.. _availablePidLibrary.OrderBy(x => x.Pid)];
        _currentCapturingPids = [.. _currentCapturingPids.OrderBy(x => x.Pid)];
        // update grid sources
        UpdateCapturedPids(AvailablePidDataGrid, _availablePidLibrary);
        UpdateCapturedPids(CurrentlyCapturedPidsGrid, _currentCapturingPids);

        // Column names come from the library grid and are applied to both grids by name. Columns
        // not listed are hidden in both grids, and Units is hidden only in the capturing grid.
        foreach (var column in AvailablePidDataGrid.Columns.Cast<DataGridViewColumn>().Select(x => x.Name))
        {
            switch (column)
            {
                case nameof(ObdiiCustom.Pid):
                    if (AvailablePidDataGrid.Columns[column] is { } col1)
                    {
                        col1.HeaderText = NoiseVibrationHarshness.Properties.Resources.ObdiiControllerPopUp_InitiliseDatabaseGrids_Pid;
                    }

                    if (AvailablePidDataGrid.Columns[column] is { } col11)
                    {
                        // "X2" shows the PID as two hex digits; for example, 12 is displayed as
                        // 0C.
                        col11.DefaultCellStyle.Format = "X2";
                    }

                    if (CurrentlyCapturedPidsGrid.Columns[column] is { } col2)
                    {
                        col2.HeaderText = NoiseVibrationHarshness.Properties.Resources.ObdiiControllerPopUp_InitiliseDatabaseGrids_Pid;
                    }

                    if (CurrentlyCapturedPidsGrid.Columns[column] is { } col22)
                    {
                        col22.DefaultCellStyle.Format = "X2";
                    }

                    break;
                case nameof(ObdiiCustom.Name):
                    if (AvailablePidDataGrid.Columns[column] is { } col3)
                    {
                        col3.HeaderText = NoiseVibrationHarshness.Properties.Resources.ObdiiControllerPopUp_InitiliseDatabaseGrids_Description;
                    }

                    if (CurrentlyCapturedPidsGrid.Columns[column] is { } col4)
                    {
                        col4.HeaderText = NoiseVibrationHarshness.Properties.Resources.ObdiiControllerPopUp_InitiliseDatabaseGrids_Description;
                    }

                    break;
                case nameof(ObdiiCustom.Units):
                    if (AvailablePidDataGrid.Columns[column] is { } col5)
                    {
                        col5.HeaderText = NoiseVibrationHarshness.Properties.Resources.ObdiiControllerPopUp_InitiliseDatabaseGrids_Units;
                    }

                    if (CurrentlyCapturedPidsGrid.Columns[column] is { } col6)
                    {
                        col6.Visible = false;
                    }

                    break;
                case nameof(ObdiiCustom.Formula):
                    if (AvailablePidDataGrid.Columns[column] is { } col7)
                    {
                        col7.HeaderText = NoiseVibrationHarshness.Properties.Resources.ObdiiControllerPopUp_InitiliseDatabaseGrids_Formula;
                    }

                    if (CurrentlyCapturedPidsGrid.Columns[column] is { } col8)
                    {
                        col8.HeaderText = NoiseVibrationHarshness.Properties.Resources.ObdiiControllerPopUp_InitiliseDatabaseGrids_Formula;
                    }

                    break;
                default:
                    if (AvailablePidDataGrid.Columns[column] is { } col9)
                    {
                        col9.Visible = false;
                    }

                    if (CurrentlyCapturedPidsGrid.Columns[column] is { } col10)
                    {
                        col10.Visible = false;
                    }

                    break;
            }
        }

        // Hides library rows whose PID is already being captured, so each PID is visible in only
        // one of the two grids.
        foreach (var row in AvailablePidDataGrid.Rows.Cast<DataGridViewRow>().Select(x => (Value: x, Type: x.DataBoundItem as ObdiiBase<double>)).Where(IsInCapturingList).Select(x => x.Value))
        {
            AvailablePidDataGrid.Rows[row.Index].Visible = false;
        }

        // add column that will capture results
        _ = CurrentlyCapturedPidsGrid.Columns.Add(CurrentValue, NoiseVibrationHarshness.Properties.Resources.ObdiiControllerPopUp_InitiliseDatabaseGrids_CurrentValue);

        Tracer.WriteInfo("LogTelemetrytrue", "", true, false);

        if (CurrentlyCapturedPidsGrid.Columns[CurrentValue] is { } col)
        {
            col.DefaultCellStyle.NullValue = NoiseVibrationHarshness.Properties.Resources.ObdiiControllerPopUp_InitiliseDatabaseGrids_Error;
        }

        // clear error text
        foreach (var cell in CurrentlyCapturedPidsGrid.Rows.Cast<DataGridViewRow>().Select(row => row.Cells[CurrentValue]))
        {
            cell.Value = null;
            cell.ErrorText = VciCommunicationHandler.GetErrorMessageForResultState(null, string.Empty, true);
        }

        // Every rebuild pushes the capturing set to the handler as a new command list, so changes
        // take effect immediately; Dispose reverts them on No.
        UpdateCapturingList();

        CurrentlyCapturedPidsGrid.ClearSelection();
        AvailablePidDataGrid.ClearSelection();
    }

    /// <summary>
    /// Selection events are detached while the grid is rebound, so clearing and rebinding do not
    /// fire the selection handler.
    /// </summary>
    private void UpdateCapturedPids(DataGridView grid, List<ObdiiBase<double>> list)
    {
        grid.SelectionChanged -= DataGridView_SelectionChanged;
        grid.DataSource = null;
        grid.Columns.Clear();
        grid.DataSource = list.ToArray(); // an array: Mono takes the columns of a list from its first item, whose PID class the others do not share
        grid.SelectionChanged += DataGridView_SelectionChanged;
    }

    private void ApplyButton_Click(object? sender, EventArgs e)
    {
        DialogResult = DialogResult.Yes;
    }

    private void AddButton_Click(object? sender, EventArgs e)
    {
        // Nothing happens when no visible library row is selected.
        if (SelectedPidAvailableRows() is { Length: 0 })
        {
            return;
        }

        AddPids(SelectedPidAvailableRows());

        UpdateExportButtonState();
    }

    private void AddPids(IEnumerable<DataGridViewRow> pidrows)
    {
        // Only ObdiiCustom rows are added; other PID types are skipped. Rows are taken in grid
        // order, but UpdateUi re-sorts anyway.
        foreach (var pid in pidrows.OrderBy(x => x.Index).Select(x => x.DataBoundItem as ObdiiCustom).WhereNotNull())
        {
            _currentCapturingPids.Add(pid);
        }

        UpdateUi();
    }

    private void UpdateCapturingList()
    {
        var list = new ObdiiCommandList();

        list.AddRange(_currentCapturingPids);

        internalVdd.SetActiveCommandList(list);
    }

    /// <summary>
    /// Nothing happens when no visible capturing row is selected.
    /// </summary>
    private void RemoveButton_Click(object? sender, EventArgs e)
    {
        if (SelectedPidRows() is { Length: 0 })
        {
            return;
        }

        RemovePids(SelectedPidRows());

        UpdateExportButtonState();
    }

    private void RemovePids(IEnumerable<DataGridViewRow> pidrows)
    {
        // Removes by item, not by index, so processing in descending index order has no effect on
        // which items are removed.
        foreach (var pid in pidrows.OrderByDescending(x => x.Index).Select(x => x.DataBoundItem as ObdiiCustom).WhereNotNull())
        {
            _ = _currentCapturingPids.Remove(pid);
        }

        UpdateUi();
    }

    private void DeletePidButton_Click(object? sender, EventArgs e)
    {
        var capturingRows = SelectedPidRows();
        var availableRows = SelectedPidAvailableRows();

        // A selection in the capturing grid takes priority. Those PIDs are removed from the
        // library and from capturing, and RemovePids performs the rebuild. Otherwise the library
        // selection is deleted and the rebuild runs here.
        if (capturingRows.Length != 0)
        {
            DeletePids(capturingRows);

            RemovePids(capturingRows);
        }
        else
        {
            DeletePids(availableRows);

            UpdateUi();
        }

        UpdateExportButtonState();
    }

    /// <summary>
    /// Changes only the library list; callers must rebuild the UI afterwards.
    /// </summary>
    private void DeletePids(IEnumerable<DataGridViewRow> pidrows)
    {
        foreach (var pid in pidrows.OrderByDescending(x => x.Index).Select(x => x.DataBoundItem as ObdiiCustom).WhereNotNull())
        {
            _ = _availablePidLibrary.Remove(pid);
        }
    }

    private void DataGridView_MouseMove(object? sender, MouseEventArgs e)
    {
        // A drag starts only while the left button is held, _dragging is set and rows have been
        // recorded.
        if ((e.Button & MouseButtons.Left) is MouseButtons.Left)
        {
            if (_dragging)
            {
                if (_rows is not null)
                {
                    if (sender is not DataGridView grid)
                    {
                        return;
                    }

                    grid.DoDragDrop(_rows, DragDropEffects.Copy);
                }
            }
        }
    }

    private void DataGridView_DragEnter(object? sender, DragEventArgs e)
    {
        e.Effect = DragDropEffects.Copy;
    }

    private void DataGridView_DragDrop(object? sender, DragEventArgs e)
    {
        if (sender is not DataGridView grid)
        {
            return;
        }

        // A drop on the grid where the drag started is ignored. A drop on the capturing grid adds
        // the rows, and a drop on the library grid removes them.
        if (_dragGridName != grid.Name)
        {
            if (_rows is not null)
            {
                if (grid.Name == CurrentlyCapturedPidsGrid.Name)
                {
                    AddPids(_rows);
                }
                else
                {
                    RemovePids(_rows);
                }

                UpdateExportButtonState();
            }
        }
    }

    private void DataGridView_DragOver(object? sender, DragEventArgs e)
    {
        e.Effect = DragDropEffects.Copy;
    }

    /// <summary>
    /// Builds the grids if the handler is disconnected, then subscribes; Dispose undoes each
    /// subscription.
    /// </summary>
    private void ObdiiControllerPopUp_Load(object? sender, EventArgs e)
    {
        VciStateMachineStateChanged(internalVdd, EventArgs.Empty);

        UpdateExportButtonState();

        // subscribe to vdd events
        internalVdd.VciStateMachineStateChanged += VciStateMachineStateChanged;

        internalVdd.AddObdiiListener(this);

        // subscribe to value changes
        internalVdd.NewPidValueReceived += OnNewPidValueReceived;
    }

    private void CurrentlyCapturedPidsGrid_CellPainting(object? sender, DataGridViewCellPaintingEventArgs e)
    {
        // Header cells have negative row indexes and are skipped.
        var rowIndex = e.RowIndex;

        if (rowIndex < 0)
        {
            return;
        }

        // Shades PIDs that are not custom definitions; the add, remove and delete paths skip these
        // rows.
        if (CurrentlyCapturedPidsGrid.Rows[rowIndex].DataBoundItem is not ObdiiCustom && e.CellStyle is { } cellStyle)
        {
            cellStyle.BackColor = Color.LightGray;
        }
    }

    /// <summary>
    /// The add behaviour receives both lists. A PID it creates is reported through AddPid, and
    /// UpdateList adds it to the library and rebuilds.
    /// </summary>
    private void CreatePidButton_Click(object? sender, EventArgs e)
    {
        using NoiseVibrationHarshness.Gui.NVHDatabase.ObdPidLibrary.AddEditPid dialog = new(new NoiseVibrationHarshness.Gui.NVHDatabase.ObdPidLibrary.AddBehaviour(_availablePidLibrary, _currentCapturingPids), internalVdd);

        dialog.AddPid += UpdateList;

        dialog.ShowDialog(this);

        UpdateExportButtonState();
    }

    private void EditPidButton_Click(object? sender, EventArgs e)
    {
        // Edits only the first recorded row, and only when it is a custom PID.
        if (_rows is null || _rows.FirstOrDefault() is not { } row || row.DataBoundItem is not ObdiiCustom pid)
        {
            return;
        }
        using NoiseVibrationHarshness.Gui.NVHDatabase.ObdPidLibrary.AddEditPid dialog = new(new NoiseVibrationHarshness.Gui.NVHDatabase.ObdPidLibrary.EditBehaviour(pid, _availablePidLibrary, _currentCapturingPids), internalVdd);

        // Replaces the old definition with the edited one in the library and, if the PID was being
        // captured, in the capturing set as well. The rebuild re-sorts, so the position of the
        // replacement does not matter.
        dialog.AddPid += (x) =>
        {
            bool currentlyCapturing = _currentCapturingPids.Contains(pid);

            _ = _availablePidLibrary.Remove(pid);

            _availablePidLibrary.Add(x);

            if (currentlyCapturing)
            {
                _ = _currentCapturingPids.Remove(pid);
                _currentCapturingPids.Add(x);
            }
            UpdateUi();
        };
        dialog.ShowDialog(this);
    }

    /// <summary>
    /// Ends any drag. Releasing the button on the grid where the drag started is handled as a
    /// normal selection change.
    /// </summary>
    private void DataGridView_MouseUp(object? sender, MouseEventArgs e)
    {
        _dragging = false;

        if (sender is not DataGridView grid)
        {
            return;
        }

        if (_dragGridName == grid.Name)
        {
            DataGridView_SelectionChanged(grid, EventArgs.Empty);
        }
    }

    private void AvailablePidDataGrid_CellMouseDoubleClick(object? sender, DataGridViewCellMouseEventArgs e)
    {
        if (sender is not DataGridView grid)
        {
            return;
        }

        grid.ClearSelection();

        var index = e.RowIndex;

        // A double-click on the header gives index -1, which sets _rows to null, so the edit
        // action returns without opening a dialog.
        _rows = index < 0 ? null : new() { grid.Rows[index] };

        EditPidButton_Click(null, EventArgs.Empty);
    }

    /// <summary>
    /// Only a Cancel result, such as closing through the title bar, triggers the prompt, because
    /// the Apply and Cancel buttons set Yes and No. The prompt appears only when the working lists
    /// differ from the handler's, compared in Pid order.
    /// </summary>
    private void MeausurementFeedbackInterpreterCustomFormulaPopUp_FormClosing(object? sender, FormClosingEventArgs e)
    {
        var result = DialogResult;

        if (_availablePidLibrary is not null && _currentCapturingPids is not null)
        {
            if (_availablePidLibrary.SequenceEqual(internalVdd.GetPidLibrary().Cast<ObdiiBase<double>>().OrderBy(x => x.Pid)) is false || _currentCapturingPids.SequenceEqual(_vddCmds.OrderBy(x => x.Pid)) is false)
            {
                if (DialogResult == DialogResult.Cancel)
                {
                    result = MessageBox.Show(NoiseVibrationHarshness.Properties.Resources.ObdiiControllerPopUp_ObdiiControllerPopUp_FormClosing_Want_to_sve_your_changes_to_the_custom_PIDs_, NoiseVibrationHarshness.Properties.Resources.ObdiiControllerPopUp_ObdiiControllerPopUp_FormClosing_Uncommited_Changes, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Error);

                    // Choosing Cancel in the prompt keeps the form open; Yes or No becomes the
                    // result that Dispose acts on.
                    e.Cancel = result == DialogResult.Cancel;
                }
            }
        }

        DialogResult = result;
    }

    private void CancelButton_Click(object? sender, EventArgs e)
    {
        DialogResult = DialogResult.No;
    }

    private void ExportButton_Click(object? sender, EventArgs e)
    {
        // Export uses visible library rows only, so PIDs currently being captured are not
        // included, and only custom definitions are exported.
        var allPids = AvailablePidDataGrid.Rows.Cast<DataGridViewRow>().Where(x => x.Visible is true).Select(x => x.DataBoundItem as ObdiiCustom).WhereNotNull();

        var selectedPids = AvailablePidDataGrid.Rows.Cast<DataGridViewRow>().Where(x => x.Visible && x.Selected).Select(x => x.DataBoundItem as ObdiiCustom).WhereNotNull();

        if (allPids.Any() is false)
        {
            _ = MessageBox.Show(NoiseVibrationHarshness.Properties.Resources.ObdiiControllerPopUp_ExportButton_Click_There_are_currently_no_PIDs_in_your_library_to_export_, null, MessageBoxButtons.OK, MessageBoxIcon.Error);

            return;
        }

        PidExportSelection result = default;

        // The choice dialog appears only when some visible PIDs are not selected. If every visible
        // PID is selected, the two sets are equal and either branch exports the same PIDs.
        if (allPids.Count() > selectedPids.Count())
        {
            if (ExportSelectedPidsOrAllPidsForm.ShowDialog(selectedPids.Count(), out result) is not DialogResult.OK)
            {
                return;
            }
        }

        var exportDataSource = result is PidExportSelection.All ? allPids : selectedPids;

        if (ShowExportDialog(out string fileName) is DialogResult.OK)
        {
            ExportToFile(fileName, exportDataSource);
        }
    }

    private void ImportPidButton_Click(object? sender, EventArgs e)
    {
        // Both working lists are given to the importer, and the grids are rebuilt only if the
        // import was not cancelled.
        ObdiiPidDataImporter import = new(_availablePidLibrary, _currentCapturingPids);

        import.Import(out bool cancelled);

        if (cancelled is false)
        {
            UpdateUi();
        }

        UpdateExportButtonState();
    }

    private void UpdateExportButtonState()
    {
        // Export is disabled when no library row is visible, which includes the case where every
        // library PID is being captured.
        exportPidButton.Enabled = AvailablePidDataGrid.Rows.Cast<DataGridViewRow>().Any(x => x.Visible);
    }

    /// <summary>
    /// Creates the controls, lays them out and wires the event handlers. Both grids share the drag,
    /// mouse and selection handlers, including the double-click edit handler. The capture add and
    /// remove buttons and the edit and delete buttons start disabled.
    /// </summary>
    private void InitializeComponent()
    {
        DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
        DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
        CancelButton = new Button();
        ApplyButton = new Button();
        AvailablePidDataGrid = new DataGridView();
        CurrentlyCapturedPidsGrid = new DataGridView();
        pidLibraryPanel = new TableLayoutPanel();
        label1 = new Label();
        pidCaptureHeaderPanel = new TableLayoutPanel();
        label2 = new Label();
        pidLibraryAddRemoveButtonsPanel = new TableLayoutPanel();
        addToCapturingButton = new Button();
        removeFromCapturingButton = new Button();
        dialogButtonsPanel = new TableLayoutPanel();
        deletePidPanel = new TableLayoutPanel();
        editPidButton = new Button();
        deletePidButton = new Button();
        createPidButton = new Button();
        importPidButton = new Button();
        exportPidButton = new Button();
        basePanel = new TableLayoutPanel();
        pidCapturePanel = new Panel();
        sidePanel = new TableLayoutPanel();
        ((ISupportInitialize)AvailablePidDataGrid).BeginInit();
        ((ISupportInitialize)CurrentlyCapturedPidsGrid).BeginInit();
        pidLibraryPanel.SuspendLayout();
        pidCaptureHeaderPanel.SuspendLayout();
        pidLibraryAddRemoveButtonsPanel.SuspendLayout();
        dialogButtonsPanel.SuspendLayout();
        deletePidPanel.SuspendLayout();
        basePanel.SuspendLayout();
        pidCapturePanel.SuspendLayout();
        sidePanel.SuspendLayout();
        SuspendLayout();
        // 
        // CancelButton
        // 
        CancelButton.AutoSize = true;
        CancelButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        CancelButton.Dock = DockStyle.Bottom;
        CancelButton.ImeMode = ImeMode.NoControl;
        CancelButton.Location = new Point(4, 568);
        CancelButton.Margin = new Padding(4, 4, 4, 4);
        CancelButton.Name = "CancelButton";
        CancelButton.Size = new Size(444, 169);
        CancelButton.TabIndex = 3;
        CancelButton.Text = "Cancel";
        CancelButton.UseVisualStyleBackColor = true;
        CancelButton.Click += CancelButton_Click;
        // 
        // ApplyButton
        // 
        ApplyButton.AutoSize = true;
        ApplyButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        ApplyButton.Dock = DockStyle.Bottom;
        ApplyButton.ImeMode = ImeMode.NoControl;
        ApplyButton.Location = new Point(4, 302);
        ApplyButton.Margin = new Padding(4, 4, 4, 4);
        ApplyButton.Name = "ApplyButton";
        ApplyButton.Size = new Size(444, 169);
        ApplyButton.TabIndex = 2;
        ApplyButton.Text = "Connect";
        ApplyButton.UseVisualStyleBackColor = true;
        ApplyButton.Click += ApplyButton_Click;
        // 
        // AvailablePidDataGrid
        // 
        AvailablePidDataGrid.AllowDrop = true;
        AvailablePidDataGrid.AllowUserToAddRows = false;
        AvailablePidDataGrid.AllowUserToDeleteRows = false;
        AvailablePidDataGrid.AllowUserToResizeRows = false;
        AvailablePidDataGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        AvailablePidDataGrid.BackgroundColor = Color.White;
        AvailablePidDataGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
        dataGridViewCellStyle1.BackColor = SystemColors.Window;
        dataGridViewCellStyle1.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
        dataGridViewCellStyle1.ForeColor = SystemColors.ControlText;
        dataGridViewCellStyle1.SelectionBackColor = SystemColors.Highlight;
        dataGridViewCellStyle1.SelectionForeColor = SystemColors.HighlightText;
        dataGridViewCellStyle1.WrapMode = DataGridViewTriState.False;
        AvailablePidDataGrid.DefaultCellStyle = dataGridViewCellStyle1;
        AvailablePidDataGrid.Dock = DockStyle.Fill;
        AvailablePidDataGrid.EditMode = DataGridViewEditMode.EditProgrammatically;
        AvailablePidDataGrid.EnableHeadersVisualStyles = false;
        AvailablePidDataGrid.Location = new Point(131, 229);
        AvailablePidDataGrid.Margin = new Padding(131, 159, 131, 159);
        AvailablePidDataGrid.Name = "AvailablePidDataGrid";
        AvailablePidDataGrid.ReadOnly = true;
        AvailablePidDataGrid.RowHeadersVisible = false;
        AvailablePidDataGrid.RowHeadersWidth = 164;
        AvailablePidDataGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        AvailablePidDataGrid.Size = new Size(18, 511);
        AvailablePidDataGrid.TabIndex = 4;
        AvailablePidDataGrid.TabStop = false;
        AvailablePidDataGrid.CellMouseDoubleClick += AvailablePidDataGrid_CellMouseDoubleClick;
        AvailablePidDataGrid.SelectionChanged += DataGridView_SelectionChanged;
        AvailablePidDataGrid.DragDrop += DataGridView_DragDrop;
        AvailablePidDataGrid.DragEnter += DataGridView_DragEnter;
        AvailablePidDataGrid.DragOver += DataGridView_DragOver;
        AvailablePidDataGrid.MouseDown += DataGridView_MouseDown;
        AvailablePidDataGrid.MouseMove += DataGridView_MouseMove;
        AvailablePidDataGrid.MouseUp += DataGridView_MouseUp;
        // 
        // CurrentlyCapturedPidsGrid
        // 
        CurrentlyCapturedPidsGrid.AllowDrop = true;
        CurrentlyCapturedPidsGrid.AllowUserToAddRows = false;
        CurrentlyCapturedPidsGrid.AllowUserToDeleteRows = false;
        CurrentlyCapturedPidsGrid.AllowUserToResizeRows = false;
        CurrentlyCapturedPidsGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        CurrentlyCapturedPidsGrid.BackgroundColor = Color.White;
        CurrentlyCapturedPidsGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
        dataGridViewCellStyle2.BackColor = SystemColors.Window;
        dataGridViewCellStyle2.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
        dataGridViewCellStyle2.ForeColor = SystemColors.ControlText;
        dataGridViewCellStyle2.SelectionBackColor = SystemColors.Highlight;
        dataGridViewCellStyle2.SelectionForeColor = SystemColors.HighlightText;
        dataGridViewCellStyle2.WrapMode = DataGridViewTriState.False;
        CurrentlyCapturedPidsGrid.DefaultCellStyle = dataGridViewCellStyle2;
        CurrentlyCapturedPidsGrid.Dock = DockStyle.Fill;
        CurrentlyCapturedPidsGrid.EditMode = DataGridViewEditMode.EditProgrammatically;
        CurrentlyCapturedPidsGrid.EnableHeadersVisualStyles = false;
        CurrentlyCapturedPidsGrid.Location = new Point(131, 39);
        CurrentlyCapturedPidsGrid.Margin = new Padding(131, 159, 131, 159);
        CurrentlyCapturedPidsGrid.Name = "CurrentlyCapturedPidsGrid";
        CurrentlyCapturedPidsGrid.ReadOnly = true;
        CurrentlyCapturedPidsGrid.RowHeadersVisible = false;
        CurrentlyCapturedPidsGrid.RowHeadersWidth = 164;
        CurrentlyCapturedPidsGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        CurrentlyCapturedPidsGrid.Size = new Size(18, 511);
        CurrentlyCapturedPidsGrid.TabIndex = 5;
        CurrentlyCapturedPidsGrid.TabStop = false;
        CurrentlyCapturedPidsGrid.CellMouseDoubleClick += AvailablePidDataGrid_CellMouseDoubleClick;
        CurrentlyCapturedPidsGrid.CellPainting += CurrentlyCapturedPidsGrid_CellPainting;
        CurrentlyCapturedPidsGrid.SelectionChanged += DataGridView_SelectionChanged;
        CurrentlyCapturedPidsGrid.DragDrop += DataGridView_DragDrop;
        CurrentlyCapturedPidsGrid.DragEnter += DataGridView_DragEnter;
        CurrentlyCapturedPidsGrid.DragOver += DataGridView_DragOver;
        CurrentlyCapturedPidsGrid.MouseDown += DataGridView_MouseDown;
        CurrentlyCapturedPidsGrid.MouseMove += DataGridView_MouseMove;
        CurrentlyCapturedPidsGrid.MouseUp += DataGridView_MouseUp;
        // 
        // pidLibraryPanel
        // 
        pidLibraryPanel.AutoSize = true;
        pidLibraryPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        pidLibraryPanel.ColumnCount = 1;
        pidLibraryPanel.ColumnStyles.Add(new ColumnStyle());
        pidLibraryPanel.Controls.Add(label1, 0, 0);
        pidLibraryPanel.Controls.Add(CurrentlyCapturedPidsGrid, 0, 3);
        pidLibraryPanel.Controls.Add(AvailablePidDataGrid, 0, 1);
        pidLibraryPanel.Controls.Add(pidCaptureHeaderPanel, 0, 2);
        pidLibraryPanel.Dock = DockStyle.Fill;
        pidLibraryPanel.Location = new Point(0, 0);
        pidLibraryPanel.Margin = new Padding(4, 4, 4, 4);
        pidLibraryPanel.Name = "pidLibraryPanel";
        pidLibraryPanel.RowCount = 4;
        pidLibraryPanel.RowStyles.Add(new RowStyle());
        pidLibraryPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 28F));
        pidLibraryPanel.RowStyles.Add(new RowStyle());
        pidLibraryPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 28F));
        pidLibraryPanel.Size = new Size(500, 517);
        pidLibraryPanel.TabIndex = 6;
        // 
        // label1
        // 
        label1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        label1.AutoSize = true;
        label1.Font = new Font("Arial", 9F, FontStyle.Bold);
        label1.ImeMode = ImeMode.NoControl;
        label1.Location = new Point(4, 0);
        label1.Margin = new Padding(4, 0, 4, 0);
        label1.Name = "label1";
        label1.Size = new Size(168, 22);
        label1.TabIndex = 4;
        label1.Text = "Available PID Library";
        // 
        // pidCaptureHeaderPanel
        // 
        pidCaptureHeaderPanel.AutoSize = true;
        pidCaptureHeaderPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        pidCaptureHeaderPanel.ColumnCount = 2;
        pidCaptureHeaderPanel.ColumnStyles.Add(new ColumnStyle());
        pidCaptureHeaderPanel.ColumnStyles.Add(new ColumnStyle());
        pidCaptureHeaderPanel.Controls.Add(label2, 0, 0);
        pidCaptureHeaderPanel.Controls.Add(pidLibraryAddRemoveButtonsPanel, 1, 0);
        pidCaptureHeaderPanel.Dock = DockStyle.Fill;
        pidCaptureHeaderPanel.Location = new Point(4, 573);
        pidCaptureHeaderPanel.Margin = new Padding(4, 4, 4, 4);
        pidCaptureHeaderPanel.Name = "pidCaptureHeaderPanel";
        pidCaptureHeaderPanel.RowCount = 1;
        pidCaptureHeaderPanel.RowStyles.Add(new RowStyle());
        pidCaptureHeaderPanel.Size = new Size(574, 91);
        pidCaptureHeaderPanel.TabIndex = 8;
        // 
        // label2
        // 
        label2.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        label2.AutoSize = true;
        label2.Font = new Font("Arial", 9F, FontStyle.Bold);
        label2.ImeMode = ImeMode.NoControl;
        label2.Location = new Point(4, 11);
        label2.Margin = new Padding(4, 0, 4, 0);
        label2.Name = "label2";
        label2.Size = new Size(282, 22);
        label2.TabIndex = 0;
        label2.Text = "Currently capturing PIDs:";
        // 
        // pidLibraryAddRemoveButtonsPanel
        // 
        pidLibraryAddRemoveButtonsPanel.AutoSize = true;
        pidLibraryAddRemoveButtonsPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        pidLibraryAddRemoveButtonsPanel.ColumnCount = 2;
        pidLibraryAddRemoveButtonsPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 28F));
        pidLibraryAddRemoveButtonsPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 28F));
        pidLibraryAddRemoveButtonsPanel.Controls.Add(addToCapturingButton, 0, 0);
        pidLibraryAddRemoveButtonsPanel.Controls.Add(removeFromCapturingButton, 1, 0);
        pidLibraryAddRemoveButtonsPanel.Dock = DockStyle.Fill;
        pidLibraryAddRemoveButtonsPanel.Location = new Point(436, 4);
        pidLibraryAddRemoveButtonsPanel.Margin = new Padding(4, 4, 4, 4);
        pidLibraryAddRemoveButtonsPanel.Name = "pidLibraryAddRemoveButtonsPanel";
        pidLibraryAddRemoveButtonsPanel.RowCount = 1;
        pidLibraryAddRemoveButtonsPanel.RowStyles.Add(new RowStyle());
        pidLibraryAddRemoveButtonsPanel.Size = new Size(343, 165);
        pidLibraryAddRemoveButtonsPanel.TabIndex = 1;
        // 
        // addToCapturingButton
        // 
        addToCapturingButton.Anchor = AnchorStyles.Right;
        addToCapturingButton.AutoSize = true;
        addToCapturingButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        addToCapturingButton.Enabled = false;
        addToCapturingButton.Image = NoiseVibrationHarshness.Properties.Images.GetBitmap41();
        addToCapturingButton.ImageAlign = ContentAlignment.MiddleRight;
        addToCapturingButton.Location = new Point(334, 4);
        addToCapturingButton.Margin = new Padding(4, 4, 4, 4);
        addToCapturingButton.Name = "addToCapturingButton";
        addToCapturingButton.Size = new Size(262, 169);
        addToCapturingButton.TabIndex = 0;
        addToCapturingButton.Text = "Add to capturing list               ";
        addToCapturingButton.TextAlign = ContentAlignment.MiddleLeft;
        addToCapturingButton.TextImageRelation = TextImageRelation.TextBeforeImage;
        addToCapturingButton.UseVisualStyleBackColor = true;
        addToCapturingButton.Click += AddButton_Click;
        // 
        // removeFromCapturingButton
        // 
        removeFromCapturingButton.Anchor = AnchorStyles.Left;
        removeFromCapturingButton.AutoSize = true;
        removeFromCapturingButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        removeFromCapturingButton.Enabled = false;
        removeFromCapturingButton.Image = NoiseVibrationHarshness.Properties.Images.GetBitmap42();
        removeFromCapturingButton.Location = new Point(314, 4);
        removeFromCapturingButton.Margin = new Padding(4, 4, 4, 4);
        removeFromCapturingButton.Name = "removeFromCapturingButton";
        removeFromCapturingButton.Size = new Size(320, 169);
        removeFromCapturingButton.TabIndex = 1;
        removeFromCapturingButton.Text = "               Remove from capturing list";
        removeFromCapturingButton.TextImageRelation = TextImageRelation.ImageBeforeText;
        removeFromCapturingButton.UseVisualStyleBackColor = true;
        removeFromCapturingButton.Click += RemoveButton_Click;
        // 
        // dialogButtonsPanel
        // 
        dialogButtonsPanel.AutoSize = true;
        dialogButtonsPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        dialogButtonsPanel.ColumnCount = 1;
        dialogButtonsPanel.ColumnStyles.Add(new ColumnStyle());
        dialogButtonsPanel.Controls.Add(ApplyButton, 0, 0);
        dialogButtonsPanel.Controls.Add(CancelButton, 0, 1);
        dialogButtonsPanel.Dock = DockStyle.Fill;
        dialogButtonsPanel.Location = new Point(4, 356);
        dialogButtonsPanel.Margin = new Padding(4, 4, 4, 4);
        dialogButtonsPanel.Name = "dialogButtonsPanel";
        dialogButtonsPanel.RowCount = 2;
        dialogButtonsPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 20F));
        dialogButtonsPanel.RowStyles.Add(new RowStyle());
        dialogButtonsPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 19F));
        dialogButtonsPanel.Size = new Size(151, 575);
        dialogButtonsPanel.TabIndex = 6;
        // 
        // deletePidPanel
        // 
        deletePidPanel.AutoSize = true;
        deletePidPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        deletePidPanel.ColumnCount = 1;
        deletePidPanel.ColumnStyles.Add(new ColumnStyle());
        deletePidPanel.Controls.Add(createPidButton, 0, 0);
        deletePidPanel.Controls.Add(deletePidButton, 0, 1);
        deletePidPanel.Controls.Add(importPidButton, 0, 4);
        deletePidPanel.Controls.Add(exportPidButton, 0, 5);
        deletePidPanel.Controls.Add(editPidButton, 0, 2);
        deletePidPanel.Dock = DockStyle.Fill;
        deletePidPanel.Location = new Point(4, 4);
        deletePidPanel.Margin = new Padding(4, 4, 4, 4);
        deletePidPanel.Name = "deletePidPanel";
        deletePidPanel.RowCount = 6;
        deletePidPanel.RowStyles.Add(new RowStyle());
        deletePidPanel.RowStyles.Add(new RowStyle());
        deletePidPanel.RowStyles.Add(new RowStyle());
        deletePidPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 48F));
        deletePidPanel.RowStyles.Add(new RowStyle());
        deletePidPanel.RowStyles.Add(new RowStyle());
        deletePidPanel.Size = new Size(151, 461);
        deletePidPanel.TabIndex = 61;
        // 
        // editPidButton
        // 
        editPidButton.AutoSize = true;
        editPidButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        editPidButton.Dock = DockStyle.Fill;
        editPidButton.Enabled = false;
        editPidButton.Location = new Point(4, 107);
        editPidButton.Margin = new Padding(4, 4, 4, 4);
        editPidButton.Name = "editPidButton";
        editPidButton.Size = new Size(444, 169);
        editPidButton.TabIndex = 2;
        editPidButton.Text = "Edit PID definition";
        editPidButton.UseVisualStyleBackColor = true;
        editPidButton.Click += EditPidButton_Click;
        // 
        // deletePidButton
        // 
        deletePidButton.AutoSize = true;
        deletePidButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        deletePidButton.Dock = DockStyle.Fill;
        deletePidButton.Enabled = false;
        deletePidButton.Location = new Point(4, 251);
        deletePidButton.Margin = new Padding(4, 4, 4, 4);
        deletePidButton.Name = "deletePidButton";
        deletePidButton.Size = new Size(444, 169);
        deletePidButton.TabIndex = 1;
        deletePidButton.Text = "Delete PID definition";
        deletePidButton.UseVisualStyleBackColor = true;
        deletePidButton.Click += DeletePidButton_Click;
        // 
        // createPidButton
        // 
        createPidButton.AutoSize = true;
        createPidButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        createPidButton.Dock = DockStyle.Fill;
        createPidButton.Location = new Point(4, 4);
        createPidButton.Margin = new Padding(4, 4, 4, 4);
        createPidButton.Name = "createPidButton";
        createPidButton.Size = new Size(444, 169);
        createPidButton.TabIndex = 0;
        createPidButton.Text = "Edit PID definition";
        createPidButton.UseVisualStyleBackColor = true;
        createPidButton.Click += CreatePidButton_Click;
        // 
        // importPidButton
        // 
        importPidButton.Dock = DockStyle.Fill;
        importPidButton.Location = new Point(4, 328);
        importPidButton.Margin = new Padding(4, 4, 4, 4);
        importPidButton.Name = "importPidButton";
        importPidButton.Size = new Size(444, 153);
        importPidButton.TabIndex = 3;
        importPidButton.Text = "Import PID data";
        importPidButton.UseVisualStyleBackColor = true;
        importPidButton.Click += ImportPidButton_Click;
        // 
        // exportPidButton
        // 
        exportPidButton.Dock = DockStyle.Fill;
        exportPidButton.Location = new Point(4, 219);
        exportPidButton.Margin = new Padding(4, 4, 4, 4);
        exportPidButton.Name = "exportPidButton";
        exportPidButton.Size = new Size(444, 153);
        exportPidButton.TabIndex = 4;
        exportPidButton.Text = "Export PID data";
        exportPidButton.UseVisualStyleBackColor = true;
        exportPidButton.Click += ExportButton_Click;
        // 
        // basePanel
        // 
        basePanel.AutoSize = true;
        basePanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        basePanel.ColumnCount = 2;
        basePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20F));
        basePanel.ColumnStyles.Add(new ColumnStyle());
        basePanel.Controls.Add(pidCapturePanel, 0, 0);
        basePanel.Controls.Add(sidePanel, 1, 0);
        basePanel.Dock = DockStyle.Fill;
        basePanel.Location = new Point(0, 0);
        basePanel.Margin = new Padding(4, 4, 4, 4);
        basePanel.Name = "basePanel";
        basePanel.RowCount = 1;
        basePanel.RowStyles.Add(new RowStyle());
        basePanel.Size = new Size(576, 577);
        basePanel.TabIndex = 7;
        // 
        // pidCapturePanel
        // 
        pidCapturePanel.AutoSize = true;
        pidCapturePanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        pidCapturePanel.BackColor = Color.White;
        pidCapturePanel.BorderStyle = BorderStyle.Fixed3D;
        pidCapturePanel.Controls.Add(pidLibraryPanel);
        pidCapturePanel.Dock = DockStyle.Fill;
        pidCapturePanel.Location = new Point(4, 4);
        pidCapturePanel.Margin = new Padding(4, 4, 4, 4);
        pidCapturePanel.Name = "pidCapturePanel";
        pidCapturePanel.Size = new Size(578, 579);
        pidCapturePanel.TabIndex = 0;
        // 
        // sidePanel
        // 
        sidePanel.AutoSize = true;
        sidePanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        sidePanel.ColumnCount = 1;
        sidePanel.ColumnStyles.Add(new ColumnStyle());
        sidePanel.Controls.Add(dialogButtonsPanel, 0, 1);
        sidePanel.Controls.Add(deletePidPanel, 0, 0);
        sidePanel.Dock = DockStyle.Fill;
        sidePanel.Location = new Point(580, 4);
        sidePanel.Margin = new Padding(4, 4, 4, 4);
        sidePanel.Name = "sidePanel";
        sidePanel.RowCount = 2;
        sidePanel.RowStyles.Add(new RowStyle());
        sidePanel.RowStyles.Add(new RowStyle());
        sidePanel.Size = new Size(581, 579);
        sidePanel.TabIndex = 1;
        // 
        // ObdiiControllerPopUp
        // 
        AutoScaleDimensions = new SizeF(11F, 21F);
        AutoScaleMode = AutoScaleMode.Font;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
        ClientSize = new Size(576, 577);
        Controls.Add(basePanel);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        Margin = new Padding(4, 4, 4, 4);
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "ObdiiControllerPopUp";
        ShowInTaskbar = false;
        Text = "VCI Configuration";
        FormClosing += MeausurementFeedbackInterpreterCustomFormulaPopUp_FormClosing;
        Load += ObdiiControllerPopUp_Load;
        ((ISupportInitialize)AvailablePidDataGrid).EndInit();
        ((ISupportInitialize)CurrentlyCapturedPidsGrid).EndInit();
        pidLibraryPanel.ResumeLayout(false);
        pidLibraryPanel.PerformLayout();
        pidCaptureHeaderPanel.ResumeLayout(false);
        pidCaptureHeaderPanel.PerformLayout();
        pidLibraryAddRemoveButtonsPanel.ResumeLayout(false);
        pidLibraryAddRemoveButtonsPanel.PerformLayout();
        dialogButtonsPanel.ResumeLayout(false);
        dialogButtonsPanel.PerformLayout();
        deletePidPanel.ResumeLayout(false);
        deletePidPanel.PerformLayout();
        basePanel.ResumeLayout(false);
        basePanel.PerformLayout();
        pidCapturePanel.ResumeLayout(false);
        pidCapturePanel.PerformLayout();
        sidePanel.ResumeLayout(false);
        sidePanel.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
    }

    /// <summary>
    /// Used by UpdateUi to pick library rows to hide: a row whose bound item is not a PID never
    /// matches.
    /// </summary>
    private bool IsInCapturingList((DataGridViewRow Value, ObdiiBase<double>? Type) item)
    {
        return item.Type is not null && _currentCapturingPids.Contains(item.Type);
    }

    /// <summary>
    /// Handler for newly created PIDs: they join the library only, and the user adds them to
    /// capturing separately.
    /// </summary>
    private void UpdateList(ObdiiCustom obdiiCustom)
    {
        _availablePidLibrary.Add(obdiiCustom);

        UpdateUi();
    }
}
