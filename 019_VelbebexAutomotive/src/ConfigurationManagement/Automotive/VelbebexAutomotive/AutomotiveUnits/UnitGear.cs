using Velbebex.Automotive.Properties;

namespace Velbebex.Automotive.AutomotiveUnits;

/// <summary>
/// Unit value displayed as a gear number.
/// </summary>
public class UnitGear : AutoUnit
{
	/// <summary>
	/// The gear unit that will appear when <see cref="ToString(double)" />
	/// is called.
	/// </summary>
	public static readonly string DisplayUnit = Velbebex.Automotive.Properties.Resources.GetLocalizedString84();

	/// <summary>
	/// Default constructor.
	/// </summary>
	public UnitGear()
		:
		base(0, DisplayUnit)
	{
	}

	/// <inheritdoc />
	public override string ToString(double value)
	{
		// DisplayUnit is read from resources once, when the type initializes, and every later call
		// reuses that text.
		return DisplayString(value, DisplayUnit);
	}

}
