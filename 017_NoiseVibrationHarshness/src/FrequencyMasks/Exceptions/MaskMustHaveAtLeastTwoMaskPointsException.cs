/*
 * Mask import error for a mask with too few points; it holds only a message.
 */
namespace NoiseVibrationHarshness.FrequencyMasks.Exceptions;

public class MaskMustHaveAtLeastTwoMaskPointsException(string message) : FrequencyMaskImportException(message);
