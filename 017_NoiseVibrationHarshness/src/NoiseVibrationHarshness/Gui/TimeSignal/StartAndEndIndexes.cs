namespace NoiseVibrationHarshness.Gui.TimeSignal;

/// <summary>
/// Represents the start and end indexes of a time signal.
/// </summary>
public record StartAndEndIndexes(int StartIndex, int EndIndex);
