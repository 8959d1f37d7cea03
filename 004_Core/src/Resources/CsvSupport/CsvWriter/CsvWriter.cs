using System;
using System.IO;
using System.Text;

namespace QuavoRix.CsvSupport.CsvWriter;

/// <summary>
/// A helper class for writing data in the CSV format.
/// </summary>
public class CsvWriter : IDisposable
{
    private char separator;
    private char quote;
    private QuotingPolicy quotingPolicy;
    /// <summary>
    /// Set by NewLine and consumed before the next value or line, so a line break is only written
    /// when something follows it.
    /// </summary>
    private bool newLinePending;
    private StreamWriter streamWriter;
    /// <summary>
    /// Set only by the constructors that create their own StreamWriter. A StreamWriter passed in by
    /// the caller leaves this null and is never flushed or disposed by this class.
    /// </summary>
    private StreamWriter toDispose;
    /// <summary>
    /// Number of values written on the current line. Zero means the next value gets no leading
    /// separator.
    /// </summary>
    private int offset;

    /// <summary>
    /// Gets the <see cref="StreamWriter"/> object used to write data.
    /// </summary>
    public StreamWriter StreamWriter => streamWriter;

    /// <summary>
    /// Gets the character used to separate values in a row.
    /// </summary>
    public char Separator => separator;

    /// <summary>
    /// Gets the container token used to hold values with spaces, etc.
    /// </summary>
    public char Quote => quote;

    /// <summary>
    /// Gets the policy to use when writing values.
    /// </summary>
    public QuotingPolicy QuotingPolicy => quotingPolicy;

    /// <summary>
    /// Constructs the object core.
    /// </summary>
    /// <param name="streamWriter">The stream writer to use.</param>
    /// <param name="quotingPolicy">The quoting policy to use.</param>
    /// <param name="separator">The separator to use.</param>
    /// <param name="quote">The quote to use.</param>
    protected void ConstructorCore(StreamWriter streamWriter,
        QuotingPolicy quotingPolicy, char separator, char quote)
    {
        this.streamWriter = streamWriter;
        this.separator = separator;
        this.quotingPolicy = quotingPolicy;
        this.quote = quote;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CsvWriter"/> class.
    /// </summary>
    /// <param name="streamWriter">
    /// The <see cref="StreamWriter"/> object used to write data to the destination.
    /// </param>
    /// <param name="quotingPolicy">
    /// The policy to use for writing values.
    /// </param>
    /// <param name="separator">The character used to separate values in the CSV file.</param>
    /// <param name="quote">The character used to held values with spaces, etc., together.</param>
    public CsvWriter(StreamWriter streamWriter, 
        QuotingPolicy quotingPolicy = QuotingPolicy.AlwaysUseQuotes, char separator = ',', char quote = '\"')
    {
        // The caller keeps ownership of streamWriter and must flush and dispose it.
        ConstructorCore(streamWriter, quotingPolicy, separator, quote);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CsvWriter"/> class.
    /// </summary>
    /// <param name="stream">
    /// The <see cref="Stream"/> object from where a stream writer that writes to the stream will be created.
    /// </param>
    /// <param name="quotingPolicy">
    /// The policy to use for writing values.
    /// </param>
    /// <param name="separator">The character used to separate values in the CSV file.</param>
    /// <param name="quote">The character used to held values with spaces, etc., together.</param>
    public CsvWriter(Stream stream, 
        QuotingPolicy quotingPolicy = QuotingPolicy.AlwaysUseQuotes, char separator = ',', char quote = '\"')
    {
        // Disposing this StreamWriter also closes the passed stream. Its default encoding is UTF-8
        // without a byte order mark.
        toDispose = new StreamWriter(stream);
        ConstructorCore(toDispose, quotingPolicy, separator, quote);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CsvWriter"/> class.
    /// </summary>
    /// <param name="path">
    /// The string specifying the file to write to.
    /// </param>
    /// <param name="quotingPolicy">
    /// The policy to use for writing values.
    /// </param>
    /// <param name="separator">The character used to separate values in the CSV file.</param>
    /// <param name="quote">The character used to held values with spaces, etc., together.</param>
    public CsvWriter(string path,
        QuotingPolicy quotingPolicy = QuotingPolicy.AlwaysUseQuotes, char separator = ',', char quote = '\"')
    {
        // Creates the file, or overwrites it if it already exists.
        toDispose = new(path);
        ConstructorCore(toDispose, quotingPolicy, separator, quote);
    }

    /// <summary>
    /// Disposes managed resources.
    /// </summary>
    /// <param name="disposing">Controls disposal of particular objects.</param>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Null for a caller-supplied writer and after the first disposal, so repeated Dispose
            // calls do nothing.
            if (toDispose is not null)
            {
                // Disposing flushes buffered text. A break still pending from the last NewLine is
                // dropped, so the output ends without a line break.
                toDispose.Dispose();
                toDispose = null;
            }
        }
    }

    /// <summary>
    /// Disposes the CSV writer object and all underlying resources.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Checks if a string contains characters that require the value to be quoted.
    /// </summary>
    /// <param name="value">The string to check.</param>
    /// <returns>
    /// <see langword="true"/> if the string contains the separator, quote or whitespace characters,
    /// <see langword="false"/> otherwise.
    /// </returns>
    private bool ValueContainsSpaces(string value)
    {
        // The separator, this writer's quote, the reader's quote character or any whitespace makes
        // the result true. An empty string gives false.
        bool contained = false;

        for (int i = 0; i < value.Length; i++)
        {
            char ch = value[i];
            if (!contained && (ch == Separator || ch == CsvReader.CsvValue.Quote || char.IsWhiteSpace(ch) || ch == Quote))
                contained = true;
        }

        return contained;
    }

    /// <summary>
    /// Escapes and quotes the provided value.
    /// </summary>
    /// <param name="value">
    /// The value to escape/quote.
    /// </param>
    /// <returns>The processsed value.</returns>
    private static string ProcessValue(string value)
    {
        // The capacity is exact when no quote needs doubling. Each embedded quote adds one
        // character, and the builder then grows.
        var builder = new StringBuilder(value.Length + 2);
        // CsvReader.CsvValue.Quote is used for both the wrapping and the doubling. With Q for that
        // character, aQb becomes QaQQbQ.
        builder.Append(CsvReader.CsvValue.Quote);

        foreach (var ch in value)
        {
            // Doubling an embedded quote keeps it from ending the quoted value early.
            if (ch == CsvReader.CsvValue.Quote)
                builder.Append(CsvReader.CsvValue.Quote).Append(CsvReader.CsvValue.Quote);
            else
                builder.Append(ch);
        }

        builder.Append(CsvReader.CsvValue.Quote);
        return builder.ToString();
    }

    /// <summary>
    /// Writes a preprocessed string to the underlying <see cref="StreamWriter"/>.
    /// </summary>
    /// <param name="value">The string value to write.</param>
    public void WriteValue(string value)
    {
        // Runs first, so the pending line break is written even if this value then throws.
        this.WritePendingNewLine();

        // AlwaysUseQuotes quotes every value, including empty ones.
        bool containsSpaces = QuotingPolicy == QuotingPolicy.AlwaysUseQuotes;

        // This policy never quotes. A value that would need quoting throws CsvWriterException
        // instead of being written raw.
        if (QuotingPolicy == QuotingPolicy.DontUseQuotes)
        {
            containsSpaces = false;
            if (ValueContainsSpaces(value))
                throw new CsvWriterException("The provided quoting policy could not be resolved to a valid enum value!");
        }

        // Quotes only where needed. An empty value that starts a line is quoted too, otherwise a
        // line holding only that value would come out blank.
        if (QuotingPolicy == QuotingPolicy.EvaluateAndProcessSpacesOnWrite)
        {
            if (ValueContainsSpaces(value))
                containsSpaces = true;
            else
                containsSpaces = (offset == 0 && value.Length == 0) ? true : false;
        }

        // Under any of the three policies above, a null value is dereferenced and throws
        // NullReferenceException.
        if (containsSpaces)
            value = ProcessValue(value);

        // The separator goes only between values. Writing "a" then "b" on one line gives a,b with
        // no trailing separator.
        if (offset > 0)
            StreamWriter.Write(Separator);

        StreamWriter.Write(value);
        this.offset++;
    }

    /// <summary>
    /// Ends the current line. The line break is written once the next value is written.
    /// </summary>
    public void NewLine()
    {
        // Writes an earlier pending break first. Two NewLine calls in a row therefore leave one
        // empty line rather than collapsing into a single break.
        this.WritePendingNewLine();

        this.offset = 0;
        this.newLinePending = true;
    }

    /// <summary>
    /// Writes a new line of values to the file. Each value will be written immediately and a new line will be started
    /// once all values have been written. This is also a shortcut for calling new-line after writing a few values.
    /// </summary>
    /// <param name="values">The values to write.</param>
    public void WriteLine(params string[] values)
    {
        // An empty values array still ends the line, which yields an empty line once more output
        // follows.
        for (var index = 0; index < values.Length; index += 1)
        {
            var value = values[index];
            WriteValue(value); 
        }

        this.NewLine();
    }

    /// <summary>
    /// Writes the line break requested by the last call to <see cref="NewLine"/>, if any, so that no line break
    /// trails the last line of the file.
    /// </summary>
    private void WritePendingNewLine()
    {
        if (this.newLinePending)
        {
            // Always a bare "\n", independent of the platform and of the StreamWriter's NewLine
            // setting.
            this.StreamWriter.Write("\n");
            this.newLinePending = false;
        }
    }
}
