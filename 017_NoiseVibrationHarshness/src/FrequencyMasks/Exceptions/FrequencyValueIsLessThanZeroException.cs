namespace NoiseVibrationHarshness.FrequencyMasks.Exceptions;

public class FrequencyValueIsLessThanZeroException : FrequencyMaskImportException
{
    public int RowIndex { get; }
}
