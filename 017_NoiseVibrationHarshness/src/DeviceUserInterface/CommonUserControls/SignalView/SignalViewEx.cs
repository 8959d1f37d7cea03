using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze;
using Velbebex.Automotive.DSP;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using Cursors = System.Windows.Forms.Cursors;


/// <summary>
/// This class inherits RecordAndAnalyze.SignalViewGearChange and adds user adjustable
/// amplitude scaling.
/// </summary>
internal sealed class YAxisRangeControl : SignalViewGearChange, IYAxisScale
{
    #region Members

    /// <summary>
    /// When a range adjustment is starting, this is the X,Y mouse coordinates where the mouse cursor was.
    /// Once the adjustment is started, this field will be != null. This will be set to null on mouse up.
    /// </summary>
    private Point? _rangeAdjustmentMouseStartPosition;

    /// <summary>
    /// When a range adjustment is starting, this is the first channel's RangeY.
    /// Once the adjustment is started, this field will be != null.
    /// </summary>
    private RangeD _rangeAdjustmentYRangeStart;

    /// <summary>
    /// Handlers that will be called when the user adjusts the
    /// Y range in other words changes the amplitude of the trace.
    /// </summary>
    private EventHandler _userAmplitudeChanged;

    private readonly bool _isAccelerometer;
    private RangeD _maximumRange;

    /// <summary>
    /// The index given at construction.
    /// </summary>
    private readonly int _indexInGroup;

    /// <summary>
    /// Backing field for MinimumRange.
    /// </summary>
    private RangeD _minimumRange;

    #endregion

    #region Constructors

    public YAxisRangeControl(int index, bool isAccelerometer)
    {
        _isAccelerometer = isAccelerometer;
        // The fields are assigned directly, so no clamping happens at construction.
        _maximumRange = new RangeD(ConstantProvider.itk(67), ConstantProvider.itk(66));
        _indexInGroup = index;
        _minimumRange = new RangeD(ConstantProvider.itk(1), ConstantProvider.itk(1));
    }

    #endregion

    #region IYAxisScale Members

    /// <summary>
    /// Adds a handler that will be called when the user adjusts the
    /// Y range in other words changes the amplitude of the trace.
    /// </summary>
    public void AddUserAdjustedHandler(EventHandler handler)
    {
        EventHandler current = _userAmplitudeChanged;
        EventHandler previous;
        do
        {
            previous = current;
            var combined = (EventHandler)Delegate.Combine(previous, handler);
            // If another thread changed the field after it was read, the exchange fails and the
            // loop retries with the newer list, so no handler is lost.
            current = Interlocked.CompareExchange(ref _userAmplitudeChanged, combined, previous);
        }
        while (current != previous);
    }

    /// <summary>
    /// Removes a handler added with AddUserAdjustedHandler.
    /// </summary>
    public void RemoveUserAdjustedHandler(EventHandler handler)
    {
        EventHandler current = _userAmplitudeChanged;
        EventHandler previous;
        do
        {
            previous = current;
            // Removing a handler that was never added leaves the list as it was, and the loop
            // still ends.
            var reduced = (EventHandler)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange(ref _userAmplitudeChanged, reduced, previous);
        }
        while (current != previous);
    }

    /// <summary>
    /// Returns the flag given at construction.
    /// </summary>
    public bool IsBipolar()
    {
        return _isAccelerometer;
    }

    /// <summary>
    /// Rectangle for the y-axis area.
    /// </summary>
    public Rectangle YAxisRectangle
    {
        get { return new Rectangle(0, channelRectangle.Top, channelRectangle.Left, channelRectangle.Bottom); }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public RangeD MaximumRange
    {
        get { return _maximumRange; }
        private set
        {
            // Changing a bound immediately re-clamps the first channel's current range.
            _maximumRange = value;
            MakeAmplitudeRangeDFitWithinBoundaries();
        }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int Index
    {
        get { return _indexInGroup; }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public RangeD MinimumRange
    {
        get { return _minimumRange; }
        private set
        {
            // Same as MaximumRange: the channel range is re-clamped against the new bound.
            _minimumRange = value;
            MakeAmplitudeRangeDFitWithinBoundaries();
        }
    }

    /// <summary>
    ///   Tests to see if the channel is empty. Returns false if not empty, true otherwise.
    /// </summary>
    /// <returns></returns>
    public bool IsFirstChannelEmpty()
    {
        return Channel.Count <= 0 || Channel[0].Signal == null;
    }

    public void ApplyDefaultRanges()
    {
        // Nothing changes unless the first channel holds a SignalS.
        if (Channel.Count <= 0) return;
        var signal = Channel[0].Signal as SignalS;
        if (signal == null) return;

        var isGForce = signal.UnitY == GForceBase.Instance;
        var isSiAcceleration = signal.UnitY == SiAccelerationBase.Instance;
        var isAccelerometer = isGForce || isSiAcceleration;

        var upperBoundaryMetersSeconds = isSiAcceleration ? ConstantProvider.itk(80) : ConstantProvider.itk(71);
        var lowerBoundaryMetersSeconds = isSiAcceleration ? ConstantProvider.itk(45) : ConstantProvider.itk(81);

        // In bipolar mode the lower edge is a constant; otherwise it mirrors the upper boundary.
        var tmpUpperBound = IsBipolar() ? ConstantProvider.itk(1) : -upperBoundaryMetersSeconds;

        // MaximumRange is set before MinimumRange, and each assignment clamps the channel range in
        // turn.
        MaximumRange = isAccelerometer
                           ? new RangeD(
                                tmpUpperBound,
                                upperBoundaryMetersSeconds)
                           : new RangeD(ConstantProvider.itk(30), ConstantProvider.itk(31));

        var lowerRange =
            (IsBipolar() ? ConstantProvider.itk(1) : -lowerBoundaryMetersSeconds);
        MinimumRange = isAccelerometer ? new RangeD(
            lowerRange,
            lowerBoundaryMetersSeconds)
                           : new RangeD(
                                ConstantProvider.itk(82),
                                ConstantProvider.itk(83));
    }

    /// <summary>
    /// Sets the range of the first channel in the Y axis.
    /// </summary>
    public RangeD SetFirstChannelRange(RangeD range)
    {
        // Null means no channel was set. Otherwise this returns the range actually applied.
        if (Channel.Count <= 0)
            return null;

        // The maximum is checked first and the minimum last, so the minimum wins when both apply.
        // A range that breaks a bound on either side is replaced whole by that bound, not clipped
        // edge by edge.
        if (range.Low < _maximumRange.Low || range.High > _maximumRange.High)
            range = new RangeD(_maximumRange);

        if (range.Low > _minimumRange.Low || range.High < _minimumRange.High)
            range = new RangeD(_minimumRange);

        Channel[0].RangeY = range;

        return range;
    }

    /// <summary>
    /// Returns the range of the first channel in the Y axis.
    /// </summary>
    public RangeD GetFirstChannelRange()
    {
        if (Channel.Count <= 0)
            return null;

        // This returns a new instance, not the channel's own object.
        return new RangeD(Channel[0].RangeY);
    }

    #endregion

    #region Overrides

    protected override void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);

        // Get the YAxisRectangle before proceeding
        var rcYAxis = YAxisRectangle;

        // Get the mouse position
        var p = e.Location;
        var isInRange = rcYAxis.Contains(p);

        // A press on the axis with no signal returns before capture and before the cursor update.
        if (isInRange&&IsFirstChannelEmpty()) return;

        if (isInRange)
        {
            // Update our RangeY values as they may have been effected by a GearChange percentage
            ApplyDefaultRanges();

            // Save the starting position of the RangeAdjustment as well as the YRange
            RangeD rg;
            // The defaults are applied first so the saved start range already respects the new
            // bounds.
            if (TryGetFirstChannelRange(out rg))
            {
                // Save the mouse start position
                _rangeAdjustmentMouseStartPosition = p;

                // Save the starting first channel's YRange
                _rangeAdjustmentYRangeStart = rg.Clone();

                // Capture the mouse
                Capture = true;
            }
        }

        // Update the mouse cursor
        UpdateCursor(_rangeAdjustmentMouseStartPosition != null, isInRange);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        base.OnMouseUp(e);

        if (_rangeAdjustmentMouseStartPosition != null)
        {
            var rcYAxis = YAxisRectangle;

            // End the vertical adjustment (if any)
            if (rcYAxis.Contains(e.Location))
                OnAmplitudeAdjusted(e.Location);

            // Release the mouse cursor capture
            Capture = false;

            // Reset the range adjustment start value
            _rangeAdjustmentMouseStartPosition = null;
        }

        // Update the mouse cursor
        UpdateCursor(_rangeAdjustmentMouseStartPosition != null, YAxisRectangle.Contains(e.Location));
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);

        // Are we in an adjustment?
        var isAdjusting = _rangeAdjustmentMouseStartPosition != null;
        // The mouse is captured, so moves outside the axis keep adjusting until the button is
        // released.
        if (isAdjusting)
            OnAmplitudeAdjusted(e.Location);

        UpdateCursor(isAdjusting, YAxisRectangle.Contains(e.Location));
    }

    #endregion

    #region Event Raisers

    protected void OnUserAdjustedYScale()
    {
        // The local copy keeps a removal made after the null check from nulling the delegate that
        // is invoked.
        var checker = _userAmplitudeChanged;
        if (checker == null) return;
        checker(this, EventArgs.Empty);
    }

    #endregion

    #region Private Helpers


    /// <summary>
    /// Makes the amplitude range of the first channel fit within our maximum and minimum ranges.
    /// </summary>
    private void MakeAmplitudeRangeDFitWithinBoundaries()
    {
        var amplitudeRange = GetFirstChannelRange();
        if (amplitudeRange == null)
            return;

        SetFirstChannelRange(amplitudeRange);
    }

    /// <summary>
    /// Gets the range on the first channel if there is one. On failure returns false.
    /// </summary>
    private bool TryGetFirstChannelRange(out RangeD range)
    {
        // The out parameter must be assigned before the early return.
        range = new RangeD();

        if (Channel.Count <= 0)
            return false;

        var channel = this.Channel[0];
        range = channel.RangeY;

        return true;
    }

    /// <summary>
    /// Updates the mouse cursor based on the current state.
    /// </summary>
    private void UpdateCursor(bool isAmplitudePanning, bool isInYAxis)
    {
        if (!isInYAxis)
        {
            this.Cursor = Cursors.Default;
        }
        else
        {
            // An open hand shows during a drag, and a vertical resize cursor shows while hovering
            // the axis.
            if (isAmplitudePanning)
            {
                this.Cursor = Velbebex.Windows.Forms.Cursors.VelbebexCursors.HandOpen;
            }
            else
            {
                this.Cursor = Cursors.SizeNS;
            }
        }
    }

    /// <summary>
    /// Called when the user is adjusting the amplitude of the channels on screen.
    /// </summary>
    private void OnAmplitudeAdjusted(Point newMouseLocation)
    {
        // Bail early if we're not adjusting the amplitude
        if (this.Channel.Count <= 0 || _rangeAdjustmentMouseStartPosition == null || _rangeAdjustmentYRangeStart == null)
            return;

        // Get a handle to the mouse position.
        var mousePosition = _rangeAdjustmentMouseStartPosition.Value;

        // Get a handle to the range we're adjusting.
        var initialYRange = _rangeAdjustmentYRangeStart;

        // Convert the mouse positions into y-axis values
        var startY = YAxisScale.ComputeValueFromPixel(mousePosition.Y, this.channelRectangle, _rangeAdjustmentYRangeStart);
        // Both points are converted against the range saved at mouse down, not the channel's
        // current one. The difference is therefore measured on a fixed scale while the channel
        // range keeps changing during the drag.
        var currentY = YAxisScale.ComputeValueFromPixel(newMouseLocation.Y, this.channelRectangle, _rangeAdjustmentYRangeStart);

        double yDifference;
        // The sign of the difference depends on which side of itk(1) the press started.
        if (startY < ConstantProvider.itk(1))
            yDifference = currentY - startY;
        else
            yDifference = startY - currentY;

        // Low is never above itk(1) and high never below it, so the new range always spans that
        // value. When IsBipolar() is true the low edge stays fixed and only the high edge moves.
        var low = (IsBipolar() ? ConstantProvider.itk(1) : Math.Min(ConstantProvider.itk(1), (initialYRange.Low - yDifference)));
        var high = Math.Max(ConstantProvider.itk(1), initialYRange.High + yDifference);
        var newRange = new RangeD(low, high);

        // Set first channel range
        var prevRange = this.GetFirstChannelRange();
        var previousChangedRange = this.SetFirstChannelRange(newRange);
        // The event is raised only when the applied range differs from the previous one. A drag
        // that clamps to the same bounds raises nothing.
        if (previousChangedRange != null && (prevRange == null || prevRange.Low != previousChangedRange.Low || prevRange.High != previousChangedRange.High))
            this.OnUserAdjustedYScale();
    }

    #endregion
}

internal sealed class BoolValueEventArgs : EventArgs
{
    private readonly bool _isAdjusting;

    public BoolValueEventArgs(bool isAdjusting)
    {
        _isAdjusting = isAdjusting;
    }

    public bool GetFlag()
    {
        return _isAdjusting;
    }
}
