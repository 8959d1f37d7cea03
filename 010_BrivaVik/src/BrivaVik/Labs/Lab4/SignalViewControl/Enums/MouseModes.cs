namespace BrivaVik.Controls;

/// <summary>
/// Mouse modes the interface can function in.
/// </summary>
public enum MouseModes
{
	/// <summary>
	/// The none.
	/// </summary>
	None,

	/// <summary>
	/// The cursor.
	/// </summary>
	Cursor,

	/// <summary>
	/// The zoom.
	/// </summary>
	Zoom,

	/// <summary>
	/// The user.
	/// </summary>
	User
}
