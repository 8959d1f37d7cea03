using System.Collections.Immutable;
using MelnoZa.Common.Controls;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Automotive.DSP;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph
{
    /// <summary>
    ///     Encapsulates specifications for painting a line on the FFT line graph.
    /// </summary>
    public class FftLineGraphChannel
    {
        /// <summary>
        ///     Stack to store undo / redo information for a specific line.
        /// </summary>
        private readonly Stack<RangeD> zoomRanges;

        /// <summary>
        /// Null until assigned through XAxisUnits; neither constructor sets it.
        /// </summary>
        private UnitBase xAxisUnits;

        /// <summary>
        ///     Units of the Y-axis
        /// </summary>
        /// <remarks>
        ///     e.g. Units.MeterPerSecondSquared
        /// </remarks>
        private SIUnitBase yAxisUnits;

        /// <summary>
        ///     Pen containing details such as color of the line graph.
        /// </summary>
        private readonly GraphLineStyle graphLineStyle;

        /// <summary>
        /// Null after the style-only constructor. Length and SignalRangeY read it without a null
        /// check, so Data must be set first. Range falls back to an empty range instead.
        /// </summary>
        private SignalF data;

        /// <summary>
        ///     The brush used to paint the line graph.
        /// </summary>
        private readonly System.Drawing.Brush brush;

        /// <summary>
        ///     Range that can be used to scale the Y values on the FFT line graph.
        /// </summary>
        private RangeD rangeY;

        /// <summary>
        ///     Collection of markers (only for real-time frequency display).
        /// </summary>
        private readonly RealTimeFrequencyMarkers realTimeFrequencyMarkers;

        /// <summary>
        ///     Rectangle that indicates the screen area that the user can click.
        /// </summary>
        /// <remarks>
        ///     Makes it possible to enable/disable the channel using the mouse.
        /// </remarks>
        private System.Drawing.Rectangle clickableRectangle;

        /// <summary>
        /// False after the style-only constructor. Assigning Data turns it back on, so a channel
        /// the user hid becomes visible again whenever new data is assigned.
        /// </summary>
        private bool active;

        /// <summary>
        ///     The array of PointFs for the Signal waveform.
        /// </summary>
        private System.Drawing.PointF[] signalLinePoints;

        /// <summary>
        ///     Is <see cref="SignalLinePoints"/> up-to-date (w.r.t. the line graph dimensions)?
        /// </summary>
        private bool signalLinePointsAreOutdated;

        /// <summary>
        /// Readonly, so only the full constructor sets it; the style-only constructor leaves it
        /// null.
        /// </summary>
        private readonly string name;

        /// <summary>
        /// False unless passed to the full constructor.
        /// </summary>
        private readonly bool readOnly;

        /// <summary>
        ///     Constructs the channel specified by the given line style with no signal data, no units (yet), and its display inactive.
        /// </summary>
        public FftLineGraphChannel(GraphLineStyle graphLineStyle)
        {
            // Created first because RangeY reads its count; an empty stack means no zoom is
            // applied.
            zoomRanges = new Stack<RangeD>();
            this.graphLineStyle = graphLineStyle;
            brush = new System.Drawing.SolidBrush(graphLineStyle.Color);
            // Default Y scale, used whenever the zoom stack is empty.
            rangeY = new RangeD(0, DB.Range);
            realTimeFrequencyMarkers = new RealTimeFrequencyMarkers();
        }

        /// <summary>
        ///     Constructs the channel specified by the given line style with the specified signal data and name. Makes the display active as a side effect.
        /// </summary>
        public FftLineGraphChannel(GraphLineStyle graphLineStyle, SignalF data, string name, bool readOnly = false) : this(graphLineStyle)
        {
            // Runs after the chained constructor has created the stack, brush and markers. Setting
            // Data already makes the channel active.
            Data = data;
            this.name = name;
            this.readOnly = readOnly;
            Active = true;
        }

        /// <summary>
        ///     Get the units of the X-axis
        /// </summary>
        /// <remarks>
        ///     e.g. TachometerSignal.XUnits
        /// </remarks>
        public UnitBase XAxisUnits
		{
			get
			{
return xAxisUnits;
			}
			set
			{
xAxisUnits = value;
			}
		}

        /// <summary>
        ///     Get or set the units of the Y-axis
        /// </summary>
        /// <remarks>
        ///     e.g. Units.MeterPerSecondSquared
        /// </remarks>
        public SIUnitBase YAxisUnits
		{
			get
			{
return yAxisUnits;
			}
			set
			{
yAxisUnits = value;
			}
		}

        /// <summary>
        ///     Pen containing details such as color of the line graph.
        /// </summary>
        public GraphLineStyle GraphLineStyle {
            get {
                return graphLineStyle;
            }
        }

        /// <summary>
        ///     Signal data of the FFT.
        /// </summary>
        public SignalF Data
		{
			get
			{
return data;
			}
			set
			{
// Any assignment, including null, re-activates the channel.
Active = true;
			    data = value;
			}
		}

        /// <summary>
        ///     Length of the FFT signal.
        /// </summary>
        public int Length
        {
            get { return Data.Length; }
        }

        /// <summary>
        ///     The brush used to paint the line graph.
        /// </summary>
        public System.Drawing.Brush Brush {
            get {
                return brush;
            }
        }

        /// <summary>
        ///     The X-range of the FFT signal.
        /// </summary>
        public RangeD Range
        {
            // Gives an empty 0..0 range when there is no data, so callers can read it before Data
            // is set.
            get { return Data != null ? Data.RangeX : new RangeD(0, 0); }
        }

        /// <summary>
        ///     Get or set the range that can be used to scale the Y values on the FFT line graph.
        /// </summary>
        public RangeD RangeY
        {
            // The top of the zoom stack overrides the stored range, which only shows when nothing
            // is zoomed. Writing RangeY while zoomed changes the base range, but this getter keeps
            // returning the zoom range until the stack is empty.
            get { return zoomRanges.Count != 0 ? PeekZoomYRange() : rangeY; }

            set { rangeY = value; }
        }

        /// <summary>
        ///     The Y-range of the FFT signal.
        /// </summary>
        public RangeD SignalRangeY
        {
            get { return Data.RangeY; }
        }

        /// <summary>
        ///     Get the collection of markers (only for real-time frequency display).
        /// </summary>
        public RealTimeFrequencyMarkers RealTimeFrequencyMarkers {
            get {
                return realTimeFrequencyMarkers;
            }
        }

        /// <summary>
        ///     Get or set the rectangle on the coordinate system that can be clicked with the mouse to enable/disable the channel
        /// </summary>
        public System.Drawing.Rectangle ClickableRectangle
		{
			get
			{
return clickableRectangle;
			}
			set
			{
clickableRectangle = value;
			}
		}

        /// <summary>
        ///     Whether this channel is active ie. its display should be painted on the line graph.
        /// </summary>
        public bool Active
		{
			get
			{
return active;
			}
			set
			{
active = value;
			}
		}

        /// <summary>
        ///     Whether zooming (and thus unzooming) is possible.
        /// </summary>
        public bool RangeStackEmpty
        {
            // True means there is nothing to unzoom. PopZoomYRange and PeekZoomYRange throw
            // InvalidOperationException on an empty stack, so check this first.
            get { return zoomRanges.Count == 0; }
        }

        /// <summary>
        ///     The points that make up the Signal waveform. Also known as the PointsArray.
        /// </summary>
        public System.Drawing.PointF[] SignalLinePoints
		{
			get
			{
return signalLinePoints;
			}
			set
			{
signalLinePoints = value;
			}
		}

        /// <summary>
        ///     Whether <see cref="SignalLinePoints"/> is up-to-date (w.r.t. the line graph dimensions).
        /// </summary>
        public bool SignalLinePointsAreOutdated
		{
			get
			{
return signalLinePointsAreOutdated;
			}
			private set
			{
signalLinePointsAreOutdated = value;
			}
		}

        /// <summary>
        ///     Get the name of this channel.
        /// </summary>
        public string Name {
            get {
                return name;
            }
        }

        /// <summary>
        ///     Whether this channel is read-only, i.e. its test does not permit changes to it.
        /// </summary>
        public bool ReadOnly {
            get {
                return readOnly;
            }
        }

        /// <summary>
        ///     Push the specified range onto the top of the zoom stack.
        /// </summary>
        public void PushZoomRange(RangeD rangeY)
        {
            // The pushed range is what RangeY returns from now on.
            zoomRanges.Push(rangeY);
        }

        /// <summary>
        ///     Pop the range at the top of the zoom stack off of the stack and return it.
        /// </summary>
        public RangeD PopZoomYRange()
        {
            // Throws InvalidOperationException when the stack is empty. After the last pop, RangeY
            // falls back to the base range.
            return zoomRanges.Pop();
        }

        /// <summary>
        ///     Return the range at the top of the zoom stack without removing it from the stack.
        /// </summary>
        public RangeD PeekZoomYRange()
        {
            return zoomRanges.Peek();
        }

        /// <summary>
        ///     Note that <see cref="SignalLinePoints"/> is no longer up-to-date (w.r.t. the line graph dimensions).
        /// </summary>
        public void MarkSignalLinePointsAsOutdated()
        {
            SignalLinePointsAreOutdated = true;
        }

        /// <summary>
        ///     Clear <see cref="SignalLinePoints"/> if and only if is not up-to-date (w.r.t. the line graph dimensions).
        /// </summary>
        public void ClearSignalLinePointsIfOutdated()
        {
            // Acts once per outdated mark: the points are dropped to null and the flag is reset. A
            // caller that then finds null must rebuild them from the current dimensions.
            if (SignalLinePointsAreOutdated)
            {
                SignalLinePoints = null;
                SignalLinePointsAreOutdated = false;
            }
        }

        /// <summary>
        ///     Is the signal on this channel an acceleration signal?
        /// </summary>
        public bool IsAccelerometerChannel()
        {
            // Null units count as not acceleration, and the check keeps null away from the
            // converter.
            return YAxisUnits != null && AccelerationUnitConverter.IsAcceleration(YAxisUnits);
        }
    }

    /// <summary>
    ///     Extension methods for a list of <see cref="FftLineGraphChannel"/> instances to allow them to search for "active" channels by their <see cref="FftLineGraphChannel.YAxisUnits"/>.
    /// </summary>
    public static class FftLineGraphChannelCollectionExtensionMethods
    {
        /// <summary>
        ///     Get the "active" <see cref="FftLineGraphChannel"/> instance that is of the specified units exactly, if there is one, or <c>null</c> if there isn't.
        /// </summary>
        public static FftLineGraphChannel FirstOrDefaultActiveChannelUsingYUnits(
            this IEnumerable<FftLineGraphChannel> channels,
            UnitBase units)
        {
            // Compares runtime types, so a null units argument throws NullReferenceException here.
            return channels.FirstOrDefaultActiveChannelUsingYUnits(units.GetType());
        }

        /// <summary>
        ///     Get the "active" <see cref="FftLineGraphChannel"/> instance that is of the specified units exactly, if there is one, or <c>null</c> if there isn't.
        /// </summary>
        public static FftLineGraphChannel FirstOrDefaultActiveChannelUsingYUnits(
            this IEnumerable<FftLineGraphChannel> channels,
            Type units)
        {
            foreach (var channel in channels)
            {
                if (!channel.Active)
                {
                    continue;
                }

                if (channel.YAxisUnits == null)
                {
                    continue;
                }

                // Requires exact type equality, so units of a derived type do not match. The first
                // match in enumeration order wins, and any later duplicates are ignored.
                if (channel.YAxisUnits.GetType() == units)
                {
                    return channel;
                }
            }
            return null;
        }

        /// <summary>
        ///     Does there exist an "active" <see cref="FftLineGraphChannel"/> instance with <see cref="FftLineGraphChannel.YAxisUnits"/> that is of the specified units exactly?
        /// </summary>
        public static bool ActiveChannelExistsUsingYUnits(
            this IEnumerable<FftLineGraphChannel> channels,
            Type units)
        {
 return FirstOrDefaultActiveChannelUsingYUnits(channels, units) != null;
        }

        /// <summary>
        ///     Does there exist an "active" <see cref="FftLineGraphChannel"/> instance with <see cref="FftLineGraphChannel.YAxisUnits"/> that is of the specified units exactly?
        /// </summary>
        public static bool ActiveChannelExistsUsingYUnits(
            this IEnumerable<FftLineGraphChannel> channels,
            UnitBase units)
        {
            return channels.ActiveChannelExistsUsingYUnits(units.GetType());
        }
    }
}
