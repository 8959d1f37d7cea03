namespace NoiseVibrationHarshness.NewScopesModelExperiment.ScopesAndDevicesLayer;

/// <summary>
/// Represents a range of channel values.
/// </summary>
/// <param name="Bounds">The bounds of the range.</param>
/// <param name="Units">Units of the range.</param>
/// <param name="TextForDisplay">Text representation of the range.</param>
/// <param name="LocalizationFunction">Function that can be used to return a localized range value representation.</param>
public record ChannelRange(Velbebex.Numerics.NumericRange<double> Bounds, ChannelUnits Units, string TextForDisplay, Func<string, string> LocalizationFunction);
