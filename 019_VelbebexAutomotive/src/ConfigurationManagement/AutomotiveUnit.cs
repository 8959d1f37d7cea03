using System.Text.Json.Serialization;

namespace Velbebex.Automotive.AutomotiveUnits;

/// <summary>
/// Base class for showing a value with an automotive unit.
/// </summary>
/// <param name="value" > Value to initialize <see cref="Value" /> to.</param>
/// <param name="unit">Unit of the value passed to <paramref name="value"/>.</param>
public abstract class AutoUnit(double value, string unit)
{
	private double value = value;

	/// <summary>
	/// The automotive value.
	/// </summary>
	public double Value { 
		get => value;
		set => this.value = value; }

	/// <summary>
	/// The unit is fixed at construction. Only Value can change afterward.
	/// </summary>
	private readonly string unit = unit;

	/// <summary>
	/// The automotive unit that <see cref="Value" /> is in.
	/// </summary>
	public string Unit { 
		get => unit; }

	/// <inheritdoc />
	public override string ToString()
	{
		return DisplayString(Value, Unit);
	}

	/// <summary>
	/// Converts an input <see cref="double" /> to a string representation of that value and the
	/// unit used by this <see cref="AutoUnit" />.
	/// </summary>
	/// <param name="value">The value to convert.</param>
	/// <remarks>The value isn't automatically converted to <see cref="Value"/>.</remarks>
	/// <returns>A displayable <see cref="string" /> showing the input <paramref name="value" />.</returns>
	public virtual string ToString(double value)
	{
		// Formats the argument, not Value, using this instance's unit.
		return DisplayString(value, Unit);
	}

	/// <summary>
	/// Converts the input values to a displayable string.
	/// </summary>
	/// <param name="value">The value to show the unit for.</param>
	/// <param name="displayUnit">
	/// The unit for the <paramref name="value"/> to appear in.
	/// </param>
	/// <returns>The formatted value followed by its unit.</returns>
	protected static string DisplayString(double value, string displayUnit)
	{
		// "n4" gives four decimals with group separators in the current culture, then a space and
		// the unit. For example, 1234.5 with "CC" gives "1,234.5000 CC" under en-US.
		return $"{value:n4} {displayUnit}";
	}
}
