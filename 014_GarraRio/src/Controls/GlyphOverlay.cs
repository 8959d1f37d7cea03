/*
 * Turns a screen point reported for a window other than the control's own into a dock target.
 * UpdateOverlay switches the read-only OverlayEnabled flag on while the point lies inside the
 * control, announces the placement's member type, and hit-tests the five named glyphs found by
 * OnApplyTemplate to set DockPosition. RefreshOverlay then commits: if the overlay is enabled and
 * a position was chosen, it tunnels a DockPositionChanged event carrying the placement, and it
 * switches the overlay off. IsOverlayActive gates both calls.
 */
#region Imports

using System.Windows;
using System.Windows.Controls;
using Converters;
using Velbebex.Common.Types.Views;
using Velbebex.Interfaces.Viewports.Enums;
using Velbebex.MVVM.Extensions;
using Point = Velbebex.Common.Types.Drawing.Point;

#endregion

namespace GarraRio.Wpf.Controls;

sealed class GlyphOverlay : UserControl
{
	#region Template Part Names

	const string GlyphTop    = "GlyphTop";
	const string GlyphLeft   = "GlyphLeft";
	const string GlyphCenter = "GlyphCenter";
	const string GlyphRight  = "GlyphRight";
	const string GlyphBottom = "GlyphBottom";

	#endregion

	#region Fields

	/// <summary>
	/// Filled by OnApplyTemplate; UpdateOverlay hit-tests each of these, so a template has to be
	/// applied before it reaches the glyph tests.
	/// </summary>
	FrameworkElement topGlyph;
	FrameworkElement leftGlyph;
	FrameworkElement centerGlyph;
	FrameworkElement rightGlyph;
	FrameworkElement bottomGlyph;

	/// <summary>
	/// Only code holding this key can change OverlayEnabled: UpdateOverlay turns it on and off, and
	/// RefreshOverlay turns it off.
	/// </summary>
	internal static readonly DependencyPropertyKey OverlayEnabledPropertyKey
		= DependencyProperty.RegisterReadOnly(
			ExpressionExtensions.GetPropertyNameFromTypedExpression<GlyphOverlay>(
				_ => _.OverlayEnabled),
			typeof(bool),
			typeof(GlyphOverlay),
			new PropertyMetadata(false));

	/// <summary>
	/// UpdateOverlay sets the hit glyph's position through this key and resets it to None when no
	/// glyph is hit; while it is None, RefreshOverlay raises no event.
	/// </summary>
	internal static readonly DependencyPropertyKey DockPositionPropertyKey
		= DependencyProperty.RegisterReadOnly(
			ExpressionExtensions.GetPropertyNameFromTypedExpression<GlyphOverlay>(
				_ => _.DockPosition),
			typeof(DockPosition),
			typeof(GlyphOverlay),
			new PropertyMetadata(DockPosition.None));

	#endregion

	#region Dependency Properties

	public static DependencyProperty OverlayEnabledProperty = OverlayEnabledPropertyKey.DependencyProperty;
	public bool OverlayEnabled => (bool)GetValue(OverlayEnabledProperty);

	public static DependencyProperty DockPositionProperty = DockPositionPropertyKey.DependencyProperty;
	public DockPosition DockPosition
	{
		get => (DockPosition)GetValue(DockPositionProperty);
		set => SetValue(DockPositionProperty, value);
	}

	/// <summary>
	/// Flags value; UpdateOverlay tests the center glyph only when the Center flag is set, which
	/// the default does.
	/// </summary>
	public static DependencyProperty GlyphShapeProperty
		= DependencyProperty.Register(
			ExpressionExtensions.GetPropertyNameFromTypedExpression<GlyphOverlay>(
				_ => _.GlyphShape),
			typeof(GlyphShape),
			typeof(GlyphOverlay),
			new PropertyMetadata(GlyphShape.Center));
	public GlyphShape GlyphShape
	{
		get => (GlyphShape)GetValue(GlyphShapeProperty);
		set => SetValue(GlyphShapeProperty, value);
	}

	/// <summary>
	/// Defaults to true; when false, UpdateOverlay and RefreshOverlay return at once without
	/// changing any state.
	/// </summary>
	internal static readonly DependencyProperty IsOverlayActiveProperty
		= DependencyProperty.Register(
			ExpressionExtensions.GetPropertyNameFromTypedExpression<GlyphOverlay>(
				_ => _.IsOverlayActive),
			typeof(bool),
			typeof(GlyphOverlay),
			new PropertyMetadata(true));
	public bool IsOverlayActive
	{
		get => (bool)GetValue(IsOverlayActiveProperty);
		set => SetValue(IsOverlayActiveProperty, value);
	}

	#endregion

	#region Events

	public delegate void DockPositionChangedHandler (object sender, DockPositionRoutedEventArgs e);
	/// <summary>
	/// Tunnels from the root down to this control, so ancestor handlers see the chosen position
	/// before handlers on the overlay itself.
	/// </summary>
	public static readonly RoutedEvent DockPositionChangedEvent = EventManager.RegisterRoutedEvent(
		nameof(DockPositionChanged), RoutingStrategy.Tunnel, typeof(DockPositionChangedHandler), typeof(GlyphOverlay));

	public event DockPositionChangedHandler DockPositionChanged
	{
		add => AddHandler(DockPositionChangedEvent, value);
		remove => RemoveHandler(DockPositionChangedEvent, value);
	}

	public delegate void ViewportMemberChangedHandler (object sender, ViewportMemberRoutedEventArgs e);
	/// <summary>
	/// Raised on every UpdateOverlay call whose point lies inside the control, not only when the
	/// member type changes.
	/// </summary>
	public static readonly RoutedEvent ViewportMemberChangedEvent = EventManager.RegisterRoutedEvent(
		nameof(ViewportMemberChanged), RoutingStrategy.Tunnel, typeof(ViewportMemberChangedHandler), typeof(GlyphOverlay));

	public event ViewportMemberChangedHandler ViewportMemberChanged
	{
		add => AddHandler(ViewportMemberChangedEvent, value);
		remove => RemoveHandler(ViewportMemberChangedEvent, value);
	}

	#endregion

	#region Template

	/// <summary>
	/// Runs again each time a template is applied, so the glyph fields always refer to the current
	/// template's parts.
	/// </summary>
	public override void OnApplyTemplate()
	{
		topGlyph    = VisualTreeQueries.FindDescendantByName<FrameworkElement>(this, GlyphTop);
		leftGlyph   = VisualTreeQueries.FindDescendantByName<FrameworkElement>(this, GlyphLeft);
		centerGlyph = VisualTreeQueries.FindDescendantByName<FrameworkElement>(this, GlyphCenter);
		rightGlyph  = VisualTreeQueries.FindDescendantByName<FrameworkElement>(this, GlyphRight);
		bottomGlyph = VisualTreeQueries.FindDescendantByName<FrameworkElement>(this, GlyphBottom);
	}

	#endregion

	#region Entry

	public void RefreshOverlay(IMemberBodyPlacement placement)
	{
		// OverlayEnabled is only set true by UpdateOverlay, so a call without an earlier hit on
		// the control does nothing.
		if (!IsOverlayActive || !OverlayEnabled)
			return;

		if (DockPosition != DockPosition.None)
			RaiseOverlayEvent(placement, DockPosition);

		// The overlay is disabled even when no position was chosen, so a second call in a row
		// raises nothing. DockPosition itself is left as it was.
		SetValue(OverlayEnabledPropertyKey, false);
	}

	public void UpdateOverlay(Point p, IMemberBodyPlacement placement, System.Windows.Window window)
	{
		if (!IsOverlayActive)
			return;

		var mainWindow = System.Windows.Window.GetWindow(this);
		// Points reported for the control's own window, or when either window is missing, are
		// ignored.
		if ((mainWindow is null) || (window is null) || (window == mainWindow))
			return;

		if (PointIsOverMe(p, this))
		{
			if (!OverlayEnabled)
				SetValue(OverlayEnabledPropertyKey, true);
		}
		else
		{
			// Leaving the control disables the overlay and returns before the glyph tests, so
			// DockPosition keeps its last value.
			if (OverlayEnabled)
				SetValue(OverlayEnabledPropertyKey, false);

			return;
		}

		RaiseViewportMemberEvent(placement);

		// Glyphs are tested top, left, center, right, bottom, and the first containing the point
		// wins; a point inside both the left and center glyphs yields Left.
		var isAnyOverGlyph = false;

		PointUpdatesOverlayManual(topGlyph,  DockPosition.Top,  p, ref isAnyOverGlyph);
		PointUpdatesOverlayManual(leftGlyph, DockPosition.Left, p, ref isAnyOverGlyph);
		if (GlyphShape.HasFlag(GlyphShape.Center))
			PointUpdatesOverlayManual(centerGlyph, DockPosition.Center, p, ref isAnyOverGlyph);
		PointUpdatesOverlayManual(rightGlyph,  DockPosition.Right,  p, ref isAnyOverGlyph);
		PointUpdatesOverlayManual(bottomGlyph, DockPosition.Bottom, p, ref isAnyOverGlyph);

		// Clears a position left by an earlier call when the point is over the control but over
		// none of the glyphs.
		if (!isAnyOverGlyph)
			SetValue(DockPositionPropertyKey, DockPosition.None);
	}

	#endregion

	#region Internals

	/// <summary>
	/// Builds the element's screen rectangle from its offset inside the window plus the window's
	/// position, adding the caption height and two to Y. With the window at (100, 50), the element
	/// at (10, 20) inside it and a caption height of 23, the rectangle starts at (110, 95). Returns
	/// false when the control has no window.
	/// </summary>
	bool PointIsOverMe(Point p, FrameworkElement c)
	{
		var wnd = System.Windows.Window.GetWindow(this);
		if (wnd is null)
			return false;

		// get the point relative to the root
		var pos = c.TransformToAncestor(wnd).Transform(new System.Windows.Point(0, 0));

		// get the top-left on the screen
		var topLeft = wnd.GetWindowPosition();
		// we must add the height of the frame
		var rect = new Rect(
			topLeft.X + pos.X,
			topLeft.Y + pos.Y + System.Windows.SystemParameters.WindowCaptionHeight + 2,
			c.ActualWidth,
			c.ActualHeight);

		return rect.Contains(p.X, p.Y);
	}

	/// <summary>
	/// Once an earlier glyph matched, this does nothing, so a later overlapping glyph cannot
	/// overwrite the position.
	/// </summary>
	void PointUpdatesOverlayManual(FrameworkElement c, DockPosition d, Point p, ref bool isAnyOverGlyph)
	{
		if (isAnyOverGlyph)
			return; // early out
		isAnyOverGlyph = PointIsOverMe(p, c);
		if (isAnyOverGlyph)
			SetValue(DockPositionPropertyKey, d);
	}

	#endregion

	#region UI Events

	void RaiseOverlayEvent(IMemberBodyPlacement placement, DockPosition d)
	{
		var e = new DockPositionRoutedEventArgs(DockPositionChangedEvent, placement, d);
		RaiseEvent(e);
	}

	void RaiseViewportMemberEvent(IMemberBodyPlacement p)
	{
		// The placement's runtime type picks the member kind, with the first match winning; a
		// placement of any other type, or null, is reported as Graph.
		var mem = ViewportMemberType.Graph;
		if (p is GraphMemberHeaderView)
			mem = ViewportMemberType.Graph;
		else if (p is ThumbnailViewerMemberHeaderView)
			mem = ViewportMemberType.ThumbnailViewer;
		else if (p is ConnectDetectMemberHeaderView)
			mem = ViewportMemberType.ConnectDetect;
		else if (p is NotesMemberHeaderView)
			mem = ViewportMemberType.Notes;
		else if (p is ChannelLabelsMemberHeaderView)
			mem = ViewportMemberType.ChannelLabels;
		else if (p is MeasurementsMemberHeaderView)
			mem = ViewportMemberType.Measurements;
		else if (p is SerialDecodingTableMemberHeaderView)
			mem = ViewportMemberType.SerialDecodingTable;
		else if (p is AwgMemberHeaderView)
			mem = ViewportMemberType.Awg;
		else if (p is MasksMemberHeaderView)
			mem = ViewportMemberType.Masks;

		var e = new ViewportMemberRoutedEventArgs(ViewportMemberChangedEvent, mem);
		RaiseEvent(e);
	}

	#endregion
}
