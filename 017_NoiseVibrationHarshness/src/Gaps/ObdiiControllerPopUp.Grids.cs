using System.Linq;
using System.Windows.Forms;
using Velbebex.Automotive.OBD.Commands;

namespace NoiseVibrationHarshness.Gui.NVHDatabase;

// The selection and drag handlers of the two PID lists.
public partial class ObdiiControllerPopUp
{
    /// <summary>Keeps the selected rows of the list that changed and enables the buttons they allow.</summary>
    private void DataGridView_SelectionChanged(object? sender, System.EventArgs e)
    {
        if (sender is not DataGridView grid)
        {
            return;
        }

        _rows = grid.SelectedRows.Cast<DataGridViewRow>().Where(x => x.Visible).ToList();
        bool fromLibrary = grid.Name == AvailablePidDataGrid.Name;
        bool singleCustomPid = _rows.Count == 1 && _rows[0].DataBoundItem is ObdiiCustom;

        addToCapturingButton.Enabled = fromLibrary && _rows.Count > 0;
        removeFromCapturingButton.Enabled = !fromLibrary && _rows.Count > 0;
        editPidButton.Enabled = singleCustomPid;
        deletePidButton.Enabled = fromLibrary && _rows.Count > 0 && _rows.All(x => x.DataBoundItem is ObdiiCustom);
    }

    /// <summary>Starts dragging the selected rows of the list the mouse went down on.</summary>
    private void DataGridView_MouseDown(object? sender, MouseEventArgs e)
    {
        if (sender is not DataGridView grid || (e.Button & MouseButtons.Left) != MouseButtons.Left)
        {
            return;
        }

        _dragGridName = grid.Name;
        _dragging = grid.HitTest(e.X, e.Y).RowIndex >= 0;
        DataGridView_SelectionChanged(grid, System.EventArgs.Empty);
    }
}
