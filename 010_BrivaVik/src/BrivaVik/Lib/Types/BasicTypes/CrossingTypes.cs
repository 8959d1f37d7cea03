using System.Linq;

namespace BrivaVik.Measurements;

/// <summary>
/// Crossing Types
/// </summary>
public enum CrossingTypes
{
	/// <summary>
	/// Zero crossing that has a transition from negative to positive.
	/// </summary>
	Positive,

	/// <summary>
	/// Zero crossing that has a transition from positive to negative.
	/// </summary>
	Negative,

	/// <summary>
	/// Zero crossings that has a transition in both directions.
	/// </summary>
	Both,

	/// <summary>
	/// Aliases share Negative's value, so ToString on it may return any of the three names.
	/// </summary>
	Falling = Negative,

	Descending = Negative
}
