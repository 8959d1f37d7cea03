namespace QuavoRix.CsvSupport.CsvReader;

/// <summary>
/// The errors a <see cref="CsvReader"/> can find in the CSV data.
/// </summary>
public enum CsvError
{
    /// <summary>The data ended inside a quoted value.</summary>
    MissingEndingQuote,

    /// <summary>A quote appeared inside a value that was not quoted.</summary>
    OddNumberOfQuotes,

    /// <summary>A closing quote was followed by something other than a separator or a line end.</summary>
    MissingSeparatorAfterQuote,
}

/// <summary>
/// Returned by <see cref="CsvReader.ReadValue"/> when the data holds an error; the reader reads nothing after it.
/// </summary>
public class DataErrorCsvValue : BaseCsvValue
{
    /// <summary>
    /// The indexes are those of the value the reader was on when it found the error.
    /// </summary>
    public DataErrorCsvValue(int columnIndex, int rowIndex, CsvError error)
    {
        ColumnIndex = columnIndex;
        RowIndex = rowIndex;
        Error = error;
    }

    /// <summary>The zero-based column index of the value in error.</summary>
    public int ColumnIndex { get; }

    /// <summary>The zero-based row index of the value in error.</summary>
    public int RowIndex { get; }

    /// <summary>
    /// Which rule the data broke. ReadValue keeps returning this same object on every later call.
    /// </summary>
    public CsvError Error { get; }
}

/// <summary>
/// Returned by <see cref="CsvReader.ReadValue"/> after the last value of a line.
/// </summary>
public class EndOfLineCsvValue : BaseCsvValue
{
}

/// <summary>
/// Returned by <see cref="CsvReader.ReadValue"/> when the data has no more values.
/// </summary>
public class EndOfStreamCsvValue : BaseCsvValue
{
}
