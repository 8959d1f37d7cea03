namespace Velbebex.Automotive.AutomotiveUnits;

/// <summary>
/// Engine displacement in {cubic centimeter}.
/// </summary>
public class UnitCC : AutoUnit
{
	/// <summary>
	/// Shown after the value with a space, e.g. 1998 displays as "1,998.0000 CC" under en-US
	/// formatting.
	/// </summary>
	private const string unit = "CC";

	/// <summary>
	/// Default constructor.
	/// </summary>
	public UnitCC()
		:
		base(0, unit)
	{
	}


	/// <inheritdoc />
	public override string ToString(double value)
	{
		return DisplayString(value, unit);
	}
}
