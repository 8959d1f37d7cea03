namespace BrivaVik.Signals;

/// <summary>
/// Machine format of stored binary data.
/// </summary>
internal enum MachineFormat
{
	/// <summary>
	/// The little endian.
	/// </summary>
	LittleEndian,

	/// <summary>
	/// The big endian.
	/// </summary>
	BigEndian,

	/// <summary>
	/// The d float.
	/// </summary>
	DFloat,

	/// <summary>
	/// The g float.
	/// </summary>
	GFloat,

	/// <summary>
	/// The cray.
	/// </summary>
	Cray,

	/// <summary>
	/// The numbers as this machine reads them (IEEE little endian), the only format MAT-4 import reads.
	/// </summary>
	Numeric = LittleEndian
}
