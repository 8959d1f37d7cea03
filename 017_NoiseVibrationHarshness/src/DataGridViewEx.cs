#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using NoiseVibrationHarshness.Vibrations;

#endregion

/// <summary>
///   An updated version of the build-in DataGridView. Includes the ability to auto hide unused columns.
///   Implments a double-bufferd datagridview control.
/// </summary>
internal sealed class ColumnFilterGrid : DataGridView
{
    #region Filed Declarations

    /// <summary>
    /// Win32 WS_EX_COMPOSITED extended window style. It paints the window and its children
    /// bottom-to-top with double buffering.
    /// </summary>
    private const int WsExComposited = 0x02000000;
    /// <summary>
    /// Win32 WM_ERASEBKGND message id.
    /// </summary>
    private const int WmEraseBackground = 0x0014;

    /// <summary>
    /// Whether the composited extended window style is applied.
    /// </summary>
    private readonly bool _useCompositedStyle;

    /// <summary>
    ///   The base extended style, captured on demand.
    /// </summary>
    private int _extendedStyles;

    private bool _customPaint;
    private bool _keepMinimumWidth;

    #endregion

    #region Constructors

    /// <summary>
    ///   Initializes a new instance of the <see cref="ColumnFilterGrid" /> class.
    /// </summary>
    internal ColumnFilterGrid()
    {
        _useCompositedStyle = true;
        // -1 means the base extended style has not been captured yet; CreateParams fills it in on
        // first read.
        _extendedStyles = -1;
        _customPaint = true;

        // Set Optimized Double Buffer to reduce flickering
        SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

        // Enable the DoubleBuffered property.
        DoubleBuffered = true;
    }

    #endregion

    #region Public Methods

    public bool IsCustomPaintEnabled()
    {
        return _customPaint;
    }

    public void SetCustomPaint(bool enabled)
    {
        if (_customPaint == enabled)
            return;
        _customPaint = enabled;
        // Only changes the control style when the flag actually flips, so repeated calls with the
        // same value do nothing.
        SetStyle(ControlStyles.EnableNotifyMessage, enabled);
    }

    public bool GetKeepMinimumWidth()
    {
        return _keepMinimumWidth;
    }

    public void SetKeepMinimumWidth(bool keepMinimumWidth)
    {
        _keepMinimumWidth = keepMinimumWidth;
    }

    #endregion

    #region Methods

    protected override CreateParams CreateParams
    {
        get
        {
            // The base extended style is captured only once and kept for later reads.
            if (_extendedStyles == -1)
            {
                _extendedStyles = base.CreateParams.ExStyle;
            }

            var baseParams = base.CreateParams;

            if (_useCompositedStyle)
            {
                // The composited bit is ORed onto a fresh copy of the base params on every read.
                baseParams.ExStyle |= WsExComposited;
            }
            else
            {
                baseParams.ExStyle = _extendedStyles;
            }

            return baseParams;
        }
    }

    /// <summary>
    ///   Returns true if a cell value is empty or DbNull
    /// </summary>
    /// <param name="c"> </param>
    /// <returns> </returns>
    public static bool IsCellBlank(DataGridViewCell c)
    {
        var cellValue = c.Value;
        // Blank means null, DBNull or exactly the empty string. Whitespace strings and non-string
        // values count as filled, because the "as string" cast turns them into null, which never
        // equals string.Empty.
        return cellValue is null or DBNull || cellValue as string == string.Empty;
    }

    protected override void OnColumnWidthChanged(DataGridViewColumnEventArgs e)
    {
        base.OnColumnWidthChanged(e);
        if (GetKeepMinimumWidth())
        {
            // MinimumWidth only ever grows. For example, with minimum 40 and width 75 the minimum
            // becomes 75, and a later width of 50 leaves it at 75.
            e.Column.MinimumWidth = Math.Max(e.Column.MinimumWidth, e.Column.Width);
        }
    }

    protected override void WndProc(ref Message msg)
    {
        if (IsCustomPaintEnabled())
        {
            base.WndProc(ref msg);
        }
        else
        {
            // With custom paint off, background erase messages are swallowed so the grid is not
            // cleared before it is painted.
            if (msg.Msg != WmEraseBackground)
                base.WndProc(ref msg);
        }
    }

    /// <summary>
    ///   Adjust the bounds as new rows are added
    /// </summary>
    protected override void OnRowsAdded(DataGridViewRowsAddedEventArgs e)
    {
        base.OnRowsAdded(e);
        // Sizing runs before hiding, so the width computed here still counts columns that
        // HideEmptyColumns is about to hide.
        AutoFixSize();
        HideEmptyColumns();
    }

    /// <summary>
    ///   Adjust the bounds as rows are removed.
    /// </summary>
    protected override void OnRowsRemoved(DataGridViewRowsRemovedEventArgs e)
    {
        base.OnRowsRemoved(e);
        // Column visibility is only re-evaluated when rows are added, not when they are removed.
        AutoFixSize();
    }

    /// <summary>
    /// Caps the grid at the size of its content. An empty grid, or one in design mode, keeps its
    /// previous MaximumSize.
    /// </summary>
    private void AutoFixSize()
    {
        // Don't do it if we are in Design mode
        if (DesignMode || RowCount == 0)
            return;

        // Height is the header plus every row. For example, a 22px header and three 20px rows give
        // 82.
        var height = ColumnHeadersHeight;
        for (var i = 0; i < RowCount; i = i + 1)
        {
            height = height + (Rows[i].Height);
        }

        var width = 0;
        // Repeat for columns
        for (var j = 0; j < ColumnCount; j = j + 1)

        {
            var c = Columns[j];
            if (c.Visible)
            {
                // Each visible column contributes its preferred all-cells width, but never less
                // than its MinimumWidth.
                var tw = Math.Max(c.GetPreferredWidth(DataGridViewAutoSizeColumnMode.AllCells, true),
                                  c.MinimumWidth);
                width = width + tw;
            }
        }

        MaximumSize = new Size(width, height);
    }

    private IEnumerable<DataGridViewColumn> EmptyColumns()
    {
        return ColumnsRange().Where(IsColumnEmpty);
    }

    private IEnumerable<DataGridViewColumn> ColumnsRange()
    {
        return Columns.Cast<DataGridViewColumn>();
    }

    private void HideEmptyColumns()
    {
        // Materialised once, so each column is scanned a single time rather than once per Contains
        // call.
        var emptyColumns = EmptyColumns().ToArray();

        foreach (var column in ColumnsRange())
        {
            var isEmpty = emptyColumns.Contains(column);
            // All() is true for an empty row set, so with no rows every column would be hidden.
            column.Visible = !isEmpty;
        }
    }

    /// <summary>
    ///   Determine whether the column is "empty", which is true if all
    ///   cells are empty.
    /// </summary>
    /// <param name="col"> </param>
    /// <returns> </returns>
    private bool IsColumnEmpty(DataGridViewColumn col)
    {
        // Cells are looked up by the column's Index, so this relies on each row having a cell at
        // that position.
        return Rows.Cast<DataGridViewRow>().All(row => IsCellBlank(row.Cells[col.Index]));
    }

    #endregion
}

/// <summary>
/// Groups a table with its vibration type and list. Only the table is disposed here; the list is
/// not.
/// </summary>
internal sealed class VibrationDataSet : IDisposable
{
    private readonly IList<Vibration> vibrations;
    private readonly DataTable _table;
    private readonly VibrationType vibrationType;

    public VibrationDataSet(DataTable table, VibrationType vibrationType, IList<Vibration> vibrations)
    {
        this.vibrations = vibrations;
        _table = table;
        this.vibrationType = vibrationType;
    }

    public IList<Vibration> GetVibrations()
    {
        return vibrations;
    }

    public DataTable GetDataTable()
    {
        return _table;
    }

    public VibrationType GetVibrationType()
    {
        return vibrationType;
    }

    public string GetVibrationTypeInfo()
    {
        return VibrationHelp.GetInformationForVibrationType(GetVibrationType());
    }
    public bool HasRows()
    {
        var tbl = GetDataTable();
        // A null table gives false, because a lifted comparison with null is false.
        return tbl?.Rows.Count > 0;
    }

    public void Dispose()
    {
        var a = GetDataTable();
        if (a == null)
            return;

        // A null table makes Dispose do nothing.
        a.Dispose();
    }
}
