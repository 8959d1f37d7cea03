/*
 * Mask import error for an unreadable header; it holds only a message.
 */
namespace NoiseVibrationHarshness.FrequencyMasks.Exceptions;

public class FrequencyMaskImportHeaderReadingException(string message) : FrequencyMaskImportException(message);
