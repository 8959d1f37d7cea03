/*
 * Mask import error for a negative frequency, recording the index of the offending row.
 */
namespace NoiseVibrationHarshness.FrequencyMasks.Exceptions;

public class FrequencyValueIsLessThanZeroException : FrequencyMaskImportException
{
    public FrequencyValueIsLessThanZeroException(string message, int rowIndex)
        : base(message)
    {
        RowIndex = rowIndex;
    }


    public int RowIndex { get; }
}
