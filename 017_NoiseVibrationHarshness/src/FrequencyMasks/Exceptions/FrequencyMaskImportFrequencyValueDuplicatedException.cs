/*
 * Mask import error raised for a repeated frequency value, keeping the frequency column index
 * alongside the message.
 */
namespace NoiseVibrationHarshness.FrequencyMasks.Exceptions;

public class FrequencyMaskImportFrequencyValueDuplicatedException : FrequencyMaskImportException
{
    public FrequencyMaskImportFrequencyValueDuplicatedException(string message, int frequencyColumnIndex)
        : base(message)
    {
        FrequencyColumnIndex = frequencyColumnIndex;
    }


    public int FrequencyColumnIndex { get; }
}
