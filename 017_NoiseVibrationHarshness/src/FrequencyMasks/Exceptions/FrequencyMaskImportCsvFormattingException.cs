using QuavoRix.CsvSupport.CsvReader;

namespace NoiseVibrationHarshness.FrequencyMasks.Exceptions;

public class FrequencyMaskImportCsvFormattingException : FrequencyMaskImportException
{
    public DataErrorCsvValue CsvErrorInformation { get; set; }
    public int RowIndex { get; set; }
}
