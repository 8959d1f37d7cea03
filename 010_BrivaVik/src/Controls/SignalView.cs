using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Windows.Forms;

using SimpleControls;

using BrivaVik;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;

namespace BrivaVik.Controls
{
    /// <summary>
    /// SignalView shows multiple Signal objects in separate channels.
    /// </summary>
    public class SignalView :
        Control, ISimpleContainer
    {
        #region Members

        #region - Fields

        #region - - Backup

        /// <summary>
        /// Read only by CreateParams, so a change takes effect only once the handle is recreated,
        /// which the BorderStyle setter does.
        /// </summary>
        protected BorderStyle borderStyle = BorderStyle.Fixed3D;
        protected Color channelBackColor = Color.White;

        /// <summary>
        /// Fills the channel area; the ChannelBackColor setter rebuilds it so it keeps matching
        /// channelBackColor.
        /// </summary>
        protected Brush brushChannelBackground = new SolidBrush(Color.White);
        protected Pen penForeground;
        protected Brush brushForeground;
        protected Pen penBackground;
        protected Brush brushBackground;

        #endregion

        #region - - Labels and Axis

        /// <summary>
        /// Both handler delegates are assigned in the constructor before ChannelCount is first set,
        /// because that setter subscribes them to every new channel.
        /// </summary>
        private readonly EventHandler OnSignalChangedHandler;
        private readonly EventHandler OnRangeXChangedHandler;
        /// <summary>
        /// Paint order follows list order; SetZOrder moves entries to the end so they paint last
        /// and appear on top.
        /// </summary>
        internal readonly List<SimpleControl> simpleControls = new List<SimpleControl>();
        protected SimpleLabel titleLabel;
        protected SimpleLabel xLabel;
        protected SimpleLabel yLabel;
        protected SignalViewAxis xAxis;
        /// <summary>
        /// Set only by DoLayout and all zeros before the first layout. Screen/signal conversions,
        /// hit tests, snapshots and painting all read it.
        /// </summary>
        protected internal Rectangle channelRectangle;
        protected ChannelLayouts channelLayout;
        /// <summary>
        /// Mirror of channel exposed through Channel; the ChannelCount setter rebuilds it, so any
        /// other change to channel's length must rebuild it too.
        /// </summary>
        private readonly ReadonlyList<ISignalViewChannel> ReadonlyChannels = new ReadonlyList<ISignalViewChannel>();
        protected bool coordsVisible;
        protected Rectangle contentRectangle;
        protected internal List<SignalViewChannel> channel = new List<SignalViewChannel>();
        /// <summary>
        /// autoScaleYNow finds a channel's axis by its index in this list; a channel whose axisY is
        /// not in it gets no axis-based Y range.
        /// </summary>
        protected internal List<SignalViewAxis> yAxis = new List<SignalViewAxis>();
        protected EventHandler OnRangeYChangedHandler;
        /// <summary>
        /// The constructor replaces this instance and subscribes OnRangeXChanged to it; later code
        /// only calls Set on it, so that subscription stays attached.
        /// </summary>
        protected internal RangeD rangeX = new RangeD();
        protected internal bool autoScaleX = true;
        protected RangeD autoScaleYRange;
        #endregion

        #region - - Data and drawing

        protected DrawingMethods drawingMethod;
        /// <summary>
        /// A factor that is applied in autoScaleYNow to add a margin
        /// to the automatically calculated Y ranges of the channels.
        /// </summary>
        protected internal double signal1RangeYMargin = 0.1;

        /// <summary>
        /// Read through MasterYAxis or after validateMasterYAxis, which keep it in range and, where
        /// possible, on a visible axis.
        /// </summary>
        protected int masterYAxis = 0;

        /// <summary>
        /// Used as paintDataConstX + value * paintDataConstFactor in paintDecimatedData to turn
        /// data values into pixel rows.
        /// </summary>
        private double paintDataConstX = 0;
        private double paintDataConstFactor = 0;

        /// <summary>
        /// Snapshot of the channel area. Rubber-band and user-paint drawing work on a copy of it,
        /// so every mouse move starts from the undecorated image. Replaced after each paint while
        /// no press is active.
        /// </summary>
        private Bitmap paintDataBMP;
        /// <summary>
        /// Blocks re-entry: ChannelAsBmp calls DrawToBitmap, which paints this control again and
        /// would otherwise snapshot again.
        /// </summary>
        private bool creating_image;
        /// <summary>
        /// Null means each left y axis uses its preferred width; right axes always use theirs.
        /// </summary>
        private int? fixedWidthForAllYAxes;

        #endregion

        #region - - Markers

        /// <summary>
        /// True only between a left press inside channelRectangle, with MouseInteractable set, and
        /// the next mouse up or focus loss.
        /// </summary>
        protected bool mouseDownInChannelRect = false;
        /// <summary>
        /// Set once a press becomes a drag; while it is true, assignments to MouseMode go to
        /// nextMouseMode instead.
        /// </summary>
        protected bool inMouseOperation = false;
        /// <summary>
        /// Suppresses Click, MouseClick and double-click after a drag, so the release that ends a
        /// drag is not also taken as a click.
        /// </summary>
        protected bool cancelMouseClickEvent = false;

        /// <summary>
        /// Holds a mode assigned through MouseMode while inMouseOperation is true.
        /// </summary>
        protected MouseModes nextMouseMode;
        protected MouseModes mouseMode;
        protected ScrollBars mouseZooming;

        protected Grid grid;
        /// <summary>
        /// ClearMarkers and paintMarkers both take this lock, so clearing and painting never walk
        /// the marker list at the same time.
        /// </summary>
        internal readonly object markerLock = new object();
        protected internal List<Marker> marker = new List<Marker>();
        private readonly MarkerCollection mc;
        /// <summary>
        /// Set by hovering in OnMouseMove. During a marker drag it is replaced by a newly created
        /// marker on every move.
        /// </summary>
        internal Marker activeMarker = null;
        internal SignalViewAxis activeAxis;

        #endregion

        #endregion

        #region - Properties

        #region - - Containing elements

        /// <summary>
        /// Gets the X-Axis of the SignalView.
        /// </summary>
        public SignalViewAxis XAxis
        {
            get { return xAxis; }
        }

        /// <summary>
        /// Gets the title label of the SignalView.
        /// </summary>
        public SimpleLabelConfig Title
        {
            // Each get wraps titleLabel in a new SimpleLabelConfig.
            get { return new SimpleLabelConfig(titleLabel); }
        }

        /// <summary>
        /// Gets the X-Axis label of the SignalView.
        /// </summary>
        public SimpleLabelConfig LabelX
        {
            get { return new SimpleLabelConfig(xLabel); }
        }

        /// <summary>
        /// Gets the Y-Axis label of the SignalView.
        /// </summary>
        public SimpleLabelConfig LabelY
        {
            get { return new SimpleLabelConfig(yLabel); }
        }

        /// <summary>
        /// Gets the axis that last received a mouse click.
        /// </summary>
        public SignalViewAxis ActiveAxis
        {
            get { return activeAxis; }
        }

        /// <summary>
        /// Gets the marker that last received a mouse click.
        /// </summary>
        public Marker ActiveMarker
        {
            get { return activeMarker; }
        }

        #endregion

        #region - - Mouse handling

        /// <summary>
        /// Gets or sets the screen coordinates recorded for a mouse button press.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Point MouseDownPos { get; set; }

        /// <summary>
        /// Gets the screen coordinates recorded for mouse movements.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Point MouseMovePos { get; private set; }

        /// <summary>
        /// Gets or sets the screen coordinates recorded for a mouse button release.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Point MouseUpPos { get; set; }

        /// <summary>
        /// Gets or sets the current mode of the mouse.
        /// This property specifies what action will be performed by the
        /// mouse and what event will reported about it.
        /// When inserting a marker for example, this property must be set
        /// to 'MouseModes.DrawMarker'.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public MouseModes MouseMode
        {
            get { return mouseMode; }
            set
            {
                // A change during a drag is held in nextMouseMode so the running operation keeps
                // its mode.
                if (inMouseOperation)
                {
                    // prohibit deactivation in the middle of a mouse operation
                    nextMouseMode = value;
                }
                else
                {
                    mouseMode = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value specifying the mode of zooming with the mouse.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ScrollBars MouseZooming
        {
            get { return mouseZooming; }
            set
            {
                mouseZooming = value;
            }
        }

        #endregion

        #region - - X scaling

        /// <summary>
        /// Gets or sets the offset that will be added to X signal
        /// ranges before calculating the X axis' range.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public double XRangeOffset { get; set; }

        #endregion

        #region - - Styles
        /// <summary>
        /// Gets or sets the border style used for this SignalView.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public BorderStyle BorderStyle
        {
            get
            {
                return borderStyle;
            }
            set
            {
                borderStyle = value;
                // CreateParams is read only when the handle is created, so the handle must be
                // rebuilt for the new border to apply.
                RecreateHandle();
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the background grid of the SignalView control.
        /// </summary>
        [DefaultValue(null)]
        public Grid Grid
        {
            get { return grid; }
            set
            {
                if (grid != value)
                {
                    grid = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets the marker objects of the SignalView.
        /// </summary>
        public MarkerCollection Marker
        {
            get { return mc; }
        }

        #endregion

        #region - - Channels

        /// <summary>
        /// Gets or sets the number of signal channels in the SignalView.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int ChannelCount
        {
            get { return channel.Count; }
            set
            {
                // Zero or negative counts throw. Signal and several other members index
                // channel[0], so at least one channel must always exist.
                if (value < 1)
                {
                    throw new ArgumentOutOfRangeException("ChannelCount", "ChannelCount cannot be less than 2.");
                }
                if (channel.Count != value)
                {
                    // New channels are subscribed to the shared handlers before being added.
                    while (channel.Count < value)
                    {
                        SignalViewChannel newChannel = new SignalViewChannel(this);
                        newChannel.SignalChanged += OnSignalChangedHandler;
                        newChannel.RangeXChanged += OnRangeXChangedHandler;
                        channel.Add(newChannel);
                    }
                    // Removes from the end, so the remaining channels keep their indices and
                    // settings.
                    while (channel.Count > value)
                    {
                        channel.RemoveAt(channel.Count - 1);
                    }
                    // Rebuilds the read-only mirror so Channel shows the new count.
                    ReadonlyChannels.Clear();
                    for (int i = 0; i < channel.Count; i++)
                    {
                        ReadonlyChannels.Add(channel[i]);
                    }
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets the axis objects of the SignalView.
        /// </summary>
        public YAxisCollection AxesY
        {
            // Each get returns a new collection over this view.
            get { return new YAxisCollection(this); }
        }

        /// <summary>
        /// Gets the count of y axis' of this signal view.
        /// </summary>
        [Obsolete]
        public int YAxisCount
        {
            get { return yAxis.Count; }
        }

        /// <summary>
        /// Gets the channels collection to enable access to editing features.
        /// </summary>
        public ChannelCollection newChannel
        {
            // Each get returns a new ChannelCollection over this view.
            get { return new ChannelCollection(this); }
        }

        /// <summary>
        /// Gets or sets the channel layout to use.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ChannelLayouts ChannelLayout
        {
            get
            {
                return channelLayout;
            }
            set
            {
                // Only a real change triggers a relayout.
                if (channelLayout != value)
                {
                    channelLayout = value;
                    DoLayout();
                }
            }
        }
        /// <summary>
        /// Gets the list of channel objects.
        /// </summary>
        public IReadonlyList<ISignalViewChannel> Channel
        {
            get { return ReadonlyChannels; }
        }

        #endregion

        #region - - Coloring

        /// <summary>
        /// Gets or sets the background color for the channels of this SignalView.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color ChannelBackColor
        {
            get
            {
                return channelBackColor;
            }
            set
            {
                // No Invalidate here; the new brush is used at the next paint.
                if (channelBackColor != value)
                {
                    channelBackColor = value;
                    brushChannelBackground = new SolidBrush(channelBackColor);
                }
            }
        }

        /// <summary>
        /// Gets or sets the color for the X-Axis line, tics and text.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color XAxisColor
        {
            get { return xAxis.AxisControl.ForeColor; }
            set
            {
                if (xAxis.AxisControl.ForeColor != value)
                {
                    xAxis.AxisControl.ForeColor = value;
                }
            }
        }

        #endregion

        #region - - Signals

        /// <summary>
        /// Gets or sets a single signal for this <see cref="SignalView"/> class.
        /// This property gets/sets the signal of the first channel.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Signal Signal
        {
            // Reads and writes channel 0, which always exists because ChannelCount cannot drop
            // below 1.
            get { return channel[0].Signal; }
            set { channel[0].Signal = value; }
        }

        #endregion

        #region - - Ranges

        /// <summary>
        /// Gets or sets the range of the x-axis'.
        /// </summary>
        [Browsable(true), DesignerSerializationVisibility(
            DesignerSerializationVisibility.Visible)]
        public RangeD RangeX
        {
            get { return rangeX; }
            set
            {
                // The value is copied into the existing rangeX rather than replacing it, so the
                // Changed subscription keeps working. Setting it also turns off X autoscaling.
                if (value == null) { throw new ArgumentNullException("value"); }
                if (rangeX != value)
                {
                    autoScaleX = false;
                    rangeX.Set(value.Low, value.High);
                }
            }
        }

        /// <summary>
        /// Gets the total range of the X-Axis values of signals of all channels in this SignalView.
        /// </summary>
        [Browsable(true)]
        public RangeD TotalRangeX
        {
            get
            {
                // Union over the channels that have a signal. With none, 0..1 is returned, so
                // callers never get null.
                RangeD r = null;
                for (int i = 0; i < channel.Count; i++)
                {
                    if (channel[i].Signal != null)
                    {
                        RangeD channelRange = channel[i].Signal.RangeX;
                        if (r == null)
                        {
                            r = new RangeD(channelRange);
                        }
                        else
                        {
                            r = (RangeD)r.Union(channelRange);
                        }
                    }
                }
                if (r == null)
                {
                    return new RangeD(0.0, 1.0);
                }
                else
                {
                    return r;
                }
            }
        }

        /// <summary>
        /// Gets the Y-Range of the master channel in this SignalView.
        /// </summary>
        [Browsable(true)]
        [Obsolete]
        public RangeD RangeY
        {
            get
            {
                // MasterYAxis is used here as a channel index.
                return channel[MasterYAxis].RangeY;
            }
        }

        #endregion

        #region - - Channel options

        /// <summary>
        /// Gets or sets whether auto scaling will be performed on signal ranges.
        /// </summary>
        [DefaultValue(true)]
        public bool AutoScale
        {
            get
            {
                // True if either direction autoscales.
                return autoScaleX || AutoScaleY;
            }
            set
            {
                AutoScaleX = value;
                AutoScaleY = value;
            }
        }

        /// <summary>
        /// Gets or sets whether auto scaling will be performed on the X signal range.
        /// </summary>
        [DefaultValue(true)]
        public bool AutoScaleX
        {
            get
            {
                return autoScaleX;
            }
            set
            {
                if (autoScaleX != value)
                {
                    autoScaleX = value;
                    // Each channel is updated before rescaling, so the channels and the view
                    // agree.
                    for (int i = 0; i < channel.Count; i++)
                    {
                        channel[i].AutoScaleX = value;
                    }
                    if (autoScaleX)
                    {
                        autoScaleXNow();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets whether auto scaling will be performed on the Y signal ranges of all channels.
        /// </summary>
        [DefaultValue(true)]
        public bool AutoScaleY
        {
            get
            {
                return true;
            }
            set
            {
                // Applied to every channel even if the value is unchanged; turning it on rescales
                // immediately.
                for (int i = 0; i < channel.Count; i++)
                {
                    channel[i].autoScaleYEnabled = value;
                }
                if (value)
                {
                    autoScaleYNow();
                }
            }
        }

        /// <summary>
        /// Gets or sets the value specifying whether the convenience method 'switch()' should be used to
        /// draw the signals of all channels, or whether an optimized fast method should be used.
        /// By default, the setting is 'MinMax'.
        /// </summary>
        [DefaultValue(DrawingMethods.MinMax)]
        public DrawingMethods DrawingMethod
        {
            get
            {
                return drawingMethod;
            }
            set
            {
                // No repaint; the method is read the next time data is decimated.
                drawingMethod = value;
            }
        }

        /// <summary>
        /// Gets or sets a value specifying whether the field of points of the zero-line will be displayed
        /// to show exact coordinates.
        /// </summary>
        [DefaultValue(false)]
        public bool ShowCoordinates
        {
            get
            {
                return coordsVisible;
            }
            set
            {
                if (coordsVisible != value)
                {
                    coordsVisible = value;
                    this.Invalidate();
                }
            }
        }

        #endregion

        #region - - Y axis

        /// <summary>
        /// Gets or sets a value indicating whether the y-axis and its items shall be displayed or not.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool ShowYAxis 
        { 
            get
            {
                // With no y axes this reads false, and sets are ignored.
                return yAxis.Count == 0 ? false : yAxis[MasterYAxis].Visible;
            }
            set
            {
                if (yAxis.Count != 0)
                {
                    yAxis[MasterYAxis].Visible = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets the index of the channel whose YAxis drives the layout size for the left y axis flow layout.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int MasterYAxis
        {
            get
            {
                validateMasterYAxis();
                return masterYAxis;
            }
            set
            {
                // Any value is accepted. validateMasterYAxis then resets an out-of-range index to
                // 0, and a hidden axis to the first visible one.
                masterYAxis = value;
                validateMasterYAxis();
            }
        }
        #endregion

        #region - - X axis

        /// <summary>
        /// Gets or sets a value indicating whether the x-axis shall be displayed or not.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool ShowXAxis { get { return xAxis.Visible; } set { xAxis.Visible = value; } }

        #endregion

        #region - - Grid
        /// <summary>
        /// Gets or sets a value indicating whether the grid shall be displayed or not.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool GridVisible
        {
            get
            {
                // With no grid this reads true, and sets are ignored.
                return grid == null ? true : grid.Visible;
            }
            set
            {
                if (grid != null)
                {
                    grid.Visible = value;
                }
            }
        }
        #endregion

        #region - - MouseInteractable

        /// <summary>
        /// Gets a value indicating the type of automatic scrolling this <see cref="SignalView"/> provides.
        /// This value is always equal to <see cref="ScrollBars.None"/>.
        /// </summary>
        [Browsable(true), DefaultValue(ScrollBars.None)]
        public ScrollBars ScrollBars { get { return ScrollBars.None; } }

        /// <summary>
        /// Gets or sets a value indicating whether mouse actions are used to move markers and ranges of the SignalView.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool MouseInteractable { get; set; }

        #endregion

        #endregion

        #region - - Miscellaneous

        #region - - - Backup

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // Win32 window styles: FixedSingle adds a plain border, Fixed3D a sunken client
                // edge, and None adds neither.
                switch (borderStyle)
                {
                    case BorderStyle.FixedSingle:
                        cp.Style |= 0x00800000; // = WS_BORDER
                        break;
                    case BorderStyle.Fixed3D:
                        cp.ExStyle |= 0x00000200; // = WS_EX_CLIENTEDGE
                        break;
                }
                return cp;
            }
        }

        #endregion

        #region - - - Protected

        protected internal Rectangle ChannelRectangle
        {
            get { return channelRectangle; }
        }
        #endregion

        #endregion

        #endregion

        #region - Construction

        public SignalView()
        {
            // Double buffering keeps the frequent repaints during drags and marker moves from
            // flickering.
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

            MouseInteractable = false;

            xLabel = new SimpleLabel(this);
            xLabel.Name = "XLabel";
            xLabel.Font = new Font(this.Font.FontFamily, 13);
            xLabel.TextAlign = ContentAlignment.MiddleCenter;
            xLabel.AutoSize = true;
            xLabel.VisibleChange += xLabel_VisibleChange;

            // Must be assigned before ChannelCount = 2 below, because the new channels subscribe
            // this handler.
            OnSignalChangedHandler = channel_SignalChanged;

            mc = new MarkerCollection(this);

            grid = new Grid();
            grid.Color = Color.LightGray;

            yLabel = new SimpleLabel(this);
            yLabel.Name = "YLabel";
            yLabel.Font = new Font(this.Font.FontFamily, 13);
            yLabel.TextAlign = ContentAlignment.MiddleCenter;
            yLabel.AutoSize = true;
            yLabel.VisibleChange += yLabel_VisibleChange;

            OnRangeXChangedHandler = channel_RangeXChanged;

            titleLabel = new SimpleLabel(this);
            titleLabel.Name = "TitleLabel";
            titleLabel.Font = new Font(this.Font.FontFamily, 14);
            titleLabel.TextAlign = ContentAlignment.MiddleCenter;
            titleLabel.AutoSize = true;
            titleLabel.VisibleChange += titleLabel_VisibleChange;

            // Tick values of the x axis feed the vertical grid lines through
            // axis_MasterValuesChanged.
            xAxis = new SignalViewAxis(this, new Axis(this));
            xAxis.AxisControl.Name = "XAxis";
            xAxis.Font = new Font(this.Font.FontFamily, 13);
            xAxis.TextAlign = ContentAlignment.TopCenter;
            xAxis.AxisControl.Orientation = Axis.AxisOrientation.BottomToTop;
            xAxis.AxisControl.VisibleChange += xAxis_VisibleChange;
            xAxis.AxisControl.ValuesChanged += axis_MasterValuesChanged;

            // Starts empty, so ShowYAxis reads false and autoScaleYNow finds no axis for any
            // channel until axes are added.
            yAxis = new List<SignalViewAxis>();

            channelBackColor = Color.White;

            // Replaces the field's initial RangeD before subscribing, so this instance is the one
            // whose changes reach OnRangeXChanged.
            rangeX = new RangeD();
            rangeX.Changed += OnRangeXChanged;

            Padding = new Padding(8);

            // Creates the two default channels, fills ReadonlyChannels and invalidates.
            ChannelCount = 2;
            BackColor = SystemColors.Window;
            ForeColor = Color.Black;

            // Built from the colors set just above; OnForeColorChanged and OnBackColorChanged
            // rebuild them on later changes.
            penForeground = new Pen(ForeColor);
            brushForeground = new SolidBrush(ForeColor);
            penBackground = new Pen(BackColor);
            brushBackground = new SolidBrush(BackColor);
        }
        #endregion

        #region - Event handling

        /// <summary>
        /// Showing or hiding the title, a label or the x axis changes the space left for channels,
        /// so the layout is recomputed.
        /// </summary>
        private void xLabel_VisibleChange(object sender, EventArgs e)
        {
            DoLayout();
        }
        private void xAxis_VisibleChange(object sender, EventArgs e)
        {
            DoLayout();
        }
        internal void OnLayoutInvalidated(object sender, EventArgs e)
        {
            DoLayout();
        }
        private void yLabel_VisibleChange(object sender, EventArgs e)
        {
            DoLayout();
        }
        private void titleLabel_VisibleChange(object sender, EventArgs e)
        {
            DoLayout();
        }
        /// <summary>
        /// Horizontal grid lines follow the tick values of the master y axis; validating first
        /// keeps that index in range.
        /// </summary>
        internal void UpdateGridHorizontal(object sender, EventArgs e)
        {
            if (grid != null)
            {
                grid.Horizontal.Clear();
                validateMasterYAxis();
                grid.Horizontal.AddRange(yAxis[masterYAxis].AxisControl.Values);
            }
        }

        /// <summary>
        /// Vertical grid lines follow the tick values of the x axis.
        /// </summary>
        private void axis_MasterValuesChanged(object sender, EventArgs e)
        {
            if (grid != null)
            {
                grid.Vertical.Clear();
                grid.Vertical.AddRange(xAxis.AxisControl.Values);
            }
        }

        /// <summary>
        /// Leaves masterYAxis untouched when there are no axes. Example with 3 axes: 5 becomes 0;
        /// if axis 0 is hidden and axis 2 visible it becomes 2; if none is visible it stays 0.
        /// </summary>
        private void validateMasterYAxis()
        {
            if (yAxis.Count == 0)
            {
                return;
            }
            if (masterYAxis >= yAxis.Count)
            {
                masterYAxis = 0;
            }
            if (!yAxis[masterYAxis].Visible)
            {
                masterYAxis = 0;
                for (int i = 0; i < yAxis.Count; i++)
                {
                    if (yAxis[i].Visible)
                    {
                        masterYAxis = i;
                        return;
                    }
                }
            }
        }

        #endregion

        #region - Functionality

        public void Clear()
        {
            ClearMarkers();
            ClearSignals();
        }

        public void ClearSignals()
        {
            for (int i = 0; i < channel.Count; i++)
            {
                channel[i].Signal = null;
            }
        }

        /// <summary>
        /// Clears all markers from this SignalView control.
        /// </summary>
        public void ClearMarkers()
        {
            // The lock covers only the view's own list; channel markers are cleared after it is
            // released.
            lock (markerLock)
            {
                marker.Clear();
            }
            foreach (SignalViewChannel ch in channel)
            {
                ch.ClearMarkers();
            }
        }

        /// <summary>
        /// Each listed control moves to the end in the order given, so the last one listed paints
        /// on top. Controls not in the list are skipped, and unlisted ones keep their order
        /// beneath.
        /// </summary>
        public void SetZOrder(IEnumerable<SimpleControl> order)
        {
            foreach (SimpleControl c in order)
            {
                if (!simpleControls.Contains(c))
                {
                    continue;
                }
                simpleControls.Remove(c);
                simpleControls.Add(c);
            }
        }

        /// <summary>
        /// Zooms the x-Axis with a specified factor.
        /// A factor greater than one shows less, a factor below one shows more of the x-Axis' range.
        /// </summary>
        /// <param name="factor">The zoom factor.</param>
        /// <param name="limitZoomOut">Whether the new range is kept within the total range of all signals.</param>
        public void ZoomX(double factor, bool limitZoomOut)
        {
            // New span is the old span divided by factor, centred on the old centre. Example:
            // 0..100 with factor 2 gives 25..75; with factor 0.5 it gives -50..150.
            double length = rangeX.Length / factor;
            double newLow, newHigh;
            newLow = rangeX.Low + ((factor - 1) * length / 2);
            newHigh = rangeX.High - ((factor - 1) * length / 2);
            RangeD totalRange = TotalRangeX;
            if (!limitZoomOut)
            {
                rangeX.Set(newLow, newHigh);
                return;
            }
            // A span wider than all the data shows the whole data range instead.
            if ((newHigh - newLow) > totalRange.Length)
            {
                rangeX.Set(totalRange);
            }
            else if (totalRange.Includes(newLow) && totalRange.Includes(newHigh))
            {
                rangeX.Set(newLow, newHigh);
            }
            else if (totalRange.Includes(newLow))
            {
                // Only the low end is inside: the window keeps its new length but is shifted to
                // end at the data's high end.
                rangeX.Set(totalRange.High - length, totalRange.High);
            }
            else
            {
                // The low end is outside: the window keeps its new length and starts at the data's
                // low end.
                rangeX.Set(totalRange.Low, totalRange.Low + length);
            }
        }

        /// <summary>
        /// Converts a point from client coordinates into signal coordinates of a channel.
        /// </summary>
        /// <param name="channelIndex">The index of the channel whose Y range is used.</param>
        /// <param name="p">The point to convert.</param>
        public PointD ClientToSignal(int channelIndex, Point p)
        {
            return ClientToSignal(channelIndex, p.X, p.Y);
        }

        public Point LimitToScreen(Point p)
        {
            // Clamps into channelRectangle including its Right and Bottom edges, the same bounds
            // ClientToSignal accepts.
            int y = p.X;
            int x = p.Y;
            if (p.X < channelRectangle.Left)
            {
                y = channelRectangle.Left;
            }
            if (channelRectangle.Right < p.X)
            {
                y = channelRectangle.Right;
            }
            if (p.Y < channelRectangle.Top)
            {
                x = channelRectangle.Top;
            }
            if (channelRectangle.Bottom < p.Y)
            {
                x = channelRectangle.Bottom;
            }
            return new Point(y, x);
        }

        /// <summary>
        /// Converts a point from client coordinates into signal coordinates.
        /// </summary>
        /// <param name="x">The X-Coordinate to convert.</param>
        /// <param name="y">The Y-Coordinate to convert.</param>
        public PointD ClientToSignal(int channelIndex, int x, int y)
        {
            // Points outside channelRectangle throw, so callers must clamp first, as OnMouseUp and
            // the DrawPosition drag do.
            if (x < channelRectangle.Left || channelRectangle.Right < x)
            {
                throw new ArgumentOutOfRangeException("x");
            }
            if (y < channelRectangle.Top || channelRectangle.Bottom < y)
            {
                throw new ArgumentOutOfRangeException("y");
            }

            // Y is flipped because screen Y grows downward. Example: rect left 0, width 200, top
            // 10, bottom 110; rangeX 0..10 and channel Y 0..50: (50, 110) gives (2.5, 0) and (50,
            // 10) gives (2.5, 50).
            Rectangle r = channelRectangle;
            return new PointD(
                 this.rangeX.Low + (x - r.Left) * this.rangeX.Length / r.Width,
                this.channel[channelIndex].RangeY.Low + (y - r.Bottom) * this.channel[channelIndex].RangeY.Length / (r.Top - r.Bottom));
        }

        /// <summary>
        /// Converts a point from signal coordinates into client coordinates.
        /// </summary>
        /// <param name="x">The X-Coordinate to convert.</param>
        /// <param name="y">The Y-Coordinate to convert.</param>
        public Point SignalToScreen(int channelIndex, double x, double y)
        {
            // Values outside rangeX or the channel's Y range throw rather than clamp.
            if (rangeX.Excludes(x))
            {
                throw new ArgumentOutOfRangeException("x");
            }
            if (channel[channelIndex].RangeY.Excludes(y))
            {
                throw new ArgumentOutOfRangeException("y");
            }

            // Inverse of ClientToSignal, truncated to whole pixels. The channel's Y low maps to
            // the bottom edge and its Y high to the top edge.
            Rectangle r = channelRectangle;
            return new Point(
                 r.Left + (int)((x - this.rangeX.Low) * r.Width / this.rangeX.Length),
                r.Bottom + (int)((y - this.channel[channelIndex].RangeY.Low) * (r.Top - r.Bottom) / this.channel[channelIndex].RangeY.Length));
        }

        /// <summary>
        /// Sets a fixed width for the y axis' on the left side.
        /// This is sometimes helpfull to stack multiple SignalViews.
        /// </summary>
        /// <param name="fixedWidthForAllYAxes">The width to use for each left y axis.</param>
        public void SetFixedWidthForAllYAxes(int fixedWidthForAllYAxes)
        {
            // Affects left axes only and takes effect at the next DoLayout; no relayout is
            // triggered here.
            this.fixedWidthForAllYAxes = fixedWidthForAllYAxes;
        }

        #endregion

        #region - Methods

        #region - - Scaling

        /// <summary>
        /// Recalculates the x- and y-Ranges of all channels.
        /// </summary>
        protected void autoScaleNow()
        {
            autoScaleXNow();
            autoScaleYNow();
        }

        /// <summary>
        /// Calculates a restrictive autoscale of the signals x-Axis.
        /// </summary>
        protected internal void autoScaleXNow()
        {
            // first calculate total x range
            RangeD r = null;
            // Same union as TotalRangeX. XRangeOffset moves only the low end: signals 0..10 and
            // 5..20 with offset 2 give 2..20.
            for (int i = 0; i < channel.Count; i++)
            {
                if (channel[i].Signal != null)
                {
                    if (r == null)
                    {
                        r = new RangeD(channel[i].Signal.RangeX);
                    }
                    else
                    {
                        r = (RangeD)r.Union(channel[i].Signal.RangeX);
                    }
                }
            }
            if (r == null)
            {
                // No signals: fall back to 0..1.
                rangeX.Set(0, 1);
            }
            else
            {
                rangeX.Set(r.Low + XRangeOffset, r.High);
            }
            // OnRangeXChanged clears autoScaleX whenever rangeX reports a change, so the flag is
            // restored after setting.
            autoScaleX = true;
        }

        /// <summary>
        /// Recalculates all channel's y-Ranges if the autoscale property is set to true.
        /// </summary>
        protected void autoScaleYNow()
        {
            // One slot per y axis, holding the union of the ranges of the channels bound to it; a
            // null slot means no channel on that axis had data.
            RangeD[] totalRangeY = new RangeD[yAxis.Count];
            int i;
            // first iterate channels to update their ranges
            for (i = 0; i < channel.Count; i++)
            {
                if (channel[i].autoScaleYEnabled)
                {
                    RangeD r = channel[i].GetVisibleRangeY();
                    if (channel[i].axisY == null)
                    {
                        // NaN bounds mean there is no data to measure; fall back to 0..1.
                        if (double.IsNaN(r.Low) || double.IsNaN(r.High))
                        {
                            channel[i].yRange.Set(0.0, 1.0);
                        }
                        else
                        {
                            // add margin to range to center first signal value
                            double length = r.Length / 2D;
                            // A flat signal has zero length, so ±2 around its value keeps the
                            // range from collapsing.
                            if (length == 0.0)
                            {
                                channel[i].yRange.Set(r.Low - 2.0, r.Low + 2.0);
                            }
                            else
                            {
                                // Example: data 0..10 gives a half length of 5 and a margin of 0.1
                                // × 5 = 0.5, so the range becomes -0.5..10.5.
                                channel[i].yRange.Set(r.Low - signal1RangeYMargin * length, r.High + signal1RangeYMargin * length);
                            }
                        }
                    }
                    else if (!(double.IsNaN(r.Low) || double.IsNaN(r.High)))
                    {
                        // here axis' range are gathered for all channels that are assigned to an axis
                        // get index for the y axis of this channel
                        int ch = yAxis.IndexOf(channel[i].axisY);
                        // The axis is not registered: the error is traced and the channel skipped.
                        // The second pass also skips it, so its range stays unchanged.
                        if (ch < 0)
                        {
                            Trace.TraceError("The channel's axis isn't added to this SignalView. " +
                            "You need to call SignalView.yAxis.Add().");
                        }
                        else
                        {
                            if (totalRangeY[ch] == null)
                            {
                                // this is the first channel assigned to this axis
                                totalRangeY[ch] = r.Clone();
                            }
                            else
                            {
                                // other channels were assigned to this axis before
                                totalRangeY[ch] = (RangeD)totalRangeY[ch].Union(r);
                            }
                        }
                    }
                    channel[i].autoScaleYEnabled = true;
                }
            }

            // finally set axes ranges
            for (i = 0; i < channel.Count; i++)
            {
                // Channels without an axis get -1 here and keep the range from the first pass.
                // Every channel on a shared axis gets the same range: 0..4 and 2..10 give the
                // union 0..10, and then -0.5..10.5.
                int ch = yAxis.IndexOf(channel[i].axisY);
                if (channel[i].autoScaleYEnabled && ch != -1)
                {
                    if (totalRangeY[ch] == null)
                    {
                        // No channel on this axis had data: 0..1.
                        channel[i].yRange.Set(0.0, 1.0);
                    }
                    else
                    {
                        double length = totalRangeY[ch].Length / 2D;
                        if (length == 0.0)
                        {
                            channel[i].yRange.Set(totalRangeY[ch].Low - 2.0, totalRangeY[ch].Low + 2.0);
                        }
                        else
                        {
                            channel[i].yRange.Set(totalRangeY[ch].Low - signal1RangeYMargin * length,
                                totalRangeY[ch].High + signal1RangeYMargin * length);
                        }
                    }
                    // The axis ends up showing the range set here, which is the same for every
                    // channel on it.
                    yAxis[ch].AxisControl.Range.Set(channel[i].yRange);
                }
            }
        }

        #endregion

        #region - - Control interface
        /// <summary>
        /// Gets the common y axis of the given channel or axis orientation.
        /// </summary>
        /// <param name="index">The index of the y axis.</param>
        protected Axis GetYAxisControl(int index)
        {
            return yAxis[index].AxisControl;
        }

        #endregion

        #region - - Mouse

        protected override void OnLostFocus(EventArgs e)
        {
            // A drag cut short by focus loss still suppresses the next click; otherwise
            // suppression is cleared.
            cancelMouseClickEvent = false;
            if (inMouseOperation)
            {
                inMouseOperation = false;
                cancelMouseClickEvent = true;
            }
            mouseDownInChannelRect = false;
            base.OnLostFocus(e);
        }

        #endregion

        #region - - Properties

        protected override void OnTextChanged(EventArgs args)
        {
            // Control.Text is shown by the title label.
            titleLabel.Text = Text;
            base.OnTextChanged(args);
        }

        #endregion

        #region - - Signals

        protected void channel_SignalChanged(object sender, EventArgs args)
        {
            try
            {
                // Channel 0 sets the x axis unit. Only one rescale runs: X when X autoscales,
                // otherwise Y. Any exception is discarded, and the view is then not invalidated.
                if (channel.Count > 0)
                {
                    if (sender == channel[0])
                    {
                        if (channel[0].Signal != null)
                        {
                            xAxis.AxisControl.Unit = this.channel[0].Signal.UnitX;
                        }
                    }
                    if (autoScaleX)
                    {
                        autoScaleXNow();
                    }
                    else
                    {
                        autoScaleYNow();
                    }
                }
                this.Invalidate();
            }
            catch (Exception)
            {
            }
        }

        protected void channel_RangeXChanged(object sender, EventArgs args)
        {
        }
        #endregion

        #region - - Mouse handling

        /// <summary>
        /// Gets the marker object that lies beneath the given screen coordinates.
        /// </summary>
        /// <param name="p">A point in screen coordinates.</param>
        Marker getMarkerAt(Point p)
        {
            // The hit box is 8×8 and starts 2 px up and left of the point, so it reaches 2 px up
            // and left but 5 px right and down. Search order sets priority: view markers, x axis,
            // y axes, then channels. The first hit wins.
            Rectangle r1 = new Rectangle(p.X - 2, p.Y - 2, 8, 8);
            // search our own markers
            for (int i = 0; i < this.Marker.Count; i++)
            {
                if (this.Marker[i].DisplayRectangle.IntersectsWith(r1))
                {
                    return this.Marker[i];
                }
            }
            // search markers of X axis
            for (int i = 0; i < XAxis.Marker.Count; i++)
            {
                if (XAxis.Marker[i].DisplayRectangle.IntersectsWith(r1))
                {
                    return XAxis.Marker[i];
                }
            }
            // search markers of Y axis'
            for (int a1 = 0; a1 < AxesY.Count; a1++)
            {
                for (int a2 = 0; a2 < AxesY[a1].Marker.Count; a2++)
                {
                    if (AxesY[a1].Marker[a2].DisplayRectangle.IntersectsWith(r1))
                    {
                        return AxesY[a1].Marker[a2];
                    }
                }
            }
            // search markers of all channels
            for (int c = 0; c < channel.Count; c++)
            {
                for (int m = 0; m < channel[c].Marker.Count; m++)
                {
                    if (channel[c].Marker[m].DisplayRectangle.IntersectsWith(r1))
                    {
                        return channel[c].Marker[m];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the axis in which a given point resides.
        /// </summary>
        /// <param name="p">A point in screen coordinates.</param>
        SignalViewAxis getAxisControlAt(Point p)
        {
            // The x axis is tested before the y axes; the first rectangle containing the point
            // wins.
            if (xAxis.DisplayRectangle.Contains(p))
            {
                return xAxis;
            }

            for (int i = 0; i < AxesY.Count; i++)
            {
                if (AxesY[i].DisplayRectangle.Contains(p))
                {
                    return AxesY[i];
                }
            }
            return null;
        }
        #endregion

        #region - - Painting

        private void OnSignalChanged(object sender, ItemEventArgs<Signal> args)
        {
            // Only index 0 raises the public SignalChanged, but every change rescales both
            // directions and repaints.
            if (args.Index == 0)
            {
                OnSignalChanged(args);
            }
            autoScaleNow();
            Invalidate();
        }

        private Bitmap ChannelAsBmp(Rectangle area)
        {
            // Renders the whole control and crops area out of it. The extra one-pixel offset
            // decides where the snapshot sits against the live drawing it is later blitted over.
            // DrawToBitmap paints this control again, which is what creating_image guards against.
            // The caller owns the returned bitmap.
            using (Bitmap b = new Bitmap(Size.Width, Size.Height))
            {
                DrawToBitmap(b, ClientRectangle);
                Bitmap bmpClient = new Bitmap(area.Width, area.Height);
                using (Graphics g = Graphics.FromImage(bmpClient))
                {
                    g.DrawImageUnscaled(b, -area.X - 1, -area.Y - 1);
                }
                return bmpClient;
            }
        }
        #endregion
        #region - - Properties and Events
        protected virtual void OnRangeXChanged(object sender, EventArgs args)
        {
            // Every change to rangeX clears autoScaleX, including changes made by autoscaling
            // itself; autoScaleXNow sets the flag back afterward.
            autoScaleX = false;
            xAxis.AxisControl.Range.Set(rangeX);                                                                       // set Xaxis x Range
            for (int i = 0; i < channel.Count; i++)
            {
                channel[i].Invalidate();
            }
            // Y is recalculated after every X change.
            autoScaleYNow();
            try
            {
                // Exceptions from subscribers are discarded.
                RangeXChanged?.Invoke(this, args);
            }
            catch (Exception)
            {
            }
        }

        protected void OnSignalChanged(EventArgs args)
        {
            this.Invalidate();
            try
            {
                // Exceptions from subscribers are discarded.
                SignalChanged?.Invoke(this, args);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Occurs when the X-Range of the signals of this SignalView change.
        /// </summary>
        public event EventHandler RangeXChanged;

        /// <summary>
        /// Occurs when the signal of this SignalView changes.
        /// </summary>
        public event EventHandler SignalChanged;

        /// <summary>
        /// Occurs when the user manually changes ranges using the mouse.
        /// </summary>
        public event EventHandler MouseZoomed;

        /// <summary>
        /// Occurs when the user moved the mouse within the SignalView's client area. This event happens independently of the current mouse mode.
        /// </summary>
        public event EventHandler CursorMoved;

        /// <summary>
        /// Occurs when a user changes the mouse mode to 'UserDraw' and moves the mouse in the X/Y area of the SignalView.
        /// </summary>
        public event EventHandler MouseModeUserPaint;

        #endregion

        #region - - Other Mouse handling

        protected override void OnMouseDown(MouseEventArgs args)
        {
            // Recorded even when MouseInteractable is false.
            MouseDownPos = args.Location;
            if (MouseInteractable)
            {
                if (channelRectangle.Contains(MouseDownPos) &&
                    (args.Button == MouseButtons.Left))
                {
                    // The snapshot is taken before the drag, so the rubber band is drawn over a
                    // copy and erased by drawing the snapshot back.
                    if (mouseMode == MouseModes.DrawRectangle)
                    {
                        // store rectangle of clip channel for mouse zooming
                        paintDataBMP = ChannelAsBmp(channelRectangle);
                    }
                    mouseDownInChannelRect = true;
                }
                else
                {
                    mouseDownInChannelRect = false;
                }
            }
            base.OnMouseDown(args);
        }

        protected override void OnMouseMove(MouseEventArgs args)
        {
            MouseMovePos = args.Location;
            bool invalidated = false;
            if (MouseInteractable)
            {
                if (mouseDownInChannelRect) // user has pressed left button in channel rectangle
                {
                    // A press with mode None never starts a drag.
                    if (mouseMode != MouseModes.None)
                    {
                        // A drag needs more than 8 px of travel in either direction; marker
                        // dragging starts on the first move.
                        if (!inMouseOperation)
                        {
                            // check if this mouse move event is a real drag and not just a mouse jiggle
                            if (mouseMode == MouseModes.DrawMarker ||
                                Math.Abs(args.X - MouseDownPos.X) > 8 || Math.Abs(args.Y - MouseDownPos.Y) > 8)
                            {
                                // we are in drag mode
                                inMouseOperation = true;
                                // Once dragging, the release must not also raise a click.
                                cancelMouseClickEvent = true;
                            }
                        }
                        else
                        {
                            if (mouseMode == MouseModes.DrawRectangle)
                            {
                                // With MouseZooming None no rubber band is drawn.
                                if (mouseZooming != ScrollBars.None)
                                {
                                    // zoom graphically
                                    using (Graphics g = CreateGraphics())
                                    {
                                        // Draws on a copy so paintDataBMP stays clean for the next
                                        // move.
                                        using (Bitmap zoomingBuffer = new Bitmap(paintDataBMP))
                                        {
                                            using (Graphics zoomingBufferGraphics = Graphics.FromImage(zoomingBuffer))
                                            {
                                                Pen selectionPen = new Pen(SystemColors.Highlight);

                                                // The buffer is only as large as the channel area,
                                                // so mouse points are shifted into channel-local
                                                // coordinates.
                                                Point p1 = new Point(MouseDownPos.X - channelRectangle.X, MouseDownPos.Y - channelRectangle.Y);
                                                Point p2 = new Point(args.X - channelRectangle.X, args.Y - channelRectangle.Y);
                                                switch (mouseZooming)
                                                {
                                                    // A line at the current Y from the press X to the
                                                    // current X, with 3-pixel ticks at both ends.
                                                    case ScrollBars.Horizontal:
                                                        Point p1a = new Point(p1.X, p2.Y);

                                                        // zooming in X direction
                                                        zoomingBufferGraphics.DrawLine(selectionPen, p1a, p2);
                                                        zoomingBufferGraphics.DrawLine(selectionPen, p2.X, p2.Y - 1, p2.X, p2.Y + 1);
                                                        zoomingBufferGraphics.DrawLine(selectionPen, p1a.X, p1a.Y - 1, p1a.X, p1a.Y + 1);
                                                        break;
                                                    // A line at the current X from the press Y to the
                                                    // current Y, with 3-pixel ticks at both ends.
                                                    case ScrollBars.Vertical:
                                                        Point p2a = new Point(p2.X, p1.Y);

                                                        // zooming in Y direction
                                                        zoomingBufferGraphics.DrawLine(selectionPen, p2a, p2);
                                                        zoomingBufferGraphics.DrawLine(selectionPen, p2.X - 1, p1.Y, p2.X + 1, p1.Y);
                                                        zoomingBufferGraphics.DrawLine(selectionPen, p2.X - 1, p2.Y, p2.X + 1, p2.Y);
                                                        break;
                                                    // Normalized so that dragging up or left still gives
                                                    // a positive size; filled at alpha 100 of 255, then
                                                    // outlined.
                                                    case ScrollBars.Both:
                                                        Point p1b = new Point(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y));
                                                        Size p2b = new Size(Math.Abs(p1.X - p2.X), Math.Abs(p1.Y - p2.Y));
                                                        Rectangle rect = new Rectangle(p1b, p2b);

                                                        SolidBrush b = new SolidBrush(Color.FromArgb(100, SystemColors.Highlight));
                                                        zoomingBufferGraphics.FillRectangle(b, rect);
                                                        zoomingBufferGraphics.DrawRectangle(selectionPen, rect);
                                                        break;
                                                }
                                            }
                                            // Drawn straight to the screen outside OnPaint; the
                                            // next paint replaces it.
                                            g.DrawImageUnscaledAndClipped(zoomingBuffer, channelRectangle);
                                        }
                                    }
                                }
                            }
                            if (mouseMode == MouseModes.DrawMarker)
                            {
                                // The marker is replaced rather than moved: it is removed,
                                // recreated at the mouse's value on its axis with the same pen and
                                // menu, and added back. activeMarker then refers to the new
                                // object.
                                if (activeMarker is HorizontalLine)
                                {
                                    for (int i = 0; i < AxesY.Count; i++)
                                    {
                                        // Remove succeeds only on the axis that owns the marker,
                                        // so only that axis recreates it.
                                        if (AxesY[i].Marker.Remove(activeMarker))
                                        {
                                            // mousepos now has the signal value of this axis
                                            HorizontalLine l = new HorizontalLine(AxesY[i].ScreenToSignalY(MouseMovePos.Y));
                                            l.Pen = ((HorizontalLine)activeMarker).Pen;
                                            l.ContextMenu = activeMarker.ContextMenu;
                                            l.Canvas = AxesY[i];
                                            AxesY[i].Marker.Add(l);
                                            activeMarker = l;
                                            invalidated = true;
                                        }
                                    }
                                }
                                if (mouseMode == MouseModes.DrawMarker)
                                {
                                    if (activeMarker is VerticalLine)
                                    {
                                        // Vertical lines belong to the x axis and are replaced in
                                        // the same way, at the mouse's X value.
                                        if (xAxis.Marker.Remove(activeMarker))
                                        {
                                            VerticalLine l = new VerticalLine(xAxis.ScreenToSignalX(MouseMovePos.X));
                                            l.Pen = ((VerticalLine)activeMarker).Pen;
                                            l.ContextMenu = activeMarker.ContextMenu;
                                            l.Canvas = xAxis;
                                            xAxis.Marker.Add(l);
                                            activeMarker = l;
                                            invalidated = true;
                                        }
                                    }
                                }
                            }
                            // Channel 0's Y range is used for both signal points. The current
                            // point is clamped so ClientToSignal cannot throw; the press point was
                            // inside the channel area.
                            if (mouseMode == MouseModes.DrawPosition)
                            {
                                using (Graphics g = CreateGraphics())
                                {
                                    using (Bitmap zoomingBuffer = new Bitmap(paintDataBMP))
                                    {
                                        using (Graphics zoomingBufferGraphics = Graphics.FromImage(zoomingBuffer))
                                        {
                                            Point p1 = new Point(MouseDownPos.X - channelRectangle.X, MouseDownPos.Y - channelRectangle.Y);
                                            Point p2 = new Point(args.X - channelRectangle.X, args.Y - channelRectangle.Y);
                                            OnMouseModeUserPaint(new MouseModeUserPaintEventArgs(zoomingBufferGraphics,
                                                new Rectangle(0, 0, zoomingBuffer.Width, zoomingBuffer.Height),
                                                p1, p2, ClientToSignal(0, MouseDownPos), ClientToSignal(0, LimitToScreen(args.Location))));
                                        }
                                        g.DrawImageUnscaledAndClipped(zoomingBuffer, channelRectangle);
                                    }
                                }
                            }
                        }
                    }
                }
                else  // user has moved mouse in button area
                {
                    // change mouse icon etc.
                    if (channelRectangle.Contains(args.Location))
                    {
                        // Without a press inside the channel area, hovering sets mouseMode
                        // directly, bypassing the MouseMode setter: DrawMarker over a marker,
                        // DrawRectangle elsewhere.
                        activeMarker = getMarkerAt(args.Location);
                        if (activeMarker != null)
                        {
                            Cursor.Current = activeMarker.Cursor;
                            mouseMode = MouseModes.DrawMarker;
                        }
                        else
                        {
                            Cursor.Current = this.Cursor;
                            mouseMode = MouseModes.DrawRectangle;
                        }
                        activeAxis = null;
                    }
                    else
                    {
                        // Outside the channel area, the axis under the mouse supplies the cursor
                        // through its Scrollable. With no axis there, a NotScrollable supplies it.
                        activeAxis = getAxisControlAt(args.Location);
                        IScrollable sc = new NotScrollable();
                        if (activeAxis != null)
                        {
                            sc = activeAxis.Scrollable;
                        }
                        // An axis may return a null Scrollable; the control's own cursor is then
                        // used.
                        if (sc != null)
                        {
                            Cursor.Current = sc.Cursor;
                        }
                        else
                        {
                            Cursor.Current = this.Cursor;
                        }
                        activeMarker = null;
                    }
                }
            }
            base.OnMouseMove(args);
            if (MouseInteractable)
            {
                // Refresh paints synchronously, so a dragged marker moves with the mouse.
                if (invalidated)
                {
                    Refresh();
                }
                // Raised with null args, and only while MouseInteractable is true.
                if (CursorMoved != null)
                {
                    CursorMoved(this, null);
                }
            }
        }

        protected override void OnMouseClick(MouseEventArgs args)
        {
            if (!cancelMouseClickEvent)
            {
                base.OnMouseClick(args);
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            if (!cancelMouseClickEvent)
            {
                base.OnMouseDoubleClick(e);
            }
        }

        protected override void OnMouseUp(MouseEventArgs args)
        {
            bool invalidated = false;
            // A right release over an axis or marker that has a context menu shows that menu and
            // returns before the drag state below is reset.
            if (args.Button == MouseButtons.Right)
            {
                MouseUpPos = args.Location;
                if (activeAxis != null)
                {
                    // show context menu 
                    if (activeAxis.ContextMenu != null)
                    {
                        activeAxis.ContextMenu.Show(this, args.Location);
                        return;
                    }
                }
                if (activeMarker != null)
                {
                    // show context menu 
                    if (activeMarker.ContextMenu != null)
                    {
                        activeMarker.ContextMenu.Show(this, args.Location);
                        return;
                    }
                }
            }
            if (inMouseOperation)
            {
                if (mouseDownInChannelRect)
                {
                    if (mouseMode == MouseModes.DrawRectangle)
                    {
                        // Drawing the snapshot back erases the rubber band. The snapshot is then
                        // released, and the next paint takes a new one.
                        using (Graphics g = this.CreateGraphics())
                        {
                            g.DrawImageUnscaled(paintDataBMP, channelRectangle.Location);
                        }
                        paintDataBMP.Dispose();
                        paintDataBMP = null;

                        MouseUpPos = args.Location;
                        // The release point is clamped into channelRectangle so ClientToSignal
                        // cannot throw.
                        if (MouseUpPos.X < channelRectangle.Left)
                        {
                            MouseUpPos = new Point(channelRectangle.Left, MouseUpPos.Y);
                        }
                        if (MouseUpPos.X > channelRectangle.Right)
                        {
                            MouseUpPos = new Point(channelRectangle.Right, MouseUpPos.Y);
                        }
                        if (MouseUpPos.Y < channelRectangle.Top)
                        {
                            MouseUpPos = new Point(MouseUpPos.X, channelRectangle.Top);
                        }
                        if (MouseUpPos.Y > channelRectangle.Bottom)
                        {
                            MouseUpPos = new Point(MouseUpPos.X, channelRectangle.Bottom);
                        }
                        // All signal points are computed before any range changes, because the
                        // conversions read the current ranges.
                        PointD a1 = ClientToSignal(0, MouseDownPos);
                        PointD a2 = ClientToSignal(0, MouseUpPos);
                        RangeD r2 = new RangeD(a1.X, a2.X);
                        RangeD[] r1 = new RangeD[channel.Count];

                        // Each channel converts the same screen Y with its own Y range, so each
                        // channel gets its own zoomed range.
                        for (int i = 0; i < channel.Count; i++)
                        {
                            r1[i] = new RangeD(
                                channel[i].ScreenToSignal(MouseDownPos).Y, channel[i].ScreenToSignal(MouseUpPos).Y);
                        }
                        if (mouseZooming == ScrollBars.Horizontal ||
                            mouseZooming == ScrollBars.Both)
                        {
                            // This triggers OnRangeXChanged, which autoscales Y. The vertical zoom
                            // below is applied afterward, so with Both the selected Y ranges win.
                            rangeX.Set(r2);
                        }
                        if (mouseZooming == ScrollBars.Vertical ||
                            mouseZooming == ScrollBars.Both)
                        {
                            for (int i = 0; i < channel.Count; i++)
                            {
                                channel[i].yRange.Set(r1[i]);
                            }
                        }
                        invalidated = true;
                    }
                    // WinForms raises Click and MouseClick before MouseUp, so the suppressed click
                    // has already passed when this is cleared.
                    cancelMouseClickEvent = false;
                }
            }
            // Every release ends a drag and a channel press, whatever button or mode.
            inMouseOperation = false;
            mouseDownInChannelRect = false;
            base.OnMouseUp(args);
            if (invalidated && MouseInteractable)
            {
                if (MouseZoomed != null)
                {
                    // Raised after any rectangle drag, even with MouseZooming None.
                    MouseZoomed(this, null);
                }
            }
        }

        #endregion

        #region - - Layout

        protected override void OnBackColorChanged(EventArgs e)
        {
            penBackground = new Pen(BackColor);
            brushBackground = new SolidBrush(BackColor);
            base.OnBackColorChanged(e);
        }

        protected override void OnForeColorChanged(EventArgs e)
        {
            penForeground = new Pen(ForeColor);
            brushForeground = new SolidBrush(ForeColor);
            base.OnForeColorChanged(e);
        }

        protected override void OnResize(EventArgs args)
        {
            // Client area minus Padding; DoLayout places everything inside it. Example: 400×300
            // with padding 8 gives (8, 8, 384, 284).
            contentRectangle = new Rectangle(
                ClientRectangle.X + Padding.Left, ClientRectangle.Y + Padding.Top,
                ClientRectangle.Width - Padding.Horizontal, ClientRectangle.Height - Padding.Vertical);
            Invalidate();
            base.OnResize(args);
        }

        protected override void OnPaddingChanged(EventArgs args)
        {
            contentRectangle = new Rectangle(
                ClientRectangle.X + Padding.Left, ClientRectangle.Y + Padding.Top,
                ClientRectangle.Width - Padding.Horizontal, ClientRectangle.Height - Padding.Vertical);
            Invalidate();
            base.OnPaddingChanged(args);
        }

        protected override void OnLayout(LayoutEventArgs args)
        {
            // base.OnLayout is not called; all arrangement is done in DoLayout.
            DoLayout();
        }

        /// <summary>
        /// Arranges title, labels, axis' and channels within the content rectangle.
        /// </summary>
        protected virtual void DoLayout()
        {
            // Does nothing until every label and axis exists, since property changes during
            // construction can call it earlier.
            if (titleLabel != null && xLabel != null && xAxis != null && yLabel != null && yAxis != null)
            {
                // Vertical order: title at the top, x label at the bottom, x axis just above it,
                // and channels between the title and the x axis.
                Rectangle titleRect = new Rectangle(contentRectangle.X, contentRectangle.Y, contentRectangle.Width, titleLabel.PreferredHeight);
                if (!titleLabel.Visible)
                {
                    titleRect.Height = 0;
                }

                Rectangle xLabelRect;
                if (xLabel.Visible)
                {
                    xLabelRect = new Rectangle(contentRectangle.X, contentRectangle.Bottom - xLabel.PreferredHeight, contentRectangle.Width, xLabel.PreferredHeight);
                }
                else
                {
                    xLabelRect = new Rectangle(contentRectangle.X, contentRectangle.Bottom, contentRectangle.Width, 0);
                }

                Rectangle xAxisRect;
                if (xAxis.Visible)
                {
                    int height = xAxis.AxisControl.GetPreferredSize(new Size(contentRectangle.Width, 0)).Height;
                    xAxisRect = new Rectangle(contentRectangle.X, xLabelRect.Top - height, contentRectangle.Width, height);
                }
                else
                {
                    xAxisRect = new Rectangle(contentRectangle.X, xLabelRect.Top, contentRectangle.Width, 0);
                }

                // Provisional full width; X and width are narrowed once the y axes are placed.
                channelRectangle = new Rectangle(contentRectangle.X, titleRect.Bottom, contentRectangle.Width, xAxisRect.Top - titleRect.Bottom);

                Rectangle yLabelRect;
                if (yLabel.Visible)
                {
                    yLabelRect = new Rectangle(contentRectangle.Left, channelRectangle.Top, yLabel.PreferredWidth, channelRectangle.Height);
                }
                else
                {
                    yLabelRect = new Rectangle(contentRectangle.Left, channelRectangle.Top, 0, channelRectangle.Height);
                }

                // left axis' flow from the y label to the right, right axis' from the content border to the left
                Rectangle[] yAxisRects = new Rectangle[yAxis.Count];
                Rectangle leftAxesRect = new Rectangle(yLabelRect.Right, channelRectangle.Top, 0, channelRectangle.Height);
                Rectangle rightAxesRect = new Rectangle(contentRectangle.Right, channelRectangle.Top, 0, channelRectangle.Height);
                for (int i = 0; i < yAxis.Count; i++)
                {
                    if (yAxis[i].Alignment == LeftRightAlignment.Left)
                    {
                        if (yAxis[i].AxisControl.Visible)
                        {
                            // A fixed width replaces the preferred width for left axes only.
                            Size size = fixedWidthForAllYAxes.HasValue
                                ? new Size(fixedWidthForAllYAxes.Value, leftAxesRect.Height)
                                : yAxis[i].AxisControl.GetPreferredSize(new Size(0, leftAxesRect.Height));
                            yAxisRects[i] = new Rectangle(leftAxesRect.Right, leftAxesRect.Top, size.Width, leftAxesRect.Height);
                            // The left block grows rightward by each visible axis's width; hidden
                            // axes get zero width at the current edge.
                            leftAxesRect = new Rectangle(leftAxesRect.Left, leftAxesRect.Top, leftAxesRect.Width + yAxisRects[i].Width, leftAxesRect.Height);
                        }
                        else
                        {
                            yAxisRects[i] = new Rectangle(leftAxesRect.Right, leftAxesRect.Top, 0, leftAxesRect.Height);
                        }
                    }
                    else
                    {
                        if (yAxis[i].AxisControl.Visible)
                        {
                            int width = yAxis[i].AxisControl.GetPreferredSize(new Size(0, rightAxesRect.Height)).Width;
                            // Right axes are placed leftward from the content's right edge, so the
                            // first one in the list is outermost.
                            yAxisRects[i] = new Rectangle(rightAxesRect.Left - width, rightAxesRect.Top, width, rightAxesRect.Height);
                            rightAxesRect = new Rectangle(yAxisRects[i].Left, rightAxesRect.Top, rightAxesRect.Width + yAxisRects[i].Width, rightAxesRect.Height);
                        }
                        else
                        {
                            yAxisRects[i] = new Rectangle(rightAxesRect.Left, rightAxesRect.Top, 0, rightAxesRect.Height);
                        }
                    }
                }

                channelRectangle.X = leftAxesRect.Right;
                // Example: content width 600, y label 20, left axes 50 and 40, right axis 30 gives
                // channels 460 wide starting 110 px right of the content's left edge.
                channelRectangle.Width = contentRectangle.Width - yLabelRect.Width - leftAxesRect.Width - rightAxesRect.Width;
                // The x axis and x label are aligned to the channel area rather than the full
                // width.
                xAxisRect.X = xLabelRect.X = channelRectangle.X;
                xAxisRect.Width = xLabelRect.Width = channelRectangle.Width;

                titleLabel.Location = titleRect.Location;
                titleLabel.Size = titleRect.Size;
                xLabel.Location = xLabelRect.Location;
                xLabel.Size = xLabelRect.Size;
                xAxis.AxisControl.Location = xAxisRect.Location;
                xAxis.AxisControl.Size = xAxisRect.Size;

                for (int i = 0; i < yAxis.Count; i++)
                {
                    yAxis[i].AxisControl.Location = yAxisRects[i].Location;
                    yAxis[i].AxisControl.Size = yAxisRects[i].Size;
                }
                // Every channel gets the same rectangle, so channels are overlaid whatever
                // ChannelLayout says.
                for (int i = 0; i < channel.Count; i++)
                {
                    channel[i].Location = channelRectangle.Location;
                    channel[i].Size = channelRectangle.Size;
                }
            }
        }
        #endregion

        #region - - Painting

        protected override void OnPaint(PaintEventArgs args)
        {
            // Exceptions from painting are discarded, which leaves the frame partly drawn.
            base.OnPaint(args);
            try
            {
                PaintSignalView(args.Graphics, args.ClipRectangle);
            }
            catch { }
        }

        protected void PaintSignalView(Graphics g, Rectangle area)
        {
            // default paint background
            PaintSignalViewBackground(g, area, area);

            // Simple controls paint in list order, so later entries appear on top.
            foreach (SimpleControl seControl in simpleControls)
            {
                if (seControl.Visible)
                {
                    // paint every control custom controls added to this container.
                    seControl.Paint(new PaintEventArgs(g, area));
                }
            }
            if (channelRectangle.Width > 0 && channelRectangle.Height > 0)
            {
                // Markers are clipped to the channel area, and the state is restored so the frame
                // below is drawn unclipped.
                GraphicsState state = g.Save();

                g.SetClip(new Rectangle(channelRectangle.Location, new Size(channelRectangle.Width, channelRectangle.Height)));
                // The frame's right and bottom lines fall at Right-2 and Bottom-2.
                g.DrawRectangle(new Pen(ForeColor), channelRectangle.X, channelRectangle.Y,
                    channelRectangle.Width - 2, channelRectangle.Height - 2);
                paintMarkers(new PaintEventArgs(g, area));
                g.Restore(state);
            }
            g.DrawRectangle(new Pen(ForeColor), channelRectangle.X, channelRectangle.Y,
                channelRectangle.Width - 2, channelRectangle.Height - 2);

            // The snapshot is refreshed after each paint while no press is active, so a rubber
            // band or user paint starts from the latest picture.
            if (!mouseDownInChannelRect)
            {
                if (!creating_image)
                {
                    try
                    {
                        // ChannelAsBmp calls DrawToBitmap, which runs this method again; the flag
                        // stops that nested run from taking another snapshot.
                        creating_image = true;
                        Bitmap oldPaintDataBMP = paintDataBMP;
                        paintDataBMP = ChannelAsBmp(channelRectangle);
                        // The old bitmap is disposed only after the new one exists.
                        oldPaintDataBMP?.Dispose();
                    }
                    finally
                    {
                        creating_image = false;
                    }
                }
            }

        }

        /// <summary>
        /// Renders markers only. This function is called from within OnPaint after
        /// rendering the SignalView's channels including their signals.
        /// </summary>
        /// <param name="args">The PaintEventArgs object provided by the needed OnPaint function.</param>
        protected void paintMarkers(PaintEventArgs args)
        {
            // The view's own markers get the channel area and X range but a NaN Y range.
            MarkerScreenArgs msa = new MarkerScreenArgs(this.channelRectangle, this.rangeX, RangeD.NaN);

            // paint channels markers
            foreach (SignalViewChannel ch in channel)
            {
                ch.PaintMarkers(args);
            }


            // paint axis markers
            foreach (SignalViewAxis ya in this.AxesY)
            {
                ya.PaintMarkers(args);
            }
            this.XAxis.PaintMarkers(args);

            // paint own markers
            lock (this.markerLock)
            {
                // A marker is skipped when its X range misses rangeX, or when its Y range starts
                // at negative infinity or ends at positive infinity.
                foreach (Marker marker in this.marker)
                {
                    if (marker != null)
                    {
                        // check if the marker is visible
                        if (rangeX.Intersects(marker.RangeX) &&
                            !double.IsNegativeInfinity(marker.RangeY.Low) &&
                            !double.IsPositiveInfinity(marker.RangeY.High))
                        {
                            marker.RaisePaint(args, msa);
                        }
                    }
                }
            }
        }

        protected override void OnPaintBackground(PaintEventArgs args)
        {
            // Fills the whole client area, not only the clip area; the grid is still given the
            // clip area.
            PaintSignalViewBackground(args.Graphics, args.ClipRectangle, ClientRectangle);
        }

        private void PaintSignalViewBackground(Graphics g, Rectangle area, Rectangle client)
        {
            g.FillRectangle(brushBackground, client);

            // draw channels with with signals
            if (channelRectangle.Height > 0 && channelRectangle.Width > 0)
            {
                g.FillRectangle(brushChannelBackground, channelRectangle);
                if (grid != null)
                {
                    // The grid takes its Y range from channel[MasterYAxis], using that index as a
                    // channel index.
                    grid.Draw(g, channelRectangle, rangeX, channel[MasterYAxis].RangeY, area);
                }
            }
        }
        #endregion

        #region - - Invoking

        /// <summary>
        /// Raises the <see cref="E:MouseModeUserPaint"/> event.
        /// </summary>
        /// <param name="args">A <see cref="MouseModeUserPaintEventArgs"/> instance containing the event data.</param>
        protected virtual void OnMouseModeUserPaint(MouseModeUserPaintEventArgs args)
        {
            if (MouseModeUserPaint != null)
            {
                MouseModeUserPaint(this, args);
            }
        }

        #endregion

        #region - - Utilities

        #region - Methods

        /// <summary>
        /// Function provides simple decimation of x/y data, which yields vector graphics for drawing.
        /// If a decimated data set is not to be smaller than the current drawing area (bitmap drawing)
        /// numPoints should be double as large as the width in pixel of the canvas to display the data on.
        /// </summary>
        /// <param name="s">The signal whose data is decimated.</param>
        /// <param name="numPoints">Count of new data points to produce.</param>
        protected RangeD[] decimateData(Signal s, int numPoints)
        {
            // Only SignalS and SignalD are handled; any other signal type gives null.
            if (s is SignalS)
            {
                return decimateData((SignalS)s, numPoints);
            }
            if (s is SignalD)
            {
                return decimateData((SignalD)s, numPoints);
            }
            return null;
        }

        /// <summary>
        /// Function provides simple decimation of x/y data, which yields vector graphics for drawing.
        /// If a decimated data set is not to be smaller than the current drawing area (bitmap drawing)
        /// numPoints should be double as large as the width in pixel of the canvas to display the data on.
        /// </summary>
        /// <param name="s">The signal whose data is decimated.</param>
        /// <param name="numPoints">Count of new data points to produce.</param>
        protected RangeD[] decimateData(SignalS s, int numPoints)
        {
            // calculated decimated data
            RangeD[] t = new RangeD[numPoints];
            // Example: 1000 samples into 200 points gives an increment of 5. Bucket i runs from
            // the previous end to min(5(i+1), 999), so neighbouring buckets share one sample.
            double increment = (double)s.Data.Length / numPoints;
            if (drawingMethod == DrawingMethods.MinMax)
            {
                int istart, iend = 0;
                for (int i = 0; i < numPoints; i++)
                {
                    istart = iend;
                    // Capped at the last index, so the final bucket never reads past the data.
                    iend = (int)Math.Min((i + 1) * increment, s.Data.Length - 1);
                    t[i] = (RangeD)ArrayTools.Range(s.Data, istart, iend);
                }
            }
            return t;
        }

        /// <summary>
        /// Function provides simple decimation of x/y data, which yields vector graphics for drawing.
        /// If a decimated data set is not to be smaller than the current drawing area (bitmap drawing)
        /// numPoints should be double as large as the width in pixel of the canvas to display the data on.
        /// </summary>
        /// <param name="s">The signal whose data is decimated.</param>
        /// <param name="numPoints">Count of new data points to produce.</param>
        protected RangeD[] decimateData(SignalD s, int numPoints)
        {
            // calculated decimated data
            RangeD[] t = new RangeD[numPoints];
            // Same bucketing as the SignalS overload.
            double increment = (double)s.Data.Length / numPoints;
            if (drawingMethod == DrawingMethods.MinMax)
            {
                int istart, iend = 0;
                for (int i = 0; i < numPoints; i++)
                {
                    istart = iend;
                    iend = (int)Math.Min((i + 1) * increment, s.Data.Length - 1);
                    t[i] = ArrayTools.Range(s.Data, istart, iend);
                }
            }
            return t;
        }

        /// <summary>
        /// Converts a decimated data set into a GDI+ path for drawing.
        /// The tuple of raw x and y values are found as follows:
        /// d        = n_samples / pix_wide
        /// sam_num1 = int(start_pix * d)
        /// sam_num2 = int(end_pix   * d) - 1
        /// ydatasub = signal.ydata[sam_num1: sam_num2]
        /// min1     = min(ydatasub)
        /// max1     = max(ydatasub)
        /// convert min1/max1 to pixel coordinates while flipping up/down and return values
        /// </summary>
        /// <param name="data">The decimated data.</param>
        /// <param name="args">The paint arguments.</param>
        protected GraphicsPath paintDecimatedData(RangeD[] data, PaintEventArgs args)
        {
            GraphicsPath p = default(GraphicsPath);
            Rectangle r = default(Rectangle);
            double ratioXdataToClient = double.MinValue;
            int iStart = 0, iEnd = 0, n = data.Length;
            int pixMinY = 0, pixMaxY = 0;
            // Needs at least one data entry per client pixel column; fewer throws.
            if (n < this.ClientRectangle.Width)
            {
                throw new Exception("vector decimation not yet implemented");
            }
            // loop through horizontal pixels to build a new graphics path 
            p = new GraphicsPath();
            r = new Rectangle(this.ClientRectangle.Location, this.ClientRectangle.Size);
            // Example: 2000 entries over 500 pixels gives a ratio of 4, so column i merges entries
            // 4i through 4(i+1).
            ratioXdataToClient = (double)(data.Length) / r.Width;
            if (drawingMethod == DrawingMethods.MinMax)
            {
                for (int i = 0; i < r.Width; i++)
                {
                    iStart = iEnd;
                    iEnd = Math.Min((int)((i + 1) * ratioXdataToClient), data.Length - 1);
                    // Data values become pixel rows as paintDataConstX + value ×
                    // paintDataConstFactor.
                    RangeD signalYRange = paintDataConstX + ArrayTools.Range(data, iStart, iEnd) * paintDataConstFactor;
                    pixMinY = (int)(signalYRange.Low);
                    pixMaxY = (int)(signalYRange.High);
                    // Spans 0 to 4 pixels tall are drawn as a one-pixel dash at the minimum;
                    // taller or inverted spans are drawn as a vertical bar.
                    if (pixMaxY - pixMinY < 5 && pixMaxY - pixMinY > -1)
                    {
                        // only fill current screen position without bars
                        p.StartFigure();
                        p.AddLine(r.Left + i, pixMinY, r.Left + i + 1, pixMinY);
                        continue;
                    }
                    // construct vertical bar
                    p.StartFigure();
                    p.AddLine(r.Left + i, pixMinY, r.Left + i, pixMaxY);
                }
            }
            return p;
        }
        #endregion

        #endregion

        #endregion

        #region - ISimpleParent implementation

        Point ISimpleContainer.PointToRoot(Point p)
        {
            // SignalView is the root container, so points need no translation.
            return p;
        }

        /// <summary>
        /// Any child's layout change relayouts the whole view.
        /// </summary>
        void ISimpleContainer.InvalidateLayout()
        {
            DoLayout();
        }

        void ISimpleContainer.InvalidateLayout(SimpleControl c)
        {
            DoLayout();
        }

        ICollection<SimpleControl> ISimpleContainer.Controls
        {
            get { return simpleControls; }
        }

        void ISimpleContainer.Invalidate()
        {
            Invalidate();
        }

        void ISimpleContainer.Invalidate(Rectangle area)
        {
            Invalidate(area);
        }

        Graphics ISimpleContainer.CreateGraphics()
        {
            return CreateGraphics();
        }

        #endregion

    }
}
