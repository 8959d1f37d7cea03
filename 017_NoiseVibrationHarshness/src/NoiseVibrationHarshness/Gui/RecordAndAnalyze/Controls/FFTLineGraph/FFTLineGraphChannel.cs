/*
 * Holds the per-channel state of an FFT line graph: the spectrum signal, its line style and brush,
 * the axis units, a y range with a zoom stack on top of it, and cached screen points for the line.
 * RangeY returns the top of the zoom stack while any zoom is pushed. Otherwise it returns the base
 * range, so pushing and popping zooms never alter the base. The cached points are dropped in two
 * steps: MarkSignalLinePointsAsOutdated only sets a flag, and ClearSignalLinePointsIfOutdated
 * later sets SignalLinePoints to null and clears the flag.
 */
using System.Collections.Generic;
using System.Drawing;
using MelnoZa.Common.Controls;
using Velbebex.Automotive.DSP;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls.FFTLineGraph;

public class FftLineGraphChannel
{
    /// <summary>
    /// Zoom ranges with the most recent on top; while the stack is non-empty, its top replaces
    /// rangeY as the value of RangeY.
    /// </summary>
    private readonly Stack<RangeD> zoomYRangeStack;
    private UnitBase xAxisUnits;
    private SIUnitBase yAxisUnits;

    private readonly GraphLineStyle graphLineStyle;
    private SignalF data;
    private readonly Brush brush;
    private RangeD rangeY;
    private readonly RealTimeFrequencyMarkers realTimeFrequencyMarkers;
    private Rectangle clickableRectangle;
    private bool active;
    private PointF[] signalLinePoints;
    /// <summary>
    /// Set only by MarkSignalLinePointsAsOutdated and reset only by
    /// ClearSignalLinePointsIfOutdated.
    /// </summary>
    private bool signalLinePointsAreOutdated;

    private readonly string name;

    private readonly bool readOnly;

    public FftLineGraphChannel(GraphLineStyle graphLineStyle)
    {
        zoomYRangeStack = new Stack<RangeD>();
        xAxisUnits = FrequencyBase.Instance;
        yAxisUnits = GForceBase.Instance;
        this.graphLineStyle = graphLineStyle;
        brush = new SolidBrush(graphLineStyle.Color);
        // Default base y range of 1 to 16, used until RangeY is assigned or a zoom is pushed.
        rangeY = new RangeD(1, 16);
        realTimeFrequencyMarkers = new RealTimeFrequencyMarkers();
        // After this constructor alone, Data is null and Active is false, so Length reports 0 and
        // Range falls back to 1..1.
        name = string.Empty;
    }

    public FftLineGraphChannel(GraphLineStyle graphLineStyle,
        SignalF data,
        string name,
        bool readOnly = false
    )
        : this(graphLineStyle)
    {
        // Assigning through the property already sets Active; readOnly can only be set here
        // because the field is readonly.
        Data = data;
        this.name = name;
        this.readOnly = readOnly;
        Active = true;
    }

    public UnitBase XAxisUnits
    {
        get => xAxisUnits;
        set => xAxisUnits = value;
    }

    public SIUnitBase YAxisUnits
    {
        get => yAxisUnits;
        set => yAxisUnits = value;
    }

    public GraphLineStyle GraphLineStyle => graphLineStyle;

    public SignalF Data
    {
        get => data;
        set
        {
            // Any assignment re-activates the channel, including an assignment of null.
            Active = true;
            data = value;
        }
    }

    /// <summary>
    /// Gives 0 when Data is null, through the null-conditional and the ?? fallback.
    /// </summary>
    public int Length => ((Signal) Data)?.Length ?? 0;

    public Brush Brush => brush;

    /// <summary>
    /// With no data, the x range is the single point 1..1.
    /// </summary>
    public RangeD Range => Data != null ? ((Signal) Data).RangeX : new RangeD(1, 1);

    public RangeD RangeY
    {
        get => zoomYRangeStack.Count != 0 ? PeekZoomYRange() : rangeY;
        // Writes the base range even while a zoom is pushed, so a new value only shows once the
        // stack has been popped empty.
        set => rangeY = value;
    }

    /// <summary>
    /// Data must be non-null here; unlike Range and Length, this property has no fallback.
    /// </summary>
    public RangeD SignalRangeY => ((Signal) Data).RangeY;

    public RealTimeFrequencyMarkers RealTimeFrequencyMarkers => realTimeFrequencyMarkers;

    public Rectangle ClickableRectangle
    {
        get => clickableRectangle;
        set => clickableRectangle = value;
    }

    public bool Active
    {
        get => active;
        set => active = value;
    }

    public bool RangeStackEmpty => zoomYRangeStack.Count == 0;

    /// <summary>
    /// Locations to be drawn on screen, for each point in <see cref="Data"/>.
    /// </summary>
    public PointF[] SignalLinePoints
    {
        get => signalLinePoints;
        set => signalLinePoints = value;
    }

    public bool SignalLinePointsAreOutdated
    {
        get => signalLinePointsAreOutdated;
        private set => signalLinePointsAreOutdated = value;
    }

    public string Name => name;

    public bool ReadOnly => readOnly;

    public void PushZoomRange(RangeD rangeY) => zoomYRangeStack.Push(rangeY);

    /// <summary>
    /// Pop and Peek throw InvalidOperationException on an empty stack; RangeStackEmpty can be
    /// checked first.
    /// </summary>
    public RangeD PopZoomYRange() => zoomYRangeStack.Pop();

    public RangeD PeekZoomYRange() => zoomYRangeStack.Peek();

    public void MarkSignalLinePointsAsOutdated() => SignalLinePointsAreOutdated = true;

    /// <summary>
    /// Clear the data so that it gets recomputed on the next pass.
    /// </summary>
    public void ClearSignalLinePointsIfOutdated()
    {
        if (SignalLinePointsAreOutdated)
        {
            SignalLinePoints = null;
            SignalLinePointsAreOutdated = false;
        }
    }

    /// <summary>
    /// Indicates only if the unit was appropriate for accelerometers... This doesn't confirm that the data came from an
    /// accelerometer on the vehicle in a test or not.
    /// </summary>
    public bool IsAccelerometerChannel() => AccelerationUnitConverter.IsAcceleration(YAxisUnits);
}
