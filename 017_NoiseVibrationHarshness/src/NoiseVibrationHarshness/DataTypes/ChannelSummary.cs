/*
 * Immutable record of a channel's descriptive text, plus a flag for whether to show its
 * orientation.
 */
namespace NoiseVibrationHarshness.DataTypes;

public record ChannelSummary(
    string ChannelInfo,
    string Orientation,
    bool DisplayOrientation,
    string Location,
    string Notes);
