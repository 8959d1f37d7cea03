namespace NoiseVibrationHarshness.FrequencyMasks.Exceptions;

public class FrequencyColumnSpecifiesInappropriateUnitsException : FrequencyMaskImportException
{
    public int FrequencyColumnIndex { get; }
}
