/*
 * Mask import error for a value that failed to parse, recording that value's column and row.
 */
namespace NoiseVibrationHarshness.FrequencyMasks.Exceptions;

public class FrequencyMaskImportValueParsingException : FrequencyMaskImportException
{
    public FrequencyMaskImportValueParsingException(string message, QuavoRix.CsvSupport.CsvReader.CsvValue? csvValue)
        : base(message)
    {
        // A null value leaves both indexes at -1, marking the position as unknown.
        ColumnIndex = csvValue?.ColumnIndex ?? -1;
        RowIndex = csvValue?.RowIndex ?? -1;
    }


    public int ColumnIndex { get; }
    public int RowIndex { get; }
}
