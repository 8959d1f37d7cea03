namespace QuavoRix.CsvSupport.CsvReader;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// ReadValue yields one item per call. It returns a CsvValue for each value, an end-of-line marker
/// after the last value of a line, an end-of-stream marker at the end, or a data error. After an
/// error it returns that error forever.
/// </summary>
public class CsvReader : IDisposable
{
  /// <summary>
  /// Set only by the constructors that create their own StreamReader. Dispose disposes only this
  /// one, so a StreamReader passed in stays with the caller.
  /// </summary>
  private StreamReader ownedStreamReader;
  private int rowIndex;
  private int columnIndex;
  /// <summary>
  /// Set after a value that ended a line, so that the next ReadValue returns the end-of-line marker
  /// before reading on.
  /// </summary>
  private bool endOfLinePending;
  private bool endOfCsvFile;
  private DataErrorCsvValue lastError;
  private StreamReader streamReader;
  private char separator;
  private char quote;
  private bool detectEmptyLines;
  private bool omitFinalEmptyLine;

  /// <summary>
  /// Default constructor.
  /// </summary>
  /// <param name="streamReader">A stream reader.</param>
  /// <param name="separator">The separator to use. The default value is ','.</param>
  /// <param name="quote">The character to use when quoting CSV values. The default value is '\"'.</param>
  /// <param name="detectEmptyLines">
  /// If true, then this reader will ignore all empty lines. Otherwise it will include
  /// them when reading the lines. Default value is true.
  /// </param>
  /// <param name="omitFinalEmptyLine">
  /// If true, then the final empty line is not included when the file or string is read. Default
  /// value is true.
  /// </param>
  public CsvReader(
    StreamReader streamReader,
    char separator = ',',
    char quote = '"',
    bool detectEmptyLines = true,
    bool omitFinalEmptyLine = true)
  {
    this.ConstructorCore(streamReader, separator, quote, detectEmptyLines, omitFinalEmptyLine);
  }

  /// <summary>Constructs a new text file manager.</summary>
  /// <param name="stream">The stream to a text file.</param>
  /// <param name="separator">The separator to use. The default value is ','.</param>
  /// <param name="quote">The character to use when quoting CSV values. The default value is '\"'.</param>
  /// <param name="detectEmptyLines">
  /// If true, then this reader will ignore all empty lines. Otherwise it will include
  /// them when reading the lines. Default value is true.
  /// </param>
  /// <param name="omitFinalEmptyLine">
  /// If true, then the final empty line is not included when the file or string is read. Default
  /// value is true.
  /// </param>
  public CsvReader(
    Stream stream,
    char separator = ',',
    char quote = '"',
    bool detectEmptyLines = true,
    bool omitFinalEmptyLine = true)
  {
    this.ownedStreamReader = new StreamReader(stream);
    this.ConstructorCore(this.ownedStreamReader, separator, quote, detectEmptyLines, omitFinalEmptyLine);
  }

  /// <summary>
  /// Constructs a new CSV file reader.
  /// </summary>
  /// <param name="path">The path to the text file.</param>
  /// <param name="separator">The separator to use. The default value is ','.</param>
  /// <param name="quote">The character to use when quoting CSV values. The default value is '\"'.</param>
  /// <param name="detectEmptyLines">
  /// If true, then this reader will ignore all empty lines. Otherwise it will include
  /// them when reading the lines. Default value is true.
  /// </param>
  /// <param name="omitFinalEmptyLine">
  /// If true, then the final empty line is not included when the file or string is read. Default
  /// value is true.
  /// </param>
  public CsvReader(string path, char separator = ',', char quote = '"', bool detectEmptyLines = true,
    bool omitFinalEmptyLine = true)
  {
    this.ownedStreamReader = new StreamReader(path);
    this.ConstructorCore(this.ownedStreamReader, separator, quote, detectEmptyLines, omitFinalEmptyLine);
  }

  /// <summary>
  /// Shared marker instances that carry no data. Callers tell them apart by type.
  /// </summary>
  private readonly EndOfLineCsvValue theEndOfLine = new EndOfLineCsvValue();
  private readonly EndOfStreamCsvValue theEndOfStream = new EndOfStreamCsvValue();

  /// <summary>Disposes this object.</summary>
  /// <param name="disposing">
  /// A value of true if this function was called by the <see cref="Dispose()" />
  /// function, and a value of false if it was called by the destructor.
  /// </param>
  protected virtual void Dispose(bool disposing)
  {
    // When called with false, nothing is touched.
    if (disposing)
    {
      if (this.ownedStreamReader != null)
      {
        this.ownedStreamReader.Dispose();
        // Cleared so that a second Dispose does nothing.
        this.ownedStreamReader = null;
      }
    }
  }

  public void Dispose()
  {
    this.Dispose(disposing: true);
    GC.SuppressFinalize(obj: this);
  }

  /// <summary>
  /// The index of the row that was most recently read.
  /// </summary>
  public int RowIndex { get => this.rowIndex; set => this.rowIndex = value; }

  /// <summary>
  /// The index of the column that was most recently read.
  /// </summary>
  public int ColumnIndex { get => this.columnIndex; set => this.columnIndex = value; }

  /// <summary>Sets the last error value.</summary>
  /// <param name="error">The new error.</param>
  private void SetLastError(DataErrorCsvValue error) => LastError = error;

  /// <summary>
  /// This function will return true if the given string only contains quote characters.
  /// </summary>
  /// <param name="stringBuilder">A string builder to search.</param>
  /// <returns>False if the string builder contains at least one non-quote character.</returns>
  private static bool IsOnlyQuoteString(StringBuilder stringBuilder)
  {
    // An empty builder counts as only quotes, which lets a quote open a value at its start.
    for (var i = 0; i < stringBuilder.Length; i++)
    {
      if (stringBuilder[index: i] == '\"')
      {
        continue;
      }

      return false;
    }

    return true;
  }

  /// <summary>
  /// The last error that was found while reading.
  /// </summary>
  public DataErrorCsvValue LastError { get => this.lastError; private set => this.lastError = value; }

  /// <summary>
  /// The stream reader that was used to create this object.
  /// </summary>
  public StreamReader StreamReader { get => this.streamReader; private set => this.streamReader = value; }

  /// <summary>
  /// The character to use as a separator between fields.
  /// </summary>
  public char Separator { get => this.separator; private set => this.separator = value; }

  /// <summary>
  /// The character to use as a quote for the fields. Normally this should be set to '\"', quotation mark.
  /// </summary>
  public char Quote { get => this.quote; private set => this.quote = value; }

  /// <summary>
  /// If true, then any line with no characters will be omitted when the lines are
  /// read.
  /// </summary>
  public bool DetectEmptyLines { get => this.detectEmptyLines; private set => this.detectEmptyLines = value; }

  /// <summary>
  /// If true, then the final empty line is not included when the file or string is read.
  /// </summary>
  public bool OmitFinalEmptyLine { get => this.omitFinalEmptyLine; private set => this.omitFinalEmptyLine = value; }

  protected void ConstructorCore(
    StreamReader streamReader,
    char separator = ',',
    char quote = '"',
    bool detectEmptyLines = true,
    bool omitFinalEmptyLine = true)
  {
    this.StreamReader = streamReader;
    this.Separator = separator;
    this.Quote = quote;
    this.DetectEmptyLines = detectEmptyLines;
    this.OmitFinalEmptyLine = omitFinalEmptyLine;
  }

  /// <summary>
  /// Checks whether a value that ended a line is an empty line that the reader should ignore,
  /// and whether the end of the stream was reached.
  /// </summary>
  /// <param name="value">The current value.</param>
  /// <returns>The value to return to the caller.</returns>
  private BaseCsvValue CheckFinalLine(CsvValue value)
  {
    BaseCsvValue nextValue = value;

    // An unquoted empty value in column 0 is a blank line. It becomes an end-of-line marker
    // instead of a value, so ReadLine skips it.
    if (this.DetectEmptyLines && IsValueEmpty(value))
    {
      // Peek of -1 means the line break was the last thing in the data, as in "a,b\n". The empty
      // line after it is then reported as the end of the stream.
      if (this.OmitFinalEmptyLine && this.StreamReader.Peek() == -1)
      {
        nextValue = theEndOfStream;
        this.endOfCsvFile = true;
      }
      else
      {
        nextValue = theEndOfLine;
      }
    }
    else if (this.OmitFinalEmptyLine && this.StreamReader.Peek() == -1)
    {
      this.endOfLinePending = false;
      this.endOfCsvFile = true;
    }
    else
    {
      // The end of the line is returned with the next call.
      this.endOfLinePending = true;
    }

    return nextValue;
  }

  /// <summary>
  /// Reads a line from the stream and returns the values.
  /// </summary>
  /// <returns>True if a line was successfully read, or false if the end of the features was reached.</returns>
  public bool ReadLine()
  {
    List<CsvValue> columnValues;
    return this.ReadLine(out columnValues);
  }

  /// <summary>
  /// Reads a line from the stream and returns the values.
  /// </summary>
  /// <param name="lineValues">The values found in the line.</param>
  /// <returns>True if a line was successfully read, or false if the end of the features was reached.</returns>
  public bool ReadLine(out List<CsvValue> lineValues)
  {
    // If the end of the CSV data was already reached, then there is
    // nothing more to read.
    if (this.endOfCsvFile)
    {
      // Callers get an empty list, never null.
      lineValues = new List<CsvValue>();
      return false;
    }

    lineValues = new List<CsvValue>();

    while (true)
    {
      BaseCsvValue baseValue = this.ReadValue();
      if (baseValue is CsvValue value)
      {
        lineValues.Add(item: value);
      }
      else
      {
        // Values gathered before the error are handed out as a line. The next call gets the error
        // again at once and returns false.
        if (baseValue is DataErrorCsvValue)
        {
          // Something bad happened.
          return lineValues.Count > 0;
        }
        else if (baseValue is EndOfLineCsvValue)
        {
          // We read to the end of the line.
          if (lineValues.Count > 0)
          {
            // An end-of-line marker with no values, such as a skipped blank line, loops on to the
            // next line.
            return true;
          }
        }
        else if (baseValue is EndOfStreamCsvValue)
        {
          // We read to the end of the text data source.
          break;
        }
      }
    }

    // Returns true at end of stream only when the last line had values.
    return lineValues.Count > 0;
  }

  /// <summary>
  /// Reads a line from the stream and returns the values.
  /// </summary>
  /// <param name="lineValues">The values as strings.</param>
  /// <returns>True if a line was successfully read, or false if the end of the features was reached.</returns>
  public bool ReadLine(out string[] lineValues)
  {
    bool valueWasRead = this.ReadLine(out List<CsvValue> csvValues);

    if (valueWasRead == false)
    {
      lineValues = new string[0];
      return valueWasRead;
    }

    lineValues = new string[csvValues.Count];

    for (int i = 0; i < csvValues.Count; i++)
    {
      lineValues[i] = csvValues[index: i].Text;
    }

    return valueWasRead;
  }

  /// <summary>
  /// Reads all remaining lines in the CSV file.
  /// </summary>
  /// <returns>An array of arrays containing all of the header values and remaining entries in each line.</returns>
  public List<string[]> ReadLines()
  {
    List<string[]> features = new List<string[]>();

    for (; ; )
    {
      bool valueWasRead = this.ReadLine(lineValues: out string[] features2);

      if (valueWasRead == false)
      {
        break;
      }

      features.Add(item: features2);
    }
    
    return features;
  }

  /// <summary>
  /// Reads all remaining lines in the CSV file.
  /// </summary>
  /// <param name="maxLinesToRead">The maximum number of lines to read.</param>
  /// <returns>An array of arrays containing all of the header values and remaining entries in each line.</returns>
  /// <remarks>
  /// This version will return a set of all strings.
  /// </remarks>
  public List<string[]> ReadLines(int maxLinesToRead)
  {
    List<string[]> features = new List<string[]>();

    for (; ; )
    {
      // A maxLinesToRead of zero or less reads nothing.
      if (features.Count >= maxLinesToRead)
      {
        break;
      }

      bool valueWasRead = this.ReadLine(lineValues: out string[] features2);

      if (valueWasRead == false)
      {
        break;
      }

      features.Add(item: features2);
    }

    return features;
  }

  /// <summary>
  /// Reads a line from the stream and returns just the values for the column indexes provided.
  /// </summary>
  /// <param name="columnValues">The values as Csv values.</param>
  /// <param name="columnIndexes">A series of column indexes.</param>
  /// <param name="lineValueCount">The number of values in the line.</param>
  /// <returns>True if a line was successfully read, or false if the end of the features was reached.</returns>
  public bool ReadLine(out List<CsvValue> columnValues, int[] columnIndexes, out int lineValueCount)
  {
    // One entry per requested index, in the order given. An index outside the line gives null.
    // Line "a,b" with indexes {1, 5, -1} gives {b, null, null} and lineValueCount 2.
    columnValues = new List<CsvValue>(columnIndexes.Length);
    bool valueWasRead = this.ReadLine(out List<CsvValue> lineValues);
    lineValueCount = lineValues.Count;
    int i;

    for (i = 0; i < columnIndexes.Length; i++)
    {
      int columnIndex = columnIndexes[i];

      if (columnIndex >= 0 && columnIndex < lineValues.Count)
      {
        columnValues.Add(lineValues[index: columnIndex]);
      }
      else
      {
        columnValues.Add(null);
      }
    }

    return valueWasRead;
  }

  /// <summary>
  /// Reads a line from the stream and returns just the values for the column indexes provided.
  /// </summary>
  /// <param name="columnValues">The values as Csv values.</param>
  /// <param name="columnIndexes">A series of column indexes.</param>
  /// <returns>True if a line was successfully read, or false if the end of the features was reached.</returns>
  public bool ReadLine(out List<CsvValue> columnValues, int[] columnIndexes)
  {
    return this.ReadLine(out columnValues, columnIndexes, out int lineValueCount);
  }

  /// <summary>
  /// Reads a line from the stream and returns just the values for the column indexes provided.
  /// </summary>
  /// <param name="columnValues">The values as strings.</param>
  /// <param name="columnIndexes">A series of column indexes.</param>
  /// <param name="lineValueCount">The number of values in the line.</param>
  /// <returns>True if a line was successfully read, or false if the end of the features was reached.</returns>
  public bool ReadLine(out string[] columnValues, int[] columnIndexes, out int lineValueCount)
  {
    bool valueWasRead = this.ReadLine(
      out List<CsvValue> lineValues,
      columnIndexes,
      out lineValueCount);

    // lineValues here is the selected list, so its length equals columnIndexes.Length.
    columnValues = new string[lineValues.Count];

    for (int i = 0; i < columnValues.Length; i++)
    {
      if (lineValues[index: i] == null)
      {
        columnValues[i] = null;
      }
      else
      {
        columnValues[i] = lineValues[index: i].Text;
      }
    }

    return valueWasRead;
  }

  /// <summary>
  /// Reads a line from the stream and returns just the values for the column indexes provided.
  /// </summary>
  /// <param name="columnValues">The values as strings.</param>
  /// <param name="columnIndexes">A series of column indexes.</param>
  /// <returns>True if a line was successfully read, or false if the end of the features was reached.</returns>
  public bool ReadLine(out string[] columnValues, int[] columnIndexes)
  {
    return this.ReadLine(out columnValues, columnIndexes, out int lineValueCount);
  }

  /// <summary>
  /// Verified that the value is empty.
  /// </summary>
  /// <param name="value">A value.</param>
  /// <returns>True if it has no characters.</returns>
  private static bool IsValueEmpty(CsvValue value)
  {
    // Only an unquoted empty value in column 0 counts. A quoted "" on its own line is kept as a
    // value.
    return value.ColumnIndex == 0 && value.Text.Length == 0 && value.WasQuoted == false;
  }

  /// <summary>
  /// Reads the next Csv value from the file.
  /// </summary>
  /// <returns>The next value.</returns>
  public BaseCsvValue ReadValue()
  {
    // If we already generated an error, then don't try to read anything else.
    if (this.LastError != null)
    {
      // Once an error is set, reading never resumes.
      return LastError;
    }

    // If the previous value ended a line, then return the end of the line.
    if (this.endOfLinePending)
    {
      this.endOfLinePending = false;
      return theEndOfLine;
    }

    // Check to see if we are done.
    if (this.endOfCsvFile)
    {
      return theEndOfStream;
    }

    // The value takes the current row and column before the counters move past it.
    CsvValue value = new CsvValue(columnIndex: this.ColumnIndex, rowIndex: this.RowIndex);
    // Only an initial capacity; longer values grow the builder.
    StringBuilder stringBuilder = new StringBuilder(capacity: 2 * 20);
    bool valueQuoted = Convert.ToBoolean(0);

    while (true)
    {
      int nextCharInt = this.StreamReader.Read();

      // At the end of the data, an open quote is an error. Otherwise the gathered text is the
      // final value. An empty one in column 0 becomes end of stream, but "a," at the end still
      // yields an empty value for column 1.
      if (nextCharInt == -1)
      {
        // We've reached the end of the data source.
        if (valueQuoted)
        {
          // The scope of the error indicates that we reached the end of the stream.
          this.SetLastError(new DataErrorCsvValue(value.ColumnIndex, value.RowIndex, CsvError.MissingEndingQuote));
          return LastError;
        }
        else
        {
          value.SetText(stringBuilder.ToString());
          value.SetWasQuoted(false);
          this.endOfCsvFile = true;

          if (this.DetectEmptyLines && IsValueEmpty(value))
          {
            return theEndOfStream;
          }

          return value;
        }
      }

      char nextChar = (char)nextCharInt;

      if (valueQuoted)
      {
        // The value is quoted.
        if (nextChar == this.Quote)
        {
          // Check to see if this is an embedded quote.
          int peekChar = this.StreamReader.Peek();
          // Tells whether this quote and the next together stand for one literal quote.
          bool handled = Convert.ToBoolean(0);

          if (peekChar != -1)
          {
            char peekChar2 = (char)peekChar;

            // A doubled quote inside a quoted value adds a single quote: "a""b" gives a"b.
            if (peekChar2 == this.Quote)
            {
              this.StreamReader.Read();
              handled = Convert.ToBoolean(1);
              stringBuilder.Append(this.Quote);
            }
          }

          if (handled)
          {
            // This was a double embedded quote. Watch next character.
            continue;
          }

          // This is the closing quote.
          // Save all of the text read up to this point.
          value.SetText(stringBuilder.ToString());
          value.SetWasQuoted(true);

          while (true)
          {
            peekChar = this.StreamReader.Peek();
            bool peekNull = peekChar == -1;

            if (peekNull == false)
            {
              char peekChar2 = (char)peekChar;

              // Quote characters right after the closing quote are consumed and dropped.
              if (peekChar2 == '\"')
              {
                this.StreamReader.Read();
              }
              else if (peekChar2 == this.Separator)
              {
                // Consume the separator.
                this.StreamReader.Read();
                // The column advances here and at an unquoted separator. A line break resets it to
                // 0.
                ++this.ColumnIndex;
                return value;
              }
              else if (peekChar2 == '\r')
              {
                // We reached the end of the line.
                this.StreamReader.Read();

                // \r\n counts as one line break, and a lone \r also ends the line.
                if (this.StreamReader.Peek() == '\n')
                {
                  // This eats the \n in the \r\n pair.
                  this.StreamReader.Read();
                }

                ++this.RowIndex;
                this.ColumnIndex = 0;
                return CheckFinalLine(value);
              }
              else if (peekChar == '\n')
              {
                // We reached the end of the line.
                this.StreamReader.Read();
                ++this.RowIndex;
                this.ColumnIndex = 0;
                return CheckFinalLine(value);
              }
              else
              {
                // This is an error.
                this.SetLastError(new DataErrorCsvValue(value.ColumnIndex, value.RowIndex,
                  CsvError.MissingSeparatorAfterQuote));
                return LastError;
              }
            }

            // Reached only after a dropped quote was consumed, so the next character is examined.
            if (peekNull == false)
            {
              continue;
            }

            // A closing quote at the very end of the data ends the stream. The next call returns
            // end of stream.
            this.endOfCsvFile = Convert.ToBoolean(1);
            return value;
          } // while
        }
        else
        {
          // Append any character.
          stringBuilder.Append(nextChar);
        }
      }
      else
      {
        // The value is not quoted.
        if (nextChar == this.Quote)
        {
          // An opening quote may only follow other quotes.
          if (IsOnlyQuoteString(stringBuilder))
          {
            // Watch for the closing quotation mark.
            valueQuoted = Convert.ToBoolean(1);
            stringBuilder.Clear();
          }
          else
          {
            // Generate an error.
            this.SetLastError(new DataErrorCsvValue(this.ColumnIndex, this.RowIndex, CsvError.OddNumberOfQuotes));
            return LastError;
          }
        }
        else if (nextChar == this.Separator)
        {
          // Set the last value.
          ++this.ColumnIndex;
          value.SetText(stringBuilder.ToString());
          value.SetWasQuoted(false);
          return value;
        }
        else if (nextChar == '\n')
        {
          // We reached the end of the line.
          ++this.RowIndex;
          this.ColumnIndex = 0;
          value.SetText(stringBuilder.ToString());
          value.SetWasQuoted(false);
          return this.CheckFinalLine(value);
        }
        else if (nextChar == '\r')
        {
          // We reached the end of the line.
          if (this.StreamReader.Peek() == '\n')
          {
            // Read the second character of the PC RN version.
            this.StreamReader.Read();
          }

          ++this.RowIndex;
          this.ColumnIndex = 0;
          value.SetText(stringBuilder.ToString());
          value.SetWasQuoted(false);
          return this.CheckFinalLine(value);
        }
        else
        {
          // Append any character.
          stringBuilder.Append(nextChar);
        }
      }
    }
  }
}; // END CsvReader
