/*
 * Mask import error for badly formatted CSV that copies the reader's last error details when it is
 * constructed.
 */
using QuavoRix.CsvSupport.CsvReader;

namespace NoiseVibrationHarshness.FrequencyMasks.Exceptions;

public class FrequencyMaskImportCsvFormattingException : FrequencyMaskImportException
{
    public FrequencyMaskImportCsvFormattingException(string message, CsvReader reader)
        : base(message)
    {
        CsvErrorInformation = reader.LastError;
        // Set to -1 when the reader has no recorded error, so -1 means the row is unknown.
        RowIndex = reader.LastError?.RowIndex ?? -1;
    }


    public DataErrorCsvValue CsvErrorInformation { get; set; }
    public int RowIndex { get; set; }
}
