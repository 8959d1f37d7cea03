namespace NoiseVibrationHarshness.DataTypes;

/// <summary>
/// Defines a Tyre correction factor used to correct speed order in NVH,
/// because a tire sometimes offers a larger catch area and has more slip
/// </summary>
public record TyreCorrection
{

    /// <summary>
    /// Gets the tire Size.
    /// </summary>
    /// <value>The Tire size.</value>
    public required string TyreSize { get; init; }

    /// <summary>
    /// Gets the correction factor.
    /// </summary>
    /// <value>The correction factor.</value>
    public required double Value { get; init; }
}
