namespace Velbebex.Automotive.AutomotiveUnits;

/// <summary>
/// Compression ratio.
/// </summary>
public class UnitCR : AutoUnit
{

	/// <summary>
	/// A ratio of 10.5 displays as "10.5000 :1", with a space before the colon.
	/// </summary>
	private const string unit = ":1";

	/// <summary>
	/// Default constructor.
	/// </summary>
	public UnitCR()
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
