using System;

namespace BrivaVik.Signals;

/// <summary>
/// Type of a stored sample.
/// </summary>
internal enum SampleType
{
	/// <summary>
	/// An enum constant representing the double option.
	/// </summary>
	Double,

	/// <summary>
	/// An enum constant representing the single option.
	/// </summary>
	Single,

	/// <summary>
	/// An enum constant representing the signed 32 option.
	/// </summary>
	Signed32,

	/// <summary>
	/// An enum constant representing the signed 16 option.
	/// </summary>
	Signed16,

	/// <summary>
	/// An enum constant representing the unsigned 16 option.
	/// </summary>
	Unsigned16,

	/// <summary>
	/// An enum constant representing the unsigned 8 option.
	/// </summary>
	Unsigned8
}
