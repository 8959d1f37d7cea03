using BrivaVik.Units;

namespace Velbebex.Automotive.DSP;

/// <summary>
/// Defines the <see cref="GForceBase" />
/// </summary>
[Serializable]
public class GForceBase : SIDerivedUnitBase
{
    /// <summary>
    /// Defines the _Instance
    /// </summary>
    private static GForceBase _Instance = new GForceBase();

    /// <summary>
    /// Initializes a new instance of the <see cref="GForceBase"/> class.
    /// </summary>
    private GForceBase() : base('D', "Force", "G", "G") { }

    /// <summary>
    /// Gets or sets the Instance.
    /// </summary>
    public static GForceBase Instance
    {
        // new GForce(double) reads this on every call, so it sets the base of every value made
        // through that constructor or the cast.
        get => _Instance;
        // After a replacement, later values may not combine with earlier ones under + and -.
        set => _Instance = value;
    }

    /// <summary>
    /// The Create.
    /// </summary>
    /// <returns>The <see cref="Unit"/>.</returns>
    public override Unit Create() => new GForce(this);

    /// <summary>
    /// The Create.
    /// </summary>
    /// <param name="value">The value<see cref="double"/>.</param>
    /// <returns>The <see cref="Unit"/>.</returns>
    public override Unit Create(double value) => new GForce(this, value);
}
