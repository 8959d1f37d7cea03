/*
 * Shows a time-domain graph for one custom OBD-II PID and lets the user drag on the Y-axis strip
 * to rescale the first channel's vertical range. The constructor derives an outer and an inner
 * bound from the PID's minimum and maximum values, and SetFirstChannelRange checks every range it
 * writes against them. A mouse down inside the Y-axis strip stores the start point and a copy of
 * the current range, then captures the mouse. Mouse move and mouse up turn the drag distance into
 * a new range and raise UserAdjustedYScale only when the channel's range actually changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Automotive.OBD.Commands;
using Velbebex.Windows.Forms;
using BrivaVik.Controls;
using BrivaVik.Ranges;
using Cursors = Velbebex.Windows.Forms.Cursors.VelbebexCursors;
namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Panels.TimeDomain; 

public class ObdiiTimeDomainSubGraph : SignalViewGearChange, IYAxisScale
{
    /// <summary>
    /// Holds a value only from a mouse down in the Y-axis strip (with a channel present) until the
    /// next mouse up, so HasValue means a drag is active.
    /// </summary>
    private Point? zoomDragStart;
    /// <summary>
    /// Range at drag start; both drag pixels are converted with this range, so each move is
    /// measured from the original scale, not the already-adjusted one.
    /// </summary>
    private RangeD zoomPreviousRange;
    // Backing field for the event handler
    private EventHandler? userAdjustedYScale;
    private ObdiiCustom pid;
    private int index;
    private RangeD maximumRange;
    private RangeD minimumRange;

    public ObdiiTimeDomainSubGraph(ObdiiCustom pid)
    {
        ObdiiCustomPid = pid;
        Index = ConstantProvider.ith(4) + pid.Pid;
        // Must run before any SetFirstChannelRange call, which reads both ranges.
        DetermineMaximumAndMinimumRanges();
    }

    public event EventHandler? UserAdjustedYScale
    {
        // Compare-and-swap loop retries when another thread replaced the delegate between the read
        // and the exchange, so no concurrent add or remove is lost.
        add
        {
            EventHandler? oldHandler;
            EventHandler? newHandler;

            do
            {
                oldHandler = userAdjustedYScale;
                newHandler = (EventHandler?)Delegate.Combine(oldHandler, value);
            }
            while (Interlocked.CompareExchange(ref userAdjustedYScale, newHandler, oldHandler) != oldHandler);
        }

        remove
        {
            EventHandler? oldHandler;
            EventHandler? newHandler;

            do
            {
                oldHandler = userAdjustedYScale;
                newHandler = (EventHandler?)Delegate.Remove(oldHandler, value);
            }
            while (Interlocked.CompareExchange(ref userAdjustedYScale, newHandler, oldHandler) != oldHandler);
        }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public ObdiiCustom ObdiiCustomPid
    {
        get => pid;
        private set => pid = value;
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int Index
    {
        get => index;
        private set => index = value;
    }

    public Rectangle YAxisRectangle
    {
        // Rectangle takes x, y, width and height: this strip starts at x 0 and the channel's top
        // edge, is as wide as the channel area's left offset, and its height argument is the
        // channel's Bottom coordinate.
        get { return new Rectangle(0, channelRectangle.Top, channelRectangle.Left, channelRectangle.Bottom); }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public RangeD MaximumRange
    {
        get => maximumRange;
        private set => maximumRange = value;
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public RangeD MinimumRange
    {
        get => minimumRange;
        private set => minimumRange = value;
    }

    public void DetermineMaximumAndMinimumRanges()
    {
        double pad;
        var range = new RangeD(ObdiiCustomPid.GetMinValue(), ObdiiCustomPid.GetMaxValue());

        // Example: min 20, max 120 gives pad 50 and maximum -30..170, with minimum 14..84; min 0,
        // max 100 gives maximum -50..150 and minimum -50..50.
        pad = Math.Round(range.Length * 0.5);
        MaximumRange = new RangeD(range.Low - pad, range.High + pad);

        if (range.Low != 0.0)
        {
            MinimumRange = new RangeD(Math.Round(range.Low * 0.7), Math.Round(range.High * 0.7));
        }
        else
        {
            MinimumRange = new RangeD(range.Low - pad, pad);
        }
    }

    public RangeD GetFirstChannelRange()
    {
        if (Channel.Count <= 0)
        {
            return null;
        }

        // Clone the range so we don't have a reference to the real Y range.
        return new RangeD(Channel[0].RangeY);
    }

    public RangeD SetFirstChannelRange(RangeD range)
    {
        if (Channel.Count <= 0)
        {
            return null;
        }

        // An offending range is replaced whole, not clamped per end; the minimum check runs
        // second, so a range failing both ends becomes MinimumRange.
        if (range.Low < MaximumRange.Low || range.High > MaximumRange.High)
        {
            range = new RangeD(MaximumRange);
        }

        if (range.Low > MinimumRange.Low || range.High < MinimumRange.High)
        {
            range = new RangeD(MinimumRange);
        }

        // The channel keeps this exact instance, either the caller's object or the fresh copy.
        Channel[0].RangeY = range;

        return range;
    }

    protected override void OnMouseDown(MouseEventArgs args)
    {
        base.OnMouseDown(args);
        Point p;
        bool inYAxisRectangle;
        Rectangle r;

        // The do/while(false) lets break skip the drag setup while the cursor update below still
        // runs.
        do
        {
            r = YAxisRectangle;
            p = args.Location;
            inYAxisRectangle = r.Contains(p);

            if (!inYAxisRectangle)
            {
                break;
            }

            if (!TryGetFirstChannelRange(out var range))
            {
                break;
            }

            zoomPreviousRange = range;
            zoomDragStart = p;
            Capture = true;
        } while (false);

        UpdateMouseCursor(zoomDragStart.HasValue, inYAxisRectangle);
    }

    protected override void OnMouseUp(MouseEventArgs args)
    {
        base.OnMouseUp(args);
        if (zoomDragStart.HasValue)
        {
            // Applies the release position once more before the drag state is cleared.
            SetMouseScroll(args.Location);
            Capture = false;
            zoomDragStart = null;
        }

        var r = YAxisRectangle;

        UpdateMouseCursor(zoomDragStart.HasValue, r.Contains(args.Location));
    }

    protected override void OnMouseMove(MouseEventArgs args)
    {
        base.OnMouseMove(args);
        var isDragging = zoomDragStart.HasValue;
        if (isDragging)
        {
            SetMouseScroll(args.Location);
        }

        UpdateMouseCursor(isDragging, YAxisRectangle.Contains(args.Location));
    }

    protected virtual void OnUserAdjustedYScale()
    {
        // The local copy keeps a concurrent remove from nulling the delegate between the check and
        // the call.
        var handler = userAdjustedYScale;

        if (handler is null)
        {
            return;
        }

        handler(this, EventArgs.Empty);
    }

    private void UpdateMouseCursor(bool isDragging, bool isInYAxisRectangle)
    {
        if (isInYAxisRectangle)
        {
            if (isDragging)
            {
                Cursor = Cursors.HandOpen;
                return;
            }

            Cursor = System.Windows.Forms.Cursors.SizeNS;
            return;
        }

        Cursor = System.Windows.Forms.Cursors.Default;
    }

    private void SetMouseScroll(Point p)
    {
        double currentYValue;
        double startYValue;
        RangeD r, range = null;

        if (Channel.Count <= 0 || !zoomDragStart.HasValue || zoomPreviousRange is null)
        {
            return;
        }

        Point start = zoomDragStart.Value;
        Rectangle bounds = channelRectangle;

        // Example: bounds height 200, bottom 250, range 0..100 gives 0.5 units per pixel; dragging
        // from Y 150 to Y 110 maps 50 to 70, so dif is -20 and High becomes 80.
        startYValue = YAxisScale.ComputeValueFromPixel(start.Y, bounds, zoomPreviousRange);
        currentYValue = YAxisScale.ComputeValueFromPixel(p.Y, bounds, zoomPreviousRange);

        double dif;

        // A negative start value flips the sign, so the same drag direction has the opposite
        // effect below zero.
        if (startYValue < 0.0)
        {
            dif = currentYValue - startYValue;
        }
        else
        {
            dif = startYValue - currentYValue;
        }

        // Low never rises above 0 and High never falls below 0; for a PID whose minimum is zero,
        // Low is fixed to MinimumRange.Low.
        var lowAdjusted = ObdiiCustomPid.GetMinValue() == 0.0 ? MinimumRange.Low : Math.Min(0.0, zoomPreviousRange.Low - dif);
        var highAdjusted = Math.Max(0.0, zoomPreviousRange.High + dif);
        r = new RangeD(lowAdjusted, highAdjusted);

        // Snapshot taken before the write, so the comparison below detects a real change.
        range = GetFirstChannelRange();

        var range2 = SetFirstChannelRange(r);

        if (range2 is not null)
        {
            if (range is null || range.Low != range2.Low || range.High != range2.High)
            {
                OnUserAdjustedYScale();
            }
        }
    }

    private bool TryGetFirstChannelRange(out RangeD range)
    {
        range = new RangeD();
        if (Channel.Count <= 0)
        {
            return false;
        }

        ISignalViewChannel signalViewChannel = Channel[0];
        // Clone so that later changes to the channel's range object cannot shift the drag
        // baseline.
        range = signalViewChannel.RangeY.Clone();
        return true;
    }
}
