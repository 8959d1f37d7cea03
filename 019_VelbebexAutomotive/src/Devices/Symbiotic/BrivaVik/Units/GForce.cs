using BrivaVik.Units;

namespace Velbebex.Automotive.DSP;

/// <summary>
/// Defines the <see cref="GForce" />
/// </summary>
public class GForce : SIDerivedUnit
{
    /// <summary>
    /// Defines the GForceUnitBase
    /// </summary>
    private readonly UnitBase GForceUnitBase;

    /// <summary>
    /// Initializes a new instance of the <see cref="GForce"/> class.
    /// </summary>
    /// <param name="unitBase">The unitBase<see cref="UnitBase"/>.</param>
    /// <param name="value">The value<see cref="double"/>.</param>
    public GForce(UnitBase unitBase, double value) : base(value) => GForceUnitBase = unitBase;

    /// <summary>
    /// Initializes a new instance of the <see cref="GForce"/> class.
    /// </summary>
    /// <param name="valueInG">The valueInG<see cref="double"/>.</param>
    public GForce(double valueInG) : base(valueInG)
    {
        // GForceUnitBase is still unassigned when this body runs, because only constructors set it
        // and this one chains to base(valueInG). So the check always passes and the unit always
        // takes GForceBase.Instance. The explicit cast from double also comes through here.
        if (GForceUnitBase is null)
        {
            // The + and - operators throw ArgumentException unless both operands' UnitBase compare
            // equal. A value made here therefore cannot be combined with one from
            // GForceDecibelBase.Instance.Create. Division checks no base and returns a plain
            // SIUnit ratio; a zero divisor gives infinity or NaN, as double division does.
            GForceUnitBase = GForceBase.Instance;
        }
    }

    /// <summary>
    /// Gets the UnitBase.
    /// </summary>
    protected override UnitBase UnitBase => GForceUnitBase;

    /// <summary>
    /// Initializes a new instance of the <see cref="GForce"/> class.
    /// </summary>
    /// <param name="unitBase">The unitBase<see cref="UnitBase"/>.</param>
    internal GForce(UnitBase unitBase) => GForceUnitBase = unitBase;

    /// <summary>
    /// Initializes a new instance of the <see cref="GForce"/> class.
    /// </summary>
    /// <param name="t">The t<see cref="GForce"/>.</param>
    private GForce(GForce t) : base(t) => GForceUnitBase = t.GForceUnitBase;

    /// <summary>
    /// The op_Explicit.
    /// </summary>
    /// <param name="u">The u<see cref="GForce"/>.</param>
    /// <returns>The <see cref="double"/>.</returns>
    public static explicit operator double(GForce u) => u.Value;

    /// <summary>
    /// The op_Explicit.
    /// </summary>
    /// <param name="value">The value<see cref="double"/>.</param>
    /// <returns>The <see cref="GForce"/>.</returns>
    public static explicit operator GForce(double value) => new GForce(value);

    /// <summary>
    /// The op_Addition.
    /// </summary>
    /// <param name="t0">The t0<see cref="GForce"/>.</param>
    /// <param name="t1">The t1<see cref="GForce"/>.</param>
    /// <returns>The <see cref="GForce"/>.</returns>
    public static GForce operator +(GForce t0, GForce t1) => t0.UnitBase == t1.UnitBase ? new GForce(t0.UnitBase, t0.Value + t1.Value) : throw new ArgumentException("Unit.operator*(PressureSPL, double): the two Units are NOT of the same Unit base. These Units can not be multiplied !", "t1");

    /// <summary>
    /// The op_Subtraction.
    /// </summary>
    /// <param name="t0">The t0<see cref="GForce"/>.</param>
    /// <param name="t1">The t1<see cref="GForce"/>.</param>
    /// <returns>The <see cref="GForce"/>.</returns>
    public static GForce operator -(GForce t0, GForce t1) => t0.UnitBase == t1.UnitBase ? new GForce(t0.UnitBase, t0.Value - t1.Value) : throw new ArgumentException("Unit.operator/(PressureSPL, double): the two Units are NOT of the same Unit base. These Units can not be divided !", "t1");

    /// <summary>
    /// The op_Division.
    /// </summary>
    /// <param name="t0">The t0<see cref="GForce"/>.</param>
    /// <param name="t1">The t1<see cref="GForce"/>.</param>
    /// <returns>The <see cref="SIUnit"/>.</returns>
    public static SIUnit operator /(GForce t0, GForce t1) => new SIUnit(t0.Value / t1.Value);

    /// <summary>
    /// The clone.
    /// </summary>
    /// <returns>The <see cref="object"/>.</returns>
    protected override object clone() => new GForce(this);
}
