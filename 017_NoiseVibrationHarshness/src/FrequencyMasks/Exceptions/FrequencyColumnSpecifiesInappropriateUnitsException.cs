/*
 * Mask import error that keeps the index of the frequency column whose units were rejected,
 * alongside the message.
 */
namespace NoiseVibrationHarshness.FrequencyMasks.Exceptions;

public class FrequencyColumnSpecifiesInappropriateUnitsException : FrequencyMaskImportException
{
    public FrequencyColumnSpecifiesInappropriateUnitsException(string message, int frequencyColumnIndex)
        : base(message)
    {
        FrequencyColumnIndex = frequencyColumnIndex;
    }


    public int FrequencyColumnIndex { get; }
}
