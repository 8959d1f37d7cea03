/*
 * Pairs any value with the time in seconds at which it was taken.
 */
namespace NoiseVibrationHarshness.AtfxExport;

public record TimestampedValue<T>(double TimeInSeconds, T Value);
