/*
 * Mask import error for an absent value, recording the index of the row where it was missing.
 */
namespace NoiseVibrationHarshness.FrequencyMasks.Exceptions;

public class FrequencyMaskImportMissingValueException : FrequencyMaskImportException
{
    public FrequencyMaskImportMissingValueException(string message, int rowIndex)
        : base(message)
    {
        RowIndex = rowIndex;
    }


    public int RowIndex { get; }
}
