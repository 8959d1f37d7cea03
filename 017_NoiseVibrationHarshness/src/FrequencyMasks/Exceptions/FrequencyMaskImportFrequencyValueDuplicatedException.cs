namespace NoiseVibrationHarshness.FrequencyMasks.Exceptions;

public class FrequencyMaskImportFrequencyValueDuplicatedException : FrequencyMaskImportException
{
    public int FrequencyColumnIndex { get; }
}
