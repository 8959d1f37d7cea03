namespace PropshaftBalancing;

/// <summary>
/// A category of the OEM menu that leads to the configuration editor, behind a password when it has one,
/// starting from <see cref="Defaults"/>.
/// </summary>
public record AdvancedCategory : BalancingCategory
{
    /// <summary>The password asked for before the editor opens; none when empty.</summary>
    public string Password { get; init; } = string.Empty;

    /// <summary>The configuration the editor starts from.</summary>
    public Config.BaseBalanceConfig? Defaults { get; init; }
}
