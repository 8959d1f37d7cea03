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
	User,

	// The names SignalView and its users give these modes.
	DrawMarker = Cursor,
	/// <summary>
	/// Aliases share values, so mouseMode == DrawRectangle is also true for Zoom, Zooming,
	/// RectAndPoint and PanX_PanY_ZoomAnywhere.
	/// </summary>
	DrawRectangle = Zoom,
	DrawPosition = User,
	Normal = None,
	Information = Cursor,
	Select = Cursor,
	Zooming = Zoom,
	RectAndPoint = Zoom,
	PanX_PanY_ZoomAnywhere = Zoom,
	MeasureDistance = User
}
