/*
 * Draws a pseudo-3D waterfall of FFT spectra into an off-screen bitmap and lets the user zoom the
 * axes and tilt the depth with the mouse. SetAnalysisResults stores a batch of results under
 * _lock, clears the cached curves and calls Render. Render draws the axes through DrawAxes and
 * DrawAmplitudeAxes, then draws each result as a slice shifted along a diagonal depth axis by
 * where its data range starts. OnPaint and Print only copy that bitmap. The hit rectangles used by
 * the mouse handlers are written as side effects of the last Render, so hit-testing always follows
 * the latest drawing. Each drag changes a zoom factor or the depth offset, clears _curveCache and
 * calls Redraw, and clicking a marker label raises VibrationSelected.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MelnoZa.Common;
using MelnoZa.Common.Controls;
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Automotive.DSP;
using Velbebex.Collections.Generic;
using Velbebex.Common;
using Velbebex.Interfaces.Performance;
using Velbebex.Numerics;
using Velbebex.Windows.Forms;
using BrivaVik;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;
using ToolTip = MelnoZa.Common.Controls.ToolTip.ToolTip;
// ReSharper disable CompareOfFloatsByEqualityOperator

internal sealed partial class SpectrumGraph : UserControl, IPrintable
{
    /// <summary>
    /// Bitmap that Render draws into and Print copies; OnResize disposes and nulls it so the next
    /// Render allocates one matching the new size.
    /// </summary>
    private Image? _image;
    /// <summary>
    /// Plot region inside a 50 px left/right and 30 px top/bottom margin, set in OnResize; for an
    /// 800x400 control it is (50, 30, 700, 340).
    /// </summary>
    private Rectangle _graphArea;
    /// <summary>
    /// Size of one slice face: the height is two thirds of the graph area, and the width is the
    /// graph width minus the remaining third used as the depth run, e.g. 587x226 for a 700x340
    /// area.
    /// </summary>
    private Size _frontSize;
    /// <summary>
    /// Point.Empty marks "no drag of this kind"; OnMouseMove tests the three start points in order
    /// and OnMouseUp resets all of them.
    /// </summary>
    private Point _depthDragStart;
    private Point _frequencyDragStart;
    private Point _amplitudeDragStart;
    /// <summary>
    /// Zoom value of the dragged axis captured at mouse down, so each move scales relative to the
    /// start of the drag.
    /// </summary>
    private float _dragStartFactor;
    /// <summary>
    /// Overall span of all results; each slice's start is mapped into it as a 0..1 depth position.
    /// </summary>
    private NumericRange<double> _dataRange;
    private bool _draggingVelocityAxis;
    /// <summary>
    /// Filled by DrawAmplitudeAxes from the first acceleration and the first non-acceleration
    /// result, and stays null until axes are drawn with results.
    /// </summary>
    private SIUnitBase? _accelerationUnit;
    private SIUnitBase? _velocityUnit;
    private int _page;
    private int _printHeight;
    private IContainer? components;
    private readonly List<VibrationAnalyserAllChannelResults> _results = [];
    /// <summary>
    /// Holds curves already converted to pixels, keyed only by channel and data range, so every
    /// change to zoom, depth, size or results must clear it.
    /// </summary>
    private readonly Dictionary<CurveCacheKey, PointF[]> _curveCache = [];
    /// <summary>
    /// Guards _results, _image and _curveCache against the paint path and SetAnalysisResults
    /// running together.
    /// </summary>
    private readonly object _lock = new object();
    private readonly Lock _rangeLock = new Lock();
    private readonly Lock _vibrationsRectanglesLock = new Lock();
    /// <summary>
    /// Marker label rectangles in control coordinates, used for hover tooltips and click selection.
    /// </summary>
    private readonly Dictionary<Vibration, RectangleF> _vibrationsRectangles = [];
    private readonly ToolTip _toolTip = new();
    /// <summary>
    /// Base amplitude ranges; the view range is a clone with its Length multiplied by the matching
    /// zoom factor.
    /// </summary>
    private RangeD _accelRange = new(0, 1);
    private RangeD _velocRange = new(0, 1);
    private RectangleF _frequencyAxisRectangle = RectangleF.Empty;
    private RectangleF _accelUnitsRectangle = RectangleF.Empty;
    private RectangleF _velocUnitsRectangle = RectangleF.Empty;
    /// <summary>
    /// Fraction of the default frequency range shown, kept within 0.01..1 by the setters and the
    /// drag handler.
    /// </summary>
    private float _frequencyZoom = 1;
    private float _accelZoom = 1;
    private float _velocZoom = 1;
    /// <summary>
    /// Splits the horizontal depth run between the back and the front face; above 0.5 the depth and
    /// amplitude axes move to the right side.
    /// </summary>
    private float _depthOffset = 0.25f;
    private float _depthDragStartOffset = 1;
    /// <summary>
    /// Full frequency axis before zoom, in the unit of the peak result's frequency axis.
    /// </summary>
    private RangeD _defaultFrequencyRange = new RangeD(0, 6000);

    public SpectrumGraph()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Private event, subscribed only through the Add/Remove methods below.
    /// </summary>
    private event VibrationSelectedHandler? VibrationSelected;

    public void AddVibrationSelectedHandler(VibrationSelectedHandler handler) => VibrationSelected += handler;

    public void RemoveVibrationSelectedHandler(VibrationSelectedHandler handler) => VibrationSelected -= handler;

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int Page
    {
        get => _page;
        set => _page = value;
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int PrintHeight
    {
        get => _printHeight;
        set => _printHeight = value;
    }

    /// <summary>
    /// Render calls this while it already holds _rangeLock; System.Threading.Lock allows the same
    /// thread to enter again.
    /// </summary>
    public RangeD GetDefaultXRange()
    {
        using (_rangeLock.EnterScope())
        {
            return _defaultFrequencyRange;
        }
    }

    /// <summary>
    /// The view always starts at 0, e.g. a zoom of 0.5 with the default 0..6000 gives 0..3000.
    /// </summary>
    public RangeD? GetFrequencyZoomRange() => GetDefaultXRange() is null ? null : new RangeD(0, _frequencyZoom * GetDefaultXRange().High);

    /// <summary>
    /// Inverse of GetFrequencyZoomRange: a High of 1500 gives 1500/6000 = 0.25, 12000 is clamped to
    /// 1 and 30 to 0.01, and a null range resets to 1. Neither the cache nor the image is refreshed
    /// here.
    /// </summary>
    public void SetFrequencyZoomRange(RangeD? range)
    {
        if (GetDefaultXRange() is not null && range is not null)
        {
            _frequencyZoom = (float)Math.Min(1, Math.Max(0.01, range.High / GetDefaultXRange().High));
            return;
        }
        _frequencyZoom = 1;
    }

    /// <summary>
    /// Returns a clone, so the caller can change the result without touching _accelRange.
    /// </summary>
    public RangeD GetXViewRange()
    {
        lock (_lock)
        {
            var range = _accelRange.Clone();
            range.Length = range.Length * _accelZoom;
            return range;
        }
    }

    public RangeD GetYViewRange()
    {
        lock (_lock)
        {
            var range = _velocRange.Clone();
            range.Length = range.Length * _velocZoom;
            return range;
        }
    }

    /// <summary>
    /// Returns a copy so hover and click code can iterate while Render clears and refills the
    /// shared dictionary.
    /// </summary>
    private Dictionary<Vibration, RectangleF> GetVibrationsRectangles()
    {
        using (_vibrationsRectanglesLock.EnterScope())
        {
            return new Dictionary<Vibration, RectangleF>(_vibrationsRectangles.Distinct().ToDictionary(v => v.Key, v => v.Value));
        }
    }

    /// <summary>
    /// A complete batch (Count equals expectedCount) waits for the lock; a partial batch is dropped
    /// if a render holds the lock. Intermediate updates may be skipped, but the final one is always
    /// drawn.
    /// </summary>
    public void SetAnalysisResults(List<VibrationAnalyserAllChannelResults> results, int expectedCount, NumericRange<double> dataRange)
    {
        if (!Monitor.TryEnter(_lock, results.Count == expectedCount ? Timeout.Infinite : 0)) return;
        _results.Clear();
        _results.AddRange(results);
        _dataRange = dataRange;
        // Cached curves belong to the old results and must not be reused.
        _curveCache.Clear();
        Render();
        Monitor.Exit(_lock);
    }

    /// <summary>
    /// Clears the data and restores the default depth tilt; the zoom factors are left as they are.
    /// </summary>
    public void ResetView()
    {
        lock (_lock)
        {
            _results.Clear();
            _curveCache.Clear();
            _depthOffset = 0.25f;
            Render();
        }
    }

    /// <summary>
    /// Renders lazily when OnResize has dropped the bitmap, then scales the whole bitmap into
    /// bounds, greyed through the disabled attributes when the control is disabled.
    /// </summary>
    public void Print(Graphics g, Rectangle bounds)
    {
        lock (_lock)
        {
            if (_image is null) Render();
            if (_image is not null)
            {
                g.DrawImage(_image, bounds, 0, 0, Width, Height, GraphicsUnit.Pixel, Enabled ? ColourMatricies.EnabledImageAttributes : ColourMatricies.DisabledImageAttributes);
            }
        }
    }

    /// <summary>
    /// The first matching region wins, checked as marker labels, acceleration labels, velocity
    /// labels, frequency axis, then plot area.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e)
    {
        if (e.Button == MouseButtons.Left)
        {
            foreach (var rectangle in GetVibrationsRectangles().Values)
            {
                if (rectangle.Contains(e.Location))
                {
                    // A press on a label starts no drag, so the release stays a clean click for
                    // OnMouseUp.
                    return;
                }
            }

            if (_accelUnitsRectangle.Contains(e.Location))
            {
                _amplitudeDragStart = e.Location;
                _dragStartFactor = _accelZoom;
                Cursor = Velbebex.Windows.Forms.Cursors.VelbebexCursors.HandClosed;
                _draggingVelocityAxis = false;
            }
            else if (_velocUnitsRectangle.Contains(e.Location))
            {
                _amplitudeDragStart = e.Location;
                _dragStartFactor = _velocZoom;
                Cursor = Velbebex.Windows.Forms.Cursors.VelbebexCursors.HandClosed;
                _draggingVelocityAxis = true;
            }
            else if (_frequencyAxisRectangle.Contains(e.Location))
            {
                _frequencyDragStart = e.Location;
                _dragStartFactor = _frequencyZoom;
                Cursor = Velbebex.Windows.Forms.Cursors.VelbebexCursors.HandClosed;
            }
            else if (_graphArea.Contains(e.Location))
            {
                _depthDragStartOffset = _depthOffset;
                _depthDragStart = e.Location;
                Cursor = Velbebex.Windows.Forms.Cursors.VelbebexCursors.HandClosed;
            }
        }

        base.OnMouseDown(e);
    }

    /// <summary>
    /// With 800x400 this gives a graph area of 700x340, a depth of 340/3 = 113 and a front face of
    /// 587x226; the old bitmap and curves no longer fit.
    /// </summary>
    protected override void OnResize(EventArgs e)
    {
        lock (_lock)
        {
            _image?.Dispose();
            _curveCache.Clear();
            _image = null;
            _graphArea = new Rectangle(50, 30, Width - 100, Height - 60);
            var depth = _graphArea.Height / 3;
            _frontSize = new Size(_graphArea.Width - depth, depth * 2);
        }
        Invalidate();
        base.OnResize(e);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        // Painting just copies the pre-rendered bitmap over the whole client area.
        Print(e.Graphics, new Rectangle(0, 0, Width, Height));
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        if (_depthDragStart != Point.Empty)
        {
            // Dragging left tilts toward 1, at four times the pixel delta over the front width;
            // from 0.25 with a width of 587, a 147 px left drag gives 0.25 + 588/587 ≈ 1.25,
            // clamped to 1.
            _depthOffset = Math.Min(1f, Math.Max(0f, _depthDragStartOffset + (float)(4 * (_depthDragStart.X - e.X)) / _frontSize.Width));
            _curveCache.Clear();
            Redraw();
            return;
        }

        if (_amplitudeDragStart != Point.Empty)
        {
            if (_frequencyDragStart.Y != e.Y && e.Y < _accelUnitsRectangle.Bottom && !_draggingVelocityAxis)
            {
                var accelRange = GetXViewRange() * (double)_dragStartFactor;
                // Zoom follows the ratio of distances from the axis bottom: a drag from 100 px
                // above the bottom to 50 px above gives a ratio of (-100)/(-50) = 2, so the shown
                // range doubles and the curves shrink.
                _accelZoom = _dragStartFactor * (_amplitudeDragStart.Y - _accelUnitsRectangle.Bottom) / (e.Y - _accelUnitsRectangle.Bottom);
                // An increase is always kept; a decrease is kept only while the current view
                // range, scaled by the start factor, still has its High above the unit's low
                // threshold. Otherwise the start value is restored without redrawing.
                if (!(_dragStartFactor < _accelZoom) &&
                    !(accelRange.High > GraphScales.GetFftGraphLowThreshold(_accelerationUnit ?? SiAccelerationBase.Instance)))
                {
                    _accelZoom = _dragStartFactor;
                    return;
                }
                _curveCache.Clear();
                Redraw();
                return;
            }

            // The velocity branch mirrors the acceleration one, against the velocity label
            // rectangle.
            if (_frequencyDragStart.Y == e.Y || !(e.Y < _velocUnitsRectangle.Bottom) || !_draggingVelocityAxis) return;

            var velocRange = GetYViewRange() * (double)_dragStartFactor;
            _velocZoom = _dragStartFactor * (_amplitudeDragStart.Y - _velocUnitsRectangle.Bottom) / (e.Y - _velocUnitsRectangle.Bottom);
            if (!(_dragStartFactor < _velocZoom) &&
                !(velocRange.High > GraphScales.GetFftGraphLowThreshold(_velocityUnit ?? StaticUnits.SIUnit)))
            {
                _velocZoom = _dragStartFactor;
                return;
            }
            _curveCache.Clear();
            Redraw();
            return;
        }

        // With no drag active, movement only updates the cursor and tooltip.
        if (_frequencyDragStart == Point.Empty)
        {
            UpdateHover(e.Location);
            return;
        }

        // The pointer must stay right of the axis start, which keeps the divisor positive.
        if (_frequencyDragStart.X == e.X || !(e.X > _frequencyAxisRectangle.Left)) return;
        // Dragging a point from 200 px to 400 px right of the axis start halves the zoom, e.g. 1
        // to 0.5, so half the frequency range fills the width.
        _frequencyZoom = _dragStartFactor * (_frequencyDragStart.X - _frequencyAxisRectangle.Left) / (e.X - _frequencyAxisRectangle.Left);
        _frequencyZoom = Math.Min(1f, Math.Max(0.01f, _frequencyZoom));
        _curveCache.Clear();
        Redraw();
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        // Every label that contains the release point raises the event, so overlapping labels can
        // each fire.
        foreach (var pair in GetVibrationsRectangles())
        {
            if (pair.Value.Contains(e.Location))
            {
                OnVibrationSelected(pair.Key);
            }
        }
        _frequencyDragStart = _amplitudeDragStart = _depthDragStart = Point.Empty;
        UpdateHover(e.Location);
        base.OnMouseUp(e);
    }

    /// <summary>
    /// Bins per pixel of front width: the spectrum's converted X for the frequency, or its full
    /// length when the frequency is past its range, divided by the width; for example 2048 over 512
    /// px gives 4.
    /// </summary>
    private float FrequencyToPixelScale(SignalF spectrum, double frequency) => (float)(frequency > spectrum.RangeX.High ? spectrum.Length : spectrum.ConvertX(frequency)) / _frontSize.Width;

    private void OnVibrationSelected(Vibration vibration)
    {
        VibrationSelected?.Invoke(this, vibration);
    }

    /// <summary>
    /// Draws background, axes and every slice into _image and rebuilds the label hit rectangles;
    /// any exception is logged instead of leaving the paint path.
    /// </summary>
    private void Render()
    {
        try
        {
            // A zero-sized bitmap cannot be created, so nothing is drawn while the control has no
            // area.
            if (Height == 0 || Width == 0) return;

            RangeD frequencyRange, accelRange, velocRange;
            // Snapshots the zoomed ranges once so the whole frame uses the same values.
            using (_rangeLock.EnterScope())
            {
                frequencyRange = GetDefaultXRange() * (double)_frequencyZoom;
                accelRange = _accelRange.Clone();
                accelRange.Length *= _accelZoom;
                velocRange = _velocRange.Clone();
                velocRange.Length *= _velocZoom;
            }

            lock (_lock)
            {
                _image ??= new Bitmap(Width, Height);
                using (_vibrationsRectanglesLock.EnterScope())
                {
                    // Labels are re-added below, so stale rectangles from the previous frame must
                    // go.
                    _vibrationsRectangles.Clear();
                }

                using var graphics = Graphics.FromImage(_image);
                graphics.FillRectangle(Brushes.White, 0, 0, Width, Height);
                // The horizontal slack (graph width minus front width) is split by _depthOffset;
                // with a slack of 113 and an offset of 0.25, the back face starts at x = 50 + 28 =
                // 78 and the front at 50 + 84 = 134, with the front top at 370 - 226 = 144.
                var backTopLeft = new Point((int)((_graphArea.Width - _frontSize.Width) * _depthOffset) + _graphArea.Left, _graphArea.Y);
                var frontTopLeft = new Point((int)((_graphArea.Width - _frontSize.Width) * (1 - _depthOffset)) + _graphArea.Left, _graphArea.Bottom - _frontSize.Height);

                // Without data or with a zero-length range, only bare axes without labels are
                // drawn.
                if (_results.Count <= 0 || accelRange.Length == 0 || GetDefaultXRange().Length == 0)
                {
                    DrawAxes(graphics, backTopLeft, frontTopLeft, null, accelRange, null, null, null);
                    return;
                }

                // The first result supplies the frequency unit and the markers that get labels.
                var peak = _results[0].PeakFftAllChannelResultForCurrentDisplayMode;
                if (peak is null) return;

                DrawAxes(graphics, backTopLeft, frontTopLeft, (frequencyRange, peak.FrequencyUnit), accelRange, velocRange, _dataRange,
                    _results[0].FftResultsForCurrentDisplayMode.WhereNotNull());

                var labelSize = SizeF.Empty;
                float previousOffsetY = 0;
                Dictionary<Vibration, PointF>? previousMarkerPoints = null;
                // Shifts the origin so that a y of Height lands on the back face's baseline; curve
                // and marker points are computed as Height minus the scaled value, and each slice
                // is then moved toward the front.
                graphics.TranslateTransform(backTopLeft.X, -Height + _frontSize.Height + _graphArea.Top);
                // The axis labels used the display unit; from here the range is converted with
                // RpmToHz to match marker frequencies and spectrum ranges.
                frequencyRange = FrequencyUnitConverter.RpmToHz(frequencyRange, peak.FrequencyUnit);
                // One flag per marker index, so each label is drawn once, on the first slice where
                // that marker is visible.
                var labelledMarkers = peak.MarkerPoints is not null ? new bool[peak.MarkerPoints.Length] : Array.Empty<bool>();

                for (var i = 0; i < _results.Count; i++)
                {
                    var spectrumResult = _results[i].PeakFftAllChannelResultForCurrentDisplayMode;
                    if (spectrumResult is null) continue;

                    var spectrum = spectrumResult.Spectrum;
                    var scale = FrequencyToPixelScale(spectrumResult.Spectrum, frequencyRange.High);
                    // Ends the whole render when the zoomed range would need more bins than this
                    // spectrum holds.
                    if ((_frontSize.Width - 1) * scale > spectrum.Data.Length)
                    {
                        return;
                    }

                    var dataRange = spectrumResult.DataRange;
                    // With an overall range of 0..10 and a slice starting at 2.5, the position is
                    // 0.25, so the slice sits a quarter of the way from the back face to the
                    // front.
                    var position = (float)((dataRange.Start - _dataRange.Start) / _dataRange.Length);
                    if (position < 0 || position > 1) continue;

                    var offsetY = position * (frontTopLeft.Y - backTopLeft.Y);
                    var offsetX = position * (frontTopLeft.X - backTopLeft.X);
                    var markers = spectrumResult.MarkerPoints;
                    previousMarkerPoints ??= new Dictionary<Vibration, PointF>();
                    // Acceleration spectra use the acceleration scale, all others the velocity
                    // scale.
                    var amplitudeRange = AccelerationUnitConverter.IsAcceleration(spectrumResult.UnitBase) ? accelRange : velocRange;

                    if (markers is not null)
                    {
                        for (var index = 0; index < markers.Length; index++)
                        {
                            var marker = markers[index];
                            // Markers past the visible range, at or below zero, or beyond the
                            // spectrum are skipped.
                            if (marker.Frequency > frequencyRange.High || marker.Frequency <= 0 || marker.Frequency > spectrum.RangeX.High) continue;

                            // The marker's array index picks the channel colour.
                            var channel = (ScopeChannelIndex)index;
                            var color = ColoredGraphLineStyles.GetLineStyle(channel).Color;
                            // The x coordinate is the frequency times pixels per Hz, plus the
                            // slice shift; the y coordinate is the spectrum value at that
                            // frequency above the range's Low, floored at 0 and scaled to the face
                            // height.
                            var upperPoint = new PointF(marker.Frequency * (float)(_frontSize.Width / frequencyRange.Length) + offsetX,
                                (float)(offsetY + Height - Math.Max(0d, spectrum.GetValue((double)marker.Frequency) - (float)amplitudeRange.Low) *
                                    (float)(_frontSize.Height / amplitudeRange.Length)));
                            using var markerPen = new Pen(color, 1);

                            if (!labelledMarkers[index])
                            {
                                labelledMarkers[index] = true;
                                var text = marker.TagId;
                                using var fontFamily = new FontFamily("verdana");
                                using var font = new Font(fontFamily, Width < 400 ? 10 : 12, FontStyle.Bold, GraphicsUnit.Pixel);
                                labelSize = graphics.MeasureString(text, font);
                                // The label sits 8 px below this slice's baseline, centred on the
                                // marker.
                                var labelRectangle = new RectangleF(upperPoint.X - labelSize.Width / 2, Height - _frontSize.Height + offsetY + 8, labelSize.Width, labelSize.Height);
                                using (var brush = new SolidBrush(color))
                                {
                                    graphics.DrawString(text, font, brush, labelRectangle);
                                }
                                // Undoes the origin shift so the rectangle is in control
                                // coordinates, then grows it by 4 px on each side to ease hovering
                                // and clicking.
                                labelRectangle.Offset(backTopLeft.X, -Height + _frontSize.Height + _graphArea.Top);
                                labelRectangle.Inflate(4, 4);
                                using (_vibrationsRectanglesLock.EnterScope())
                                {
                                    _vibrationsRectangles.Add(marker.Key, labelRectangle);
                                }
                            }

                            // Drop lines from the peak to the label row are drawn only on the
                            // first and the last slice.
                            if (i == 0 || i == _results.Count - 1)
                            {
                                using var linePen = new Pen(Color.FromArgb(128, color));
                                graphics.DrawLine(linePen, upperPoint,
                                    new PointF(upperPoint.X, Height - _frontSize.Height + offsetY + 8 + labelSize.Height + 5));
                            }

                            var key = marker.Key;
                            // A marker seen on the previous slice is joined to it by a translucent
                            // band down to the label row, forming a ribbon along the depth axis.
                            if (previousMarkerPoints.TryGetValue(key, out var lowerPoint))
                            {
                                using (var fill = new SolidBrush(Color.FromArgb(128, color)))
                                {
                                    graphics.FillPolygon(fill, new[]
                                    {
                                        lowerPoint,
                                        upperPoint,
                                        new PointF(upperPoint.X, Height - _frontSize.Height + labelSize.Height + 5 + offsetY + 8),
                                        new PointF(lowerPoint.X, Height - _frontSize.Height + labelSize.Height + 5 + 8 + previousOffsetY)
                                    });
                                }
                                graphics.DrawLine(markerPen, lowerPoint.X, lowerPoint.Y, upperPoint.X, upperPoint.Y);
                                graphics.DrawLine(markerPen, lowerPoint.X, Height - _frontSize.Height + labelSize.Height + 8 + 5 + previousOffsetY,
                                    upperPoint.X, Height - _frontSize.Height + labelSize.Height + 5 + offsetY + 8);
                            }
                            // Remembered for the next slice, which joins its own point to this
                            // one.
                            previousMarkerPoints[key] = upperPoint;
                        }
                    }

                    previousOffsetY = offsetY;
                    // Curves are computed in back-face coordinates, so the slice is moved into
                    // place by translating instead of recomputing points.
                    graphics.TranslateTransform(offsetX, offsetY);

                    // The current smoothing mode is saved and restored after the curves are drawn
                    // with the default mode.
                    var smoothingMode = graphics.SmoothingMode;
                    graphics.SmoothingMode = SmoothingMode.Default;
                    foreach (var item in _results[i].FftResultsForCurrentDisplayMode)
                    {
                        if (item is null) continue;
                        // Each curve is filled with the background colour before its outline is
                        // drawn, covering earlier slices behind it when the results come ordered
                        // back to front.
                        ReadOnlySpan<PointF> curve = GetCurvePoints(AccelerationUnitConverter.IsAcceleration(item.UnitBase) ? accelRange : velocRange,
                            item.Spectrum, FrequencyToPixelScale(item.Spectrum, frequencyRange.High), item.DataRange, (int)item.ChannelIndex);
                        using (var solid = new SolidBrush(BackColor))
                        {
                            graphics.FillPolygon(solid, curve.ToArray());
                        }
                        // Blends the channel colour with the background by 1 − position, so the
                        // outline colour depends on the slice's depth.
                        using var pen = new Pen(ColorExtensions.LinearInterpolate(ColoredGraphLineStyles.GetLineStyle(item.ChannelIndex).Color, BackColor, (double)(1 - position)));
                        pen.Width = 1;
                        graphics.DrawLines(pen, curve.ToArray());
                    }

                    graphics.SmoothingMode = smoothingMode;
                    // Undoes the slice shift so the next slice starts from the back-face origin.
                    graphics.TranslateTransform(-offsetX, -offsetY);
                }
            }
        }
        catch (Exception ex)
        {
            // Logged and swallowed, so a bad result cannot break painting.
            Tracer.WriteException(ex, true);
        }
    }

    /// <summary>
    /// Builds a closed polygon of width + 2 points: the first and last sit at Height + 1, just
    /// below the baseline, so FillPolygon closes along the bottom. Column i takes the maximum of
    /// max(1, scale) bins starting at i×scale; with a scale of 4, column 10 covers bins 40..43, and
    /// a value of 0.3 on a 0..1 range with a face height of 226 plots at Height − 67.8. The
    /// amplitude range and the scale are not part of the cache key.
    /// </summary>
    private Span<PointF> GetCurvePoints(RangeD amplitudeRange, SignalF spectrum, float scale, NumericRange<double> dataRange, int channelIndex)
    {
        var key = new CurveCacheKey(channelIndex, dataRange);
        if (!_curveCache.TryGetValue(key, out var points))
        {
            var newPoints = new PointF[_frontSize.Width + 2];
            for (var i = 0; i < _frontSize.Width; i++)
            {
                // Columns past the last full bin lie flat just below the baseline.
                if (i * scale >= spectrum.Data.Length - 1f)
                {
                    newPoints[i + 1] = new PointF(i, Height + 1);
                    continue;
                }
                var value = Velbebex.SimpleIoC.Current.Resolve<ILevels>().Max((int)(i * scale), (int)Math.Max(1f, scale), spectrum.Data);
                // Values below the range's Low clamp to the baseline instead of dropping under it.
                value = Math.Max(0f, value - (float)amplitudeRange.Low);
                newPoints[i + 1] = new PointF(i, Height - value * (float)(_frontSize.Height / amplitudeRange.Length));
            }
            newPoints[_frontSize.Width + 1] = new PointF(_frontSize.Width - 2, Height + 1);
            newPoints[0] = new PointF(1, Height + 1);
            points = newPoints;
            _curveCache[key] = points;
        }
        return points;
    }

    /// <summary>
    /// Draws the frequency axis under the front face, the amplitude axes, then the diagonal depth
    /// axis, and records the frequency drag rectangle. Null axis arguments draw ticks without
    /// labels.
    /// </summary>
    private void DrawAxes(Graphics graphics, Point backTopLeft, Point frontTopLeft, (RangeD Range, UnitBase Unit)? frequencyAxis, RangeD accelRange,
        RangeD? velocRange, NumericRange<double>? dataRange, IEnumerable<IVibrationAnalyserAllChannelResults>? results)
    {
        using var pen = new Pen(Color.Black);
        using var gridPen = new Pen(Color.Gainsboro);
        using var brush = new SolidBrush(Color.Black);
        // Once the view tilts past halfway, the depth and amplitude axes move to the right side.
        var axisOnRight = _depthOffset > 0.5;
        using var font = new Font(FontFamily.GenericSansSerif, 8, FontStyle.Regular);

        graphics.DrawLine(pen, frontTopLeft.X, _graphArea.Bottom + 1, frontTopLeft.X + _frontSize.Width, _graphArea.Bottom + 1);
        // The whole strip below the front face down to the control bottom serves as the frequency
        // drag handle.
        _frequencyAxisRectangle = new RectangleF(frontTopLeft.X, _graphArea.Bottom, _frontSize.Width, Height - _graphArea.Bottom);

        for (var i = 0; i <= 10; i++)
        {
            var x = frontTopLeft.X + i * _frontSize.Width / 10;
            var y = _graphArea.Bottom + 1;
            graphics.DrawLine(pen, x, y, x, y + 4);
            if (frequencyAxis is null) continue;

            // Tick i shows i/10 of the zoomed High; with a High of 3000, tick 3 reads 900, then a
            // looked-up string and the unit symbol.
            var text = (i * frequencyAxis.Value.Range.High / 10).ToString(StringLookup.itb(43048)) + StringLookup.itb(43078) + frequencyAxis.Value.Unit.Symbol;
            var size = graphics.MeasureString(text, font);
            // A label whose centred box starts at or left of 0, or reaches 10 px past the right
            // edge, is skipped; the others are clamped inside the control.
            if (!(x - size.Width / 2 > 0) || !(x + size.Width / 2 < Width + 10)) continue;
            graphics.DrawString(text, font, brush, Math.Min(Math.Max(2f, x - size.Width / 2), Width - size.Width), y + 5);
        }

        DrawAmplitudeAxes(pen, gridPen, brush, graphics, font, backTopLeft, frontTopLeft, axisOnRight, accelRange, velocRange, results);

        var depthX = axisOnRight ? _frontSize.Width : 0;
        graphics.DrawLine(pen, frontTopLeft.X + depthX, _graphArea.Bottom, backTopLeft.X + depthX, backTopLeft.Y + _frontSize.Height);
        for (var i = 0; i < 5; i++)
        {
            // Five ticks step from the front corner toward the back corner in fifths of the offset
            // between the faces.
            var x = (int)(frontTopLeft.X + depthX - i * (frontTopLeft.X - backTopLeft.X) / 5f + 1f);
            var y = (int)(_graphArea.Bottom + i * (backTopLeft.Y - frontTopLeft.Y) / 5f);
            graphics.DrawLine(pen, x, y, x + (axisOnRight ? 4 : -4), y);
            if (dataRange is null) continue;

            // Tick i reads start + (5 − i)/5 of the length; for a range of 0..10 the ticks read
            // 10, 8, 6, 4, 2 from front to back, and the start value itself is not labelled.
            var value = (5 - i) * (dataRange.Value.Length / 5.0) + dataRange.Value.Start;
            if (value < 0) continue;

            var text = value.ToString(StringLookup.itb(43026)) + StringLookup.itb(44030);
            var size = graphics.MeasureString(text, font);
            if (axisOnRight)
            {
                graphics.DrawString(text, font, brush, x + 5, y - size.Height / 2);
            }
            else
            {
                graphics.DrawString(text, font, brush, x - 5 - size.Width, y - size.Height / 2);
            }
        }
    }

    /// <summary>
    /// Draws the back-face amplitude axis with up to two label columns: acceleration next to the
    /// axis, velocity further out. It also draws channel legend circles above the axis and zero
    /// markers, and sets the rectangles used for amplitude dragging.
    /// </summary>
    private void DrawAmplitudeAxes(Pen pen, Pen gridPen, Brush brush, Graphics graphics, Font font, Point backTopLeft, Point frontTopLeft, bool axisOnRight,
        RangeD accelRange, RangeD? velocRange, IEnumerable<IVibrationAnalyserAllChannelResults>? results)
    {
        if (results is null) return;

        var units = results.Select(r => r.UnitBase);
        // These units also decide the thresholds used by amplitude dragging in OnMouseMove.
        _accelerationUnit = units.FirstOrDefault(u => AccelerationUnitConverter.IsAcceleration(u));
        _velocityUnit = units.FirstOrDefault(u => !AccelerationUnitConverter.IsAcceleration(u));

        var top = _graphArea.Top;
        var bottom = top + _frontSize.Height;
        var frontTop = _graphArea.Bottom - _frontSize.Height;
        var frontBottom = _graphArea.Bottom;
        var right = backTopLeft.X + _frontSize.Width;
        var left = backTopLeft.X;
        var axisX = axisOnRight ? right : left;
        var frontX = axisOnRight ? frontTopLeft.X : frontTopLeft.X + _frontSize.Width;
        var gridX = axisOnRight ? left : right;
        var labelX = axisOnRight ? axisX + 5 : axisX - 5;
        var circleX = axisOnRight ? axisX + 5 : axisX - 5;

        graphics.DrawLine(gridPen, frontX, frontBottom, frontX, frontTop);
        graphics.DrawLine(pen, axisX, bottom, axisX, top);
        graphics.DrawLine(gridPen, gridX, bottom, gridX, top);

        var labels = new List<AxisLabel>();
        for (var i = 0; i <= 5; i++)
        {
            // Level 0 is the face bottom and level 5 the top; with a top of 30 and a height of
            // 226, level 1 is 30 + 226 − 45 = 211 (integer division).
            var lineY = top + _frontSize.Height - i * _frontSize.Height / 5;
            graphics.DrawLine(gridPen, gridX, lineY, axisOnRight ? axisX - 1 : axisX + 1, lineY);
            // The diagonal grid line runs to the front face, lowered by the graph height minus the
            // face height, the vertical gap between the faces.
            graphics.DrawLine(gridPen, gridX, lineY, frontX, lineY - _frontSize.Height + _graphArea.Height);
            // The baseline gets grid lines but no tick or labels.
            if (i == 0) continue;

            graphics.DrawLine(pen, axisX, lineY, axisX + (axisOnRight ? 4 : -4), lineY);
            var velocLabelX = circleX;
            if (HasValidRangeAndUnit(accelRange, _accelerationUnit))
            {
                // For a range of 0..1, level 1 reads 0.2 and level 5 reads 1.
                var value = i * accelRange.Length / 5 + accelRange.Low;
                var text = NumericFormatter.FormatValue(_accelerationUnit!.Create(value));
                var size = graphics.MeasureString(text, font);
                var textY = lineY - size.Height / 2;
                var textX = axisOnRight ? labelX : labelX - (int)size.Width;
                labels.Add(new AxisLabel(new Point(textX, (int)textY), text, true, size));
                // The velocity label starts past this acceleration label, on the side away from
                // the axis.
                velocLabelX += axisOnRight ? (int)size.Width : -(int)size.Width;
            }

            if (HasValidRangeAndUnit(velocRange, _velocityUnit))
            {
                var value = i * velocRange!.Length / 5 + velocRange.Low;
                var text = NumericFormatter.FormatValue(_velocityUnit!.Create(value));
                var size = graphics.MeasureString(text, font);
                var textY = lineY - size.Height / 2;
                velocLabelX = axisOnRight ? velocLabelX : velocLabelX - (int)size.Width;
                labels.Add(new AxisLabel(new Point(velocLabelX, (int)textY), text, false, size));
            }
        }

        var accelLabelsLeft = 0;
        var velocLabelsLeft = 0;
        var velocLabelsRight = 0;
        if (labels.Any(l => l.Highlight))
        {
            // The outer edges of each label column decide where the legend circles and drag
            // rectangles go.
            accelLabelsLeft = labels.Where(l => l.Highlight).Min(l => l.Position.X);
        }
        if (labels.Any(l => !l.Highlight))
        {
            velocLabelsLeft = labels.Where(l => !l.Highlight).Min(l => l.Position.X);
            velocLabelsRight = labels.Where(l => !l.Highlight).Max(l => l.Position.X);
        }

        var accelX = axisOnRight ? labelX : accelLabelsLeft;
        var velocX = axisOnRight ? velocLabelsRight : velocLabelsLeft;

        var circles = new List<Tuple<RectangleF, Color, bool>>();
        var circleSize = new SizeF(8, 8);
        foreach (var result in results.ToArray())
        {
            var color = ColoredGraphLineStyles.GetLineStyle(result.ChannelIndex).Color;
            var isAcceleration = AccelerationUnitConverter.IsAcceleration(result.UnitBase);
            // Counting earlier circles of the same kind spaces each group at 10 px per circle.
            var count = circles.Count(c => c.Item3 == isAcceleration);
            var x = (isAcceleration ? accelX : velocX) + count * 10;
            var location = new PointF(x, top - 15);
            circles.Add(new Tuple<RectangleF, Color, bool>(new RectangleF(location, circleSize), color, isAcceleration));
        }

        var accelCirclesWidth = circles.Where(c => c.Item3).Sum(c => c.Item1.Width);
        // With the axis on the right, velocity circles must start past the acceleration circles;
        // if they would overlap, the whole velocity group is moved to that start.
        var velocCirclesStart = circleX + (int)accelCirclesWidth + 5;
        if (axisOnRight && velocX < velocCirclesStart)
        {
            var velocCircles = circles.Where(c => !c.Item3).ToList();
            var shifted = new List<Tuple<RectangleF, Color, bool>>();
            foreach (var circle in velocCircles)
            {
                var shift = velocCirclesStart - circle.Item1.X;
                var moved = new RectangleF(new PointF(circle.Item1.X + shift, circle.Item1.Y), circle.Item1.Size);
                shifted.Add(new Tuple<RectangleF, Color, bool>(moved, circle.Item2, circle.Item3));
            }
            circles.RemoveAll(c => !c.Item3);
            circles.AddRange(shifted);
            velocX = velocCirclesStart;
        }

        foreach (var label in labels)
        {
            // Velocity labels are all drawn at velocX, so the column stays aligned after any
            // shift; acceleration labels keep their own x.
            var location = new PointF(label.Highlight ? label.Position.X : velocX, label.Position.Y);
            graphics.DrawString(label.Text, font, brush, location);
        }

        // The legend circles appear only when both an acceleration and a velocity scale are
        // present.
        if (HasValidRangeAndUnit(accelRange, _accelerationUnit) && HasValidRangeAndUnit(velocRange, _velocityUnit))
        {
            foreach (var circle in circles)
            {
                using var circleBrush = new SolidBrush(circle.Item2);
                graphics.FillEllipse(circleBrush, circle.Item1);
            }
        }

        var height = Math.Abs(top - bottom);
        // Each drag rectangle spans the full axis height and is as wide as its widest label; with
        // no labels it is empty, so OnMouseDown cannot start that drag.
        _accelUnitsRectangle = labels.Any(l => l.Highlight)
            ? new RectangleF(accelX, top, labels.Where(l => l.Highlight).Select(l => l.Size.Width).Max(), height)
            : RectangleF.Empty;
        _velocUnitsRectangle = labels.Any(l => !l.Highlight)
            ? new RectangleF(velocX, top, labels.Where(l => !l.Highlight).Select(l => l.Size.Width).Max(), height)
            : RectangleF.Empty;

        using var zeroPen = new Pen(Color.Black);
        if (HasValidRangeAndUnit(accelRange, _accelerationUnit))
        {
            var accelLabelBounds = labels.Where(l => l.Highlight).Select(l => new RectangleF(l.Position, l.Size));
            // The y coordinate of amplitude 0; for a range of −0.5..1.5 (length 2), a height of
            // 226 and a top of 30, it is 30 + 226 − 0.25×226 = 199.5.
            var zeroY = (float)(top + _frontSize.Height - (-accelRange.Low) / accelRange.Length * _frontSize.Height);
            var zeroLine = new RectangleF(new PointF(labelX, zeroY), new SizeF(_accelUnitsRectangle.Width / 2, 0));
            // The half-width zero mark is drawn only where it would not cross a label.
            if (!accelLabelBounds.Any(b => b.IntersectsWith(zeroLine)))
            {
                if (axisOnRight)
                {
                    graphics.DrawLine(zeroPen, new PointF(labelX, zeroY), new PointF(labelX + _accelUnitsRectangle.Width / 2, zeroY));
                }
                else
                {
                    graphics.DrawLine(zeroPen, new PointF(labelX, zeroY), new PointF(labelX - _accelUnitsRectangle.Width / 2, zeroY));
                }
            }
        }

        if (HasValidRangeAndUnit(velocRange, _velocityUnit))
        {
            var velocLabelBounds = labels.Where(l => !l.Highlight).Select(l => new RectangleF(l.Position, l.Size));
            var zeroY = (float)(top + _frontSize.Height - (-velocRange!.Low) / velocRange.Length * _frontSize.Height);
            // The right edge of the leftmost velocity label anchors the zero mark when the axis is
            // on the left.
            var firstLabelRight = labels.Where(l => !l.Highlight).OrderBy(l => l.Position.X).Select(l => l.Position.X + l.Size.Width).FirstOrDefault();
            var start = axisOnRight ? new PointF(velocLabelsRight, zeroY) : new PointF(firstLabelRight, zeroY);
            var zeroLine = new RectangleF(start, new SizeF(_velocUnitsRectangle.Width / 2, 0));
            if (!velocLabelBounds.Any(b => b.IntersectsWith(zeroLine)))
            {
                if (axisOnRight)
                {
                    graphics.DrawLine(zeroPen, start, new PointF(velocLabelsRight + _velocUnitsRectangle.Width / 2, zeroY));
                    return;
                }
                graphics.DrawLine(zeroPen, start, new PointF(firstLabelRight - _velocUnitsRectangle.Width / 2, zeroY));
            }
        }
    }

    /// <summary>
    /// A marker label under the pointer shows its tooltip and wins; otherwise the cursor shape
    /// shows which drag a press would start, in the same order OnMouseDown checks.
    /// </summary>
    private void UpdateHover(Point location)
    {
        foreach (var pair in GetVibrationsRectangles())
        {
            if (!pair.Value.Contains(location)) continue;
            Cursor = Cursors.Help;
            // The tooltip opens one cursor height below the pointer so the cursor does not cover
            // it.
            _toolTip.Show(pair.Key.ToolTipHeader, pair.Key.ToolTipText, this, new Point(location.X, location.Y + Cursor.Size.Height));
            return;
        }

        _toolTip.Hide();
        if (_accelUnitsRectangle.Contains(location) || _velocUnitsRectangle.Contains(location))
        {
            Cursor = Cursors.SizeNS;
            return;
        }
        if (_frequencyAxisRectangle.Contains(location))
        {
            Cursor = Cursors.SizeWE;
            return;
        }
        if (_graphArea.Contains(location))
        {
            Cursor = Velbebex.Windows.Forms.Cursors.VelbebexCursors.HandOpen;
            return;
        }
        Cursor = Cursors.Default;
    }

    /// <summary>
    /// Releases the designer container and the tooltip, which this control creates itself.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            components?.Dispose();
            _toolTip?.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Double buffering keeps the bitmap copy in OnPaint from flickering.
    /// </summary>
    private void InitializeComponent()
    {
        SuspendLayout();
        AutoScaleDimensions = new SizeF(8F, 16F);
        AutoScaleMode = AutoScaleMode.Font;
        BackColor = Color.White;
        DoubleBuffered = true;
        Margin = new Padding(4, 4, 4, 4);
        Name = StringLookup.itb(43548);
        Size = new Size(800, 400);
        ResumeLayout(false);
    }

    /// <summary>
    /// Only checks for null; a range of zero length still counts as valid.
    /// </summary>
    internal static bool HasValidRangeAndUnit(RangeD? range, SIUnitBase? unit) => range is not null && unit is not null;

    /// <summary>
    /// Uses default struct equality, so two slices share a cache entry when the channel and the
    /// DataRange values compare equal.
    /// </summary>
    private readonly struct CurveCacheKey
    {
        public readonly int ChannelIndex;
        public readonly NumericRange<double> DataRange;

        public CurveCacheKey(int channelIndex, NumericRange<double> dataRange)
        {
            ChannelIndex = channelIndex;
            DataRange = dataRange;
        }
    }

    /// <summary>
    /// Highlight is true for acceleration labels and false for velocity labels; Size is the
    /// measured text size used for layout and hit areas.
    /// </summary>
    private record AxisLabel(Point Position, string Text, bool Highlight, SizeF Size);

    /// <summary>
    /// Receives this control as the sender and the vibration whose label was clicked.
    /// </summary>
    public delegate void VibrationSelectedHandler(Control sender, Vibration vibration);
}
