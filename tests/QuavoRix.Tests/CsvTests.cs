using System.Collections.Generic;
using System.IO;
using System.Text;
using QuavoRix.CsvSupport.CsvReader;
using QuavoRix.CsvSupport.CsvWriter;
using Xunit;

namespace QuavoRix.Tests;

public class CsvTests
{
    private static CsvReader Reader(string text) => new CsvReader(new MemoryStream(Encoding.UTF8.GetBytes(text)));

    [Fact]
    public void WrittenValues_ReadBackTheSame()
    {
        var stream = new MemoryStream();
        // Written without a byte-order mark, so the bytes compared start with the first value.
        using (var writer = new CsvWriter(new StreamWriter(stream, new UTF8Encoding(false)), QuotingPolicy.UseMinimalQuotes))
        {
            writer.WriteLine("Frequency", "Level, dB", "say \"hi\"");
            writer.WriteLine("10", "", "3");
            writer.StreamWriter.Flush();

            // Only values holding the separator or a quote are quoted, and inner quotes are
            // doubled. The empty value is written bare, and no newline follows the last line.
            Assert.Equal("Frequency,\"Level, dB\",\"say \"\"hi\"\"\"\n10,,3", Encoding.UTF8.GetString(stream.ToArray()));

            // Rewinds the same stream so that what was written is read back.
            stream.Position = 0;
            using var reader = new CsvReader(stream);
            Assert.Equal(new List<string[]> { new[] { "Frequency", "Level, dB", "say \"hi\"" }, new[] { "10", "", "3" } }, reader.ReadLines());
            Assert.Null(reader.LastError);
        }
    }

    [Fact]
    public void QuotingPolicies_QuoteAlwaysOrRefuseValuesThatNeedQuotes()
    {
        var always = new MemoryStream();
        using (var writer = new CsvWriter(new StreamWriter(always), QuotingPolicy.AlwaysUseQuotes))
        {
            writer.WriteLine("a", "b");
            writer.StreamWriter.Flush();
            Assert.Equal("\"a\",\"b\"", Encoding.UTF8.GetString(always.ToArray()).TrimStart('\uFEFF'));
        }

        using var never = new CsvWriter(new StreamWriter(new MemoryStream()), QuotingPolicy.DontUseQuotes);
        never.WriteValue("plain");
        // The space in "two words" needs quotes, which this policy refuses.
        Assert.Throws<CsvWriterException>(() => never.WriteValue("two words"));
    }

    [Fact]
    public void Reader_HandlesLineEndsSeparatorAndColumnSelection()
    {
        using var semicolon = new CsvReader(new MemoryStream(Encoding.UTF8.GetBytes("a;b;c\r\n1;\"2\";3\n")), ';');

        // Columns come back in the requested order. Index 5 is past the three columns, so that
        // slot is null.
        Assert.True(semicolon.ReadLine(out string[] first, new[] { 2, 0, 5 }));
        Assert.Equal(new[] { "c", "a", null }, first);
        // The first line ended in \r\n and this one in \n. The quotes around 2 are removed.
        Assert.True(semicolon.ReadLine(out string[] second));
        Assert.Equal(new[] { "1", "2", "3" }, second);
        Assert.False(semicolon.ReadLine(out string[] _));
    }

    [Fact]
    public void Reader_SkipsBlankLines_AndFindsNoLineInAnEmptyStream()
    {
        using var reader = Reader("a,b\n\n1,2\n");
        // The empty line between rows produces no row.
        Assert.Equal(new List<string[]> { new[] { "a", "b" }, new[] { "1", "2" } }, reader.ReadLines());

        using var empty = Reader("");
        Assert.False(empty.ReadLine());
    }

    [Theory]
    [InlineData("a,\"bc\n", CsvError.MissingEndingQuote, 1)]
    [InlineData("a,b\"c\n", CsvError.OddNumberOfQuotes, 1)]
    [InlineData("x\n\"ab\"c,d\n", CsvError.MissingSeparatorAfterQuote, 0)]
    public void Reader_ReportsTheErrorAndWhere(string text, CsvError error, int column)
    {
        using var reader = Reader(text);

        reader.ReadLines();

        Assert.Equal(error, reader.LastError.Error);
        // ColumnIndex is zero-based and counts within the failing line. In the third case that is
        // column 0 of the second line.
        Assert.Equal(column, reader.LastError.ColumnIndex);
        // Once an error has occurred, further reads return that same error object.
        Assert.Same(reader.LastError, reader.ReadValue());
    }
}
