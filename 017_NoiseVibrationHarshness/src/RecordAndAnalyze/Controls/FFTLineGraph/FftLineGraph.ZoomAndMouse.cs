// ReSharper disable PossibleNullReferenceException

using System.Drawing;
using MelnoZa.Common.Loading;
using MelnoZa.Common.Saving;
using Velbebex.Collections.Generic;
using Velbebex.Windows;
using BrivaVik;
using BrivaVik.Ranges;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls.FFTLineGraph;

public partial class FftLineGraph : Control, IPrintable, ISavable, ILoadable
{
    /// <summary>
    /// Clears IsZoomed even when there is nothing to restore, then pops one saved X range, so each
    /// call steps back one zoom level. The channel caches are dropped so the plot is rebuilt for
    /// the restored range. A right-button release in OnMouseUp calls this.
    /// </summary>
    public void UnzoomScreen()
    {
        IsZoomed = false;
        if (RangeHistory.Count <= 0)
        {
            return;
        }

        RangeX = RangeHistory.Pop();
        ClearAllChannelCaches();
        InvalidateAllSignalDrawCache();
    }

    public RangeD GetMaxMinAccelRange()
    {
        // Only non-null channels that pass the IsAccelerometer predicate are measured, and the low
        // end of the current accelerometer display range is passed along with them.
        return GetVisibleYRange(channels.SparseValuesWithoutIndexes.WhereNotNull().Where(DelegateCache.Instance.IsAccelerometer), CurrentAccelDisplayRange.Low);
    }

    public RangeD GetMaxMinMicRange()
    {
        // Same pattern as the accelerometer version, but it filters with IsAccelerometerEquals and
        // passes the low end of the microphone display range.
        return GetVisibleYRange(channels.SparseValuesWithoutIndexes.WhereNotNull().Where(DelegateCache.Instance.IsAccelerometerEquals), CurrentMicDisplayRange.Low);
    }

    public void UpdateReferenceWaveformsUnitBase(SIUnitBase gScale, SIUnitBase splWeighting)
    {
        // Bundles both units in one state object so its predicates can test channel keys against
        // them.
        var state = new ReferenceWaveformState();
        state.targetUnits = gScale;
        state.fallbackUnits = splWeighting;

        // Both replacements run inside a single drawLock scope. With no channel states the method
        // returns before either pass runs.
        using (drawLock.EnterScope())
        {
            if (channelStates.Count == 0)
            {
                return;
            }

            if (channelStates.Keys.Any(state.IsTargetUnits))
            {
                ReplaceChannelsWithUnits(channelStates.Keys.Where(DelegateCache.Instance.IsAccelerationUnitsOf), state.targetUnits);
            }

            // Target units are replaced before fallback units. Each pass runs only if at least one
            // key matches that state predicate.
            if (channelStates.Keys.Any(state.IsFallbackUnits))
            {
                ReplaceChannelsWithUnits(channelStates.Keys.Where(DelegateCache.Instance.IsAccelerationUnitsEquals), state.fallbackUnits);
            }
        }
    }

    public void DiscardFrequencyMask()
    {
        FrequencyMask = null;
    }

    public ToolStripMenuItem CreateFrequencyMaskMenuItem()
    {
        // Visibility and the checked states are set before the items are attached. Each call adds
        // the handlers and the four items again, so the menu is built once per control.
        frequencyMaskMenu.Visible = HasRestrictedFeatures();
        UpdateFrequencyMaskMenuState();
        editMaskMenuItem.Click += OnImportMaskClicked;
        clearMaskMenuItem.Click += OnDiscardMaskClicked;
        enableMaskMenuItem.CheckedChanged += OnMaskVisibilityChanged;

        ToolStripItem[] source =
        [
            editMaskMenuItem,
            clearMaskMenuItem,
            menuSeparator,
            enableMaskMenuItem
        ];
        frequencyMaskMenu.DropDownItems.AddRange(source);
        frequencyMaskMenu.DropDown.AutoSize = true;
        return frequencyMaskMenu;
    }

    protected override void Dispose(bool disposing)
    {
        // The isDisposed flag makes a repeated Dispose release these resources only once. The base
        // class is still called on every call.
        if (!isDisposed)
        {
            if (disposing)
            {
                CachedGridBitmap?.Dispose();
                CachedOverlayBitmap?.Dispose();
                axisFont?.Dispose();
                frequencyMaskOpenDialog.Dispose();
                axisFont2?.Dispose();
                AxisLabelFont?.Dispose();
                contextMenuItem?.Dispose();
                frequencyMaskMenu.Dispose();
                menuSeparator.Dispose();
                clearMaskMenuItem.Dispose();
                enableMaskMenuItem.Dispose();
                editMaskMenuItem.Dispose();
                fillBrush?.Dispose();
                boldFont?.Dispose();
                BackgroundBrush?.Dispose();
                axisPen?.Dispose();
                boundBoxFont?.Dispose();
                toolTip?.Dispose();
            }

            isDisposed = true;
        }

        base.Dispose(disposing);
    }

    protected override void OnMouseWheel(MouseEventArgs e)
    {
        if (AllowZooming)
        {
            // Updates are enabled only for the redraw that follows. They are switched off again
            // after the block whether or not zooming is allowed.
            SetUpdateAllowed(true);
            if (!IsDraggingRange)
            {
                // With no range drag active, the wheel zooms the X range around the cursor X
                // position by the wheel delta (120 per notch on standard mice). During a range
                // drag it scales the display range instead.
                AdjustRangeX(e.X, e.Delta);
            }
            else
            {
                ZoomDisplayRange(e.Delta);
            }

            InvalidateAllSignalDrawCache();
            Refresh();
        }

        SetUpdateAllowed(false);
        base.OnMouseWheel(e);
    }

    protected override void OnMouseEnter(EventArgs e)
    {
        UpdateCursor();
        base.OnMouseEnter(e);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        if (e.Button == MouseButtons.Left)
        {
            // A release outside ZoomArea ends a marquee. The rectangle is converted and applied,
            // then zeroed so that OnMouseMove stops resizing it.
            if (IsZoomSelectionEnabled && !ZoomArea.Contains(e.X, e.Y))
            {
                SetUpdateAllowed(false);
                ZoomToSelection(MelnoZa.Common.Controls.SharedDrawFunctions.TransformZoomRectangle(zoomRectangle));
                zoomRectangle.X = zoomRectangle.Width = 0;
                zoomRectangle.Y = zoomRectangle.Height = 0;
            }
            else
            {
                SetUpdateAllowed(false);
                activeMarker = null;
            }

            // Every drag mode and anchor point is reset so the next press starts from a clean
            // state.
            IsDraggingRange = IsDraggingMarker = false;
            DragStartPoint = default;
            MarkerDragPoint = default;
            Refresh();
        }
        else if (e.Button == MouseButtons.Right)
        {
            UnzoomScreen();
        }

        base.OnMouseUp(e);
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        UpdateCursor();
        if (e.Button == MouseButtons.Left)
        {
            var vibration = HitTestVibration(e.Location);
            if (IsZoomSelectionEnabled)
            {
                // The rectangle only grows once it has a non-zero field. Rectangle.IsEmpty is true
                // only when X, Y, Width and Height are all zero.
                if (!zoomRectangle.IsEmpty)
                {
                    // The cursor is clamped into the plot area and the width is measured from the
                    // anchor. For example, with Left 50, Right 450 and anchor X 100, a cursor at
                    // 500 clamps to 450 for width 350, while a cursor at 20 clamps to 50 for width
                    // -50.
                    zoomRectangle.Width = (int) Math.Min(Math.Max((float) e.X, layout.plotArea.Left), layout.plotArea.Right) - zoomRectangle.X;
                    zoomRectangle.Height = (int) Math.Min(Math.Max((float) e.Y, layout.plotArea.Top), layout.plotArea.Bottom) - zoomRectangle.Y;
                }
            }
            else if (IsDraggingRange)
            {
                // The vertical movement since the last event scales the display range. For
                // example, moving from Y 200 to 190 passes -10.
                var deltaY = e.Y - DragStartPoint.Y;
                if (deltaY != 0)
                {
                    ZoomDisplayRange(deltaY);
                }

                // The anchor is reset on every move, so deltas stay incremental and are never
                // cumulative.
                DragStartPoint = new Point(e.X, e.Y);
                SetUpdateAllowed(true);
                Refresh();
            }
            else if (IsDraggingMarker)
            {
                // Horizontal movement since the last event shifts the X range at the cursor
                // position. The anchor is then reset, just as in the range drag.
                var deltaX = e.X - MarkerDragPoint.X;
                if (deltaX != 0)
                {
                    AdjustRangeX(e.X, deltaX);
                }

                MarkerDragPoint = new Point(e.X, e.Y);
                SetUpdateAllowed(true);
                Refresh();
            }
            else if (vibration == null && channels.HasSparseValues && activeMarker != null)
            {
                var firstSparseValue = channels.FirstSparseValue(DelegateCache.Instance.IsPresent);
                var axis = new Axis(RangeX, XAxisDisplayUnit);
                var axis2 = new Axis(firstSparseValue.RangeY, firstSparseValue.YAxisUnits);
                activeMarker.MoveTo(new PointF(e.X, e.Y), layout.plotArea, axis, axis2);
            }

            Refresh();
        }
        else if (e.Button == MouseButtons.None)
        {
            var vibration = HitTestVibration(e.Location);
            Marker? marker = null;
            var fftLineGraphChannel = channels.FirstSparseValueOrDefault(DelegateCache.Instance.IsPresentChannel);
            if (fftLineGraphChannel != null)
            {
                var axis = new Axis(RangeX, XAxisDisplayUnit);
                var axis2 = new Axis(fftLineGraphChannel.RangeY, fftLineGraphChannel.YAxisUnits);
                marker = userMarkers.MarkerToHandle(new PointF(e.X, e.Y), layout.plotArea, axis, axis2);
            }

            // Cursor priority is help over a vibration, then split cursors for non-harmonic
            // markers (horizontal gives VSplit), then the zoom marquee outside the buttons, then
            // the default cursor.
            if (vibration != null)
            {
                Cursor = System.Windows.Forms.Cursors.Help;
            }
            else if (!IsZoomSelectionEnabled && marker != null && marker is not HarmonicMarker)
            {
                Cursor = marker.Orientation == System.Windows.Forms.Orientation.Horizontal ? System.Windows.Forms.Cursors.VSplit : System.Windows.Forms.Cursors.HSplit;
            }
            else if (IsZoomSelectionEnabled && !ZoomArea.Contains(e.X, e.Y) && !UnzoomButtonArea.Contains(e.X, e.Y))
            {
                Cursor = Velbebex.Windows.Forms.Cursors.VelbebexCursors.ZoomMarquee;
            }
            else
            {
                Cursor = System.Windows.Forms.Cursors.Default;
            }
        }

        // The button areas are invalidated on every move so their hover look is redrawn, along
        // with the whole control.
        Invalidate(InflateRectangle(ZoomArea));
        Invalidate(InflateRectangle(UnzoomButtonArea));
        Invalidate();
        base.OnMouseMove(e);
    }
}
