/*
 * Splits the canvas height among a scrolling properties viewer, a tools panel and a progress bar
 * container, and recomputes their heights and margins when any of them resizes, the favourites
 * change, or the viewer's content extent changes. Every trigger funnels into one layout method,
 * which caches the last measured heights and does nothing unless one moved by more than a
 * threshold. Handlers are attached in the constructor and detached on unload.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Converters;
using GarraRio.Wpf.Toolbars;

namespace GarraRio.Wpf.MainView;

internal sealed partial class PropertiesSheetView : UserControl
{
	private readonly double minimumToolsPanelHeight = ValueTable.GetDouble(28);
	/// <summary>
	/// These cached heights are compared with fresh measurements on each layout call and are
	/// overwritten only when some difference exceeds the threshold.
	/// </summary>
	private double lastCanvasHeight = ValueTable.GetDouble(3);
	private double lastExtentHeight = ValueTable.GetDouble(3);
	private double lastToolsPanelHeight = ValueTable.GetDouble(26);
	private double lastProgressBarHeight = ValueTable.GetDouble(26);

	public PropertiesSheetView()
	{
		InitializeComponent();
		ToolsPanel.FavouritesChanged += RefreshRecentArtefactsLayout;
		ReferenceWaveformProperties.SizeChanged += ReferenceWaveformSizeChanged;
		ProgressBar.SizeChanged += RefreshRecentArtefactsLayout;
		PropertiesViewer.ScrollChanged += PropertiesViewerScrollChanged;
		Canvas.SizeChanged += RefreshRecentArtefactsLayout;
		PropertiesViewer.SizeChanged += PropertiesViewerSizeChanged;
	}

	private void ReferenceWaveformSizeChanged(object _, SizeChangedEventArgs e)
	{
		if (!e.HeightChanged) return;
		var size = e.NewSize;
		// Only growth in height scrolls the viewer to its bottom; shrinking and width-only changes
		// are ignored.
		if ((size.Height > e.PreviousSize.Height)) PropertiesViewer.ScrollToBottom();
	}

	private void PropertiesViewerScrollChanged(object _, ScrollChangedEventArgs e)
	{
		// Plain scrolling leaves ExtentHeightChange at zero, so only real content-size changes
		// above the threshold reach the layout.
		if (Math.Abs(e.ExtentHeightChange) > ValueTable.GetDouble(2))
			RefreshRecentArtefactsLayout();
	}

	/// <summary>
	/// Adapts the event-handler signature so that size and favourites events share the
	/// parameterless layout method.
	/// </summary>
	private void RefreshRecentArtefactsLayout(object _, EventArgs __) => RefreshRecentArtefactsLayout();

	private void RefreshRecentArtefactsLayout()
	{
		var canvasHeight = Canvas.ActualHeight;
		var extentHeight = PropertiesViewer.ExtentHeight;
		var toolsPanelHeight = ToolsPanel.FullHeight;
		var progressBarHeight = ProgressBar.ActualHeight;
		// Repeated events with no meaningful height change return here and leave the current
		// layout untouched.
		if (!(Math.Abs(canvasHeight - lastCanvasHeight) > ValueTable.GetDouble(29) ||
		      Math.Abs(lastToolsPanelHeight - toolsPanelHeight) > ValueTable.GetDouble(29) ||
		      Math.Abs(lastProgressBarHeight - progressBarHeight) > ValueTable.GetDouble(29) ||
		      Math.Abs(lastExtentHeight - extentHeight) > ValueTable.GetDouble(29)))
			return;
		lastCanvasHeight = canvasHeight;
		lastExtentHeight = extentHeight;
		lastToolsPanelHeight = toolsPanelHeight;
		lastProgressBarHeight = progressBarHeight;
		var availableHeight = canvasHeight - extentHeight - toolsPanelHeight - ValueTable.GetDouble(20);
		// The container keeps the bar's full height when the leftover space allows it. Otherwise
		// it shrinks to the leftover, but never below the smaller of the bar height and a table
		// floor. When leftover is negative, the result is min(bar, floor).
		var progressBarContainerHeight = Math.Min(progressBarHeight, Math.Max(availableHeight, Math.Min(progressBarHeight, ValueTable.GetDouble(9))));
		// The properties viewer is capped by the space left after reserving the minimum tools
		// height and the progress container. The tools panel then takes whatever remains, up to
		// its full height.
		availableHeight = canvasHeight - minimumToolsPanelHeight - progressBarContainerHeight - ValueTable.GetDouble(18);
		var propertiesHeight = Math.Min(availableHeight, extentHeight);
		availableHeight = canvasHeight - propertiesHeight - progressBarContainerHeight - ValueTable.GetDouble(18);
		var toolsHeight = Math.Min(availableHeight, toolsPanelHeight);
		PropertiesViewer.Height = propertiesHeight;
		ToolsPanel.Height = toolsHeight;
		// A top margin equal to the viewer height places the tools panel directly beneath it.
		ToolsPanel.Margin = new Thickness(ValueTable.GetDouble(2), propertiesHeight, ValueTable.GetDouble(2), ValueTable.GetDouble(18));
		ProgressBarContainer.Height = progressBarContainerHeight;
		// The top margin pins the container near the canvas bottom, whatever heights the other
		// parts received.
		ProgressBarContainer.Margin = new Thickness(ValueTable.GetDouble(2), canvasHeight - progressBarContainerHeight - ValueTable.GetDouble(20), ValueTable.GetDouble(2), ValueTable.GetDouble(2));
		Canvas.InvalidateVisual();
	}

	private void PropertiesViewerSizeChanged(object _, SizeChangedEventArgs __) => GridContainer.Width = ValueTable.GetDouble(30);
	/// <summary>
	/// Detaches all six handlers that the constructor attached.
	/// </summary>
	private void OnPropertiesSheetUnloaded(object _, RoutedEventArgs __)
	{
		PropertiesViewer.SizeChanged -= PropertiesViewerSizeChanged;
		ProgressBar.SizeChanged -= RefreshRecentArtefactsLayout;
		ToolsPanel.FavouritesChanged -= RefreshRecentArtefactsLayout;
		Canvas.SizeChanged -= RefreshRecentArtefactsLayout;
		ReferenceWaveformProperties.SizeChanged -= ReferenceWaveformSizeChanged;
		PropertiesViewer.ScrollChanged -= PropertiesViewerScrollChanged;
	}
}
