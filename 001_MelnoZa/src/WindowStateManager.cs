using System;
using System.Globalization;
using MelnoZa.Common;

/// <summary>Allows to persist Window Size and State.</summary>
internal sealed class FormStatePersister
{
	private static class FormStateKeys
	{
		public const string XKey = "x";
		public const string YKey = "y";
		public const string WidthKey = "width";
		public const string HeightKey = "height";
		public const string WindowStateKey = "windowstate";
	}

	private readonly System.Windows.Forms.Form _window;
	private readonly Preferences _preferences;

	/// <summary>
	/// These hold the last bounds seen in Normal state. They are saved instead of the current
	/// bounds, so a window closed maximized keeps its earlier normal size.
	/// </summary>
	private System.Drawing.Point _normalLocation;
	private System.Drawing.Size _normalSize;

	/// <summary>          
	/// Initializes a new instance of the <see cref="T:FormStatePersister" /> class.
	/// </summary>
	public FormStatePersister(System.Windows.Forms.Form window, Preferences preferences)
	{
		ArgumentNullException.ThrowIfNull(window);
		_window = window;

		ArgumentNullException.ThrowIfNull(preferences);
		_preferences = preferences;

		// Runs before the handlers are attached, so the moves made while restoring are not
		// tracked. The normal bounds are set at the end instead.
		InitializeWindowState();

		_window.FormClosing += _form_FormClosing;

		_window.LocationChanged += _form_LocationChanged;
		_window.Resize += _form_Resize;
	}

	/// <summary>          
	/// Handles the LocationChanged event of the _form control.
	/// </summary>
	/// <param name="sender">The source of the event.</param>
	/// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
	private void _form_LocationChanged(object sender, EventArgs e)
	{
		// Only Normal state is tracked, so moves while minimized or maximized do not overwrite the
		// saved normal location.
		if (_window.WindowState == System.Windows.Forms.FormWindowState.Normal)
			_normalLocation = _window.Bounds.Location;
	}

	/// <summary>Handles the Resize event of the _form control.</summary>
	private void _form_Resize(object sender, EventArgs e)
	{
		if (_window.WindowState == System.Windows.Forms.FormWindowState.Normal)
			_normalSize = _window.Bounds.Size;
	}

	/// <summary>
	/// Initializes the window state.
	/// </summary>
	private void InitializeWindowState()
	{
		//if the preferences resource doesn't exist in the preferences container, do nothing
		if (_preferences.ContainsKey(FormStateKeys.WindowStateKey) == false)
			return;

		System.Drawing.Rectangle normalBoundaryRectangle = _window.Bounds;

		// A stored width or height of zero or less keeps the current value. X and Y are used
		// unchecked.
		int normalWidth = GetPreferenceValue(FormStateKeys.WidthKey, normalBoundaryRectangle.Width);

		normalBoundaryRectangle.X = GetPreferenceValue(FormStateKeys.XKey, normalBoundaryRectangle.X);
		normalBoundaryRectangle.Y = GetPreferenceValue(FormStateKeys.YKey, normalBoundaryRectangle.Y);

		if (normalWidth > 0)
			normalBoundaryRectangle.Width = normalWidth;

		int normalHeight = GetPreferenceValue(FormStateKeys.HeightKey, normalBoundaryRectangle.Height);

		if (normalHeight > 0)
			normalBoundaryRectangle.Height = normalHeight;

		// Manual makes the form use the Location set below instead of its default start position.
		_window.StartPosition = System.Windows.Forms.FormStartPosition.Manual;

		//Determine if the resources property have location values that are part of the current Screen configuration.

		System.Drawing.Point currentPoint  = new(normalBoundaryRectangle.X, normalBoundaryRectangle.Y);

		// If the saved rectangle misses this screen's working area, the saved location and size
		// are not applied, but the window state still is.
		System.Drawing.Rectangle currentScreenBounds = System.Windows.Forms.Screen.FromPoint(currentPoint).WorkingArea;

		//Is the location part of the current screen
		if (currentScreenBounds.IntersectsWith(normalBoundaryRectangle))
		{
			//Yes, restore the saved location and size.
			_window.Location = normalBoundaryRectangle.Location;
			_window.Size = normalBoundaryRectangle.Size;
		}

		// Stored as the FormWindowState integer, where 0 is Normal. A missing value gives Normal.
		System.Windows.Forms.FormWindowState state =
			(System.Windows.Forms.FormWindowState)GetPreferenceValue(FormStateKeys.WindowStateKey, 0);

		//Start up a minimized window in the Normal state.
		if (state == System.Windows.Forms.FormWindowState.Minimized)
			state = System.Windows.Forms.FormWindowState.Normal;

		_window.WindowState = state;

		_normalLocation = normalBoundaryRectangle.Location;
		_normalSize = normalBoundaryRectangle.Size;
	}

	/// <summary>
	/// Gets the integer preference value for a given preference key.
	/// </summary>
	/// <param name="key">The preference key.</param>
	/// <param name="defaultValue">Default value.</param>
	/// <returns>Returns integer preference value.</returns>
	private int GetPreferenceValue(string key, int defaultValue)
	{
		// Throws FormatException or OverflowException on a stored value that is not an Int32. The
		// invariant culture matches how FormClosing writes these values.
		return Convert.ToInt32(_preferences.GetValue(key, defaultValue.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
	}

	/// <summary>Handles the FormClosing event of the _form control.</summary>
	private void _form_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
	{
		// The state is written on every close. InitializeWindowState restores anything only when
		// this key exists.
		_preferences[FormStateKeys.WindowStateKey] = ((int) _window.WindowState).ToString(CultureInfo.InvariantCulture);

		//save the normal Location and Size values.
		_preferences[FormStateKeys.WidthKey] = _normalSize.Width.ToString(CultureInfo.InvariantCulture);
		_preferences[FormStateKeys.YKey] = _normalLocation.Y.ToString(CultureInfo.InvariantCulture);
		_preferences[FormStateKeys.XKey] = _normalLocation.X.ToString(CultureInfo.InvariantCulture);
		_preferences[FormStateKeys.HeightKey] = _normalSize.Height.ToString(CultureInfo.InvariantCulture);
	}
}
