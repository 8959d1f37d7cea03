namespace NoiseVibrationHarshness.FrequencyMasks.Exceptions;

public class FrequencyMaskImportMissingValueException : FrequencyMaskImportException
{
    public int RowIndex { get; }
}
