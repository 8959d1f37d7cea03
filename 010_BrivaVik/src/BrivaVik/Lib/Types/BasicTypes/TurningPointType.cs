namespace BrivaVik.Measurements;

/// <summary>
/// Turning point type.
/// </summary>
public enum TurningPointType
{
	/// <summary>
	/// The minimum.
	/// </summary>
	Min,

	/// <summary>
	/// The maximum.
	/// </summary>
	Max,

	/// <summary>
	/// Aliases share the values of Min and Max; ToString may return either name.
	/// </summary>
	Minimum = Min,

	Maximum = Max
}
