namespace QuavoRix.CsvSupport.CsvReader;

/// <summary>
/// One parsed CSV field with its position. Text and quoting are set only from inside the assembly,
/// and the position is fixed at construction.
/// </summary>
public class CsvValue : BaseCsvValue
{
  /// <summary>The quote character of CSV values.</summary>
  public const char Quote = '"';

  private bool wasQuoted;
  private string text;
  private readonly int columnIndex;
  private readonly int rowIndex;

  public CsvValue() : this(0, 0)
  {
  }

  public CsvValue(int columnIndex, int rowIndex)
  {
    // Text starts empty rather than null, so a value that SetText never touched reads as an empty
    // string.
    this.text = string.Empty;

    this.columnIndex = columnIndex;
    this.rowIndex = rowIndex;
  }

  internal void SetText(string text) => this.Text = text;

  /// <summary>
  /// Returns true if the value was quoted in the CSV file.
  /// </summary>
  public bool WasQuoted { get => this.wasQuoted; private set => this.wasQuoted = value; }
  
  internal void SetWasQuoted(bool newWasQuoted) => this.WasQuoted = newWasQuoted;

  /// <summary>
  /// The text used to format the value as a string.
  /// </summary>
  public string Text { get => this.text; private set => this.text = value; }

  /// <summary>
  /// The zero-based column index.
  /// </summary>
  public int ColumnIndex { get => this.columnIndex; }

  /// <summary>
  /// The zero-based row index.
  /// </summary>
  public int RowIndex { get => this.rowIndex; }
}
