namespace GarraRio.Wpf.SerialDecoding.Table;

using GarraRio.Wpf.Controls.Table;

using Velbebex.Interfaces.Table;

using System;
using System.Globalization;

/// <summary>
/// Converts a multi value converter from a datagrid cell to a desired type.
/// </summary>
internal sealed class SerialDecodingTableCellValueConverter : ILookupConverter {
    /// <summary>
    /// One element of values carries the row index and parameter carries the cell index. Any
    /// missing or out-of-range input yields an empty string instead of throwing.
    /// </summary>
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
        if(values.Length < global::Converters.ValueTable.GetInt(3)) {
            return string.Empty;
        }

        if(values[global::Converters.ValueTable.GetInt(1)] is not int rowIndex
            || rowIndex < global::Converters.ValueTable.GetInt(1)
            || rows.Length <= rowIndex) {
            return string.Empty;
        }

        // rows may hold null entries, and these are treated like rows with no cells.
        var row = rows[rowIndex];
        if(row == null || row.Cells.Count == 0) {
            return string.Empty;
        }

        if(parameter is int index && index >= global::Converters.ValueTable.GetInt(1) && index < row.Cells.Count) {
            // The cell object is returned as is, and the binding converts it for display.
            return row.Cells[index];
        }

        return string.Empty;
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
        // The single-value form wraps the value in a two-element array whose second element is
        // null.
        return Convert(new[] { value, null }, targetType, parameter, culture);
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Sets the source of data to convert. The converter has no way to set that source itself
    /// since it is not aware of what data the datagrid has access to.
    /// </summary>
    /// <param name="sourceArray">The source array of data to convert.</param>
    public void SetSourceArray(ITableRow?[] sourceArray) {
        // A null source is replaced with a placeholder array, so rows is never null.
        rows = sourceArray ?? new ITableRow?[global::Converters.ValueTable.GetInt(1)];
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
        throw new NotSupportedException();
    }

    /// <summary>
    /// This placeholder is used until SetSourceArray supplies the grid's rows.
    /// </summary>
    private ITableRow?[] rows = new ITableRow?[global::Converters.ValueTable.GetInt(1)];
}
