using BrivaVik.Units;

namespace Velbebex.Automotive.DSP;

/// <summary>
/// Defines the <see cref="GForceDecibelBase"/>
/// </summary>
[Serializable]
public class GForceDecibelBase : SIDerivedUnitBase
{
    /// <summary>
    /// Defines the _Instance
    /// </summary>
    private static GForceDecibelBase _Instance = new GForceDecibelBase();

    /// <summary>
    /// Initializes a new instance of the <see cref="GForceDecibelBase"/> class.
    /// </summary>
    private GForceDecibelBase() : base('E', "Force", "dB(g)", "dB(g)") { }

    /// <summary>
    /// Gets or sets the Instance.
    /// </summary>
    public static GForceDecibelBase Instance
    {
        // Both Create overloads return a GForce tagged with this base, so dB(g) values share the
        // GForce type but not the G base.
        get => _Instance;
        // Reassigning affects only later Create calls; existing units keep the base they were made
        // with.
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
