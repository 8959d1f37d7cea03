namespace NoiseVibrationHarshness.Vibrations.EngineSpeed;

using System.Text.Json.Serialization;

/// <summary>
///   Represents a pre-configured description of one engine vibration, which can be used either as
///   a single <see cref="VibrationDescriptor" /> or as a part of a custom vibration set in an engine or alternator.
/// </summary>
public record VibrationDescriptor
{
    /// <summary>The name of the vibration, fetched from the language-depending <see cref="VibrationManager" />.</summary>
    [JsonConverter(typeof(NameJsonConverter))]
    public required string Name { get; init; }

    /// <summary>The description of the vibration, fetched from the language-depending <see cref="VibrationManager" />.</summary>
    [JsonConverter(typeof(DescriptionJsonConverter))]
    public required string Description { get; init; }
}
