namespace NoiseVibrationHarshness.FrequencyMasks.Exceptions;

public class FrequencyMaskImportValueParsingException : FrequencyMaskImportException
{
    public int ColumnIndex { get; }
    public int RowIndex { get; }
}
