namespace BrivaVik.Controls;

/// <summary>
/// Draw type.
/// </summary>
public enum DrawTypes
{
	/// <summary>
	/// The average.
	/// </summary>
	average,

	/// <summary>
	/// The minmax.
	/// </summary>
	minmax
}
