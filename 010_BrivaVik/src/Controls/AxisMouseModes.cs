namespace BrivaVik.Controls;

/// <summary>
/// Mouse mode for axis interaction.
/// </summary>
public enum AxisMouseModes
{
	/// <summary>
	/// The none.
	/// </summary>
	None,

	/// <summary>
	/// Mode to move an x or y axis by dragging.
	/// </summary>
	Pan,

	/// <summary>
	/// Alias of None; both names share one underlying value.
	/// </summary>
	Normal = None
}
