#pragma warning disable CA1416
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;

using BrivaVik;
using System.Runtime.CompilerServices;
using BrivaVik.Ranges;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using SimpleControls;
using BrivaVik.Signals;

namespace BrivaVik.Controls
{
    #region SignalViewChannel

    /// <summary>
    /// Provides a channel of the <see cref="SignalView"/> control that plots a single signal.</summary>
    public class SignalViewChannel : SimpleControl, ISignalViewChannel, IMarkerCanvas, IChangeable
    {
        #region class members
        //

        private readonly SignalView signalView;

        #region properties

        internal string text;
        /// <summary>Gets or sets an arbitrary string associated with this channel.</summary>
        /// <value>An arbitrary string.</value>
        public string Text { get => text; set => text = value; }

        /// <summary>Gets or sets a pen to be used for drawing this channel.</summary>
        public Pen Pen { get => pen; set => pen = signalPen = basePen = value; }

        /// <summary>Gets or sets a drawing method to be used for drawing this channel.</summary>
        public DrawingMethods DrawingMethod { get => drawingMethod; set => drawingMethod = value; }

        /// <summary>This property has been removed.</summary>
        /// <value>Returns <see cref="AutoScaleY"/> while the view scales along x automatically, otherwise <see langword="false"/>; assignments are ignored.</value>
        [Obsolete()]
        public bool AutoScale
        {
            get => signalView.autoScaleX ? autoScaleYEnabled : AutoScaleX;
            set { }
        }
        /// <summary>This property has been removed.</summary>
        /// <value>Always <see langword="false"/>; setting it throws a <see cref="NotSupportedException"/>.</value>
        public bool SeparateRangeX
        {
            get => false;
            set => throw new NotSupportedException();
        }

        /// <summary>
        /// Gets or sets a value indicating wheter the signal's range along the x axis is derived from <see cref="SignalView.autoScaleXNow"/>.
        /// </summary>
        /// <value>Setting this property to <see langword="true"/> calls the view's <see cref="SignalView.autoScaleXNow"/> method.</value>
        public bool AutoScaleX
        {
            get => signalView.autoScaleX;
            set => signalView.AutoScaleX = value;
        }
        /// <summary>Gets or sets the range of this signal along the x axis to be plotted.</summary>
        public RangeD RangeX
        {
            get => signalView.rangeX;
            set
            {
                var r = value.Length;
                signalView.RangeX = value;
            }
        }

        /// <summary>This property has been removed.</summary>
        /// <value>Returns <see langword="true"/> if the channel is not attached to an axis; assignments are ignored.</value>
        [Obsolete()]
        public bool SeparateRangeY
        {
            get => axisY == null;
            set { }
        }

        internal bool autoScaleYEnabled;
        /// <summary>
        /// Gets or sets a value indicating whether the channel's range along the y axis is adjusted such that the signal is 
        /// optimally presented after <see cref="Signal"/> or <see cref="RangeX"/> have changed.
        /// The value can be modified by assigning a <see cref="AutoScaleYModes"/> value to <see cref="AutoScaleYMode"/> and 
        /// <see cref="AutoScaleYRanges"/> value to <see cref="AutoScaleYRange"/>.
        /// </summary>
        /// <value>If set to <see langword="true"/>, the range of the containing <see cref="SignalView"/> along the y axis is automatically adjusted
        /// when ever either the channel's <see cref="Signal"/> or <see cref="RangeX"/> property is changed. 
        /// </value>
        /// <seealso cref="AutoScaleYNow"/>
        public bool AutoScaleY
        {
            get => autoScaleYEnabled;
            set
            {
                autoScaleYEnabled = value;

                for (int index = 0; index < signalView.channel.Count; index++)
                {
                    if (signalView.channel[index].axisY == axisY)
                        signalView.channel[index].autoScaleYEnabled = autoScaleYEnabled;
                }

                if (autoScaleYEnabled) autoScaleYNow();
            }
        }

        internal AutoScaleYModes autoScaleYMode;
        /// <summary>
        /// Gets or sets values indicating how <see cref="AutoScaleY"/> adjusts <see cref="RangeY"/>.
        /// </summary>
        /// <value>The value to be assigned to <see ref="autoScaleYMode">autoScaleYMode</see>. The default value is 
        /// <see cref="AutoScaleYModes.Free"/>.</value>
        /// <seealso cref="SignalView.AutoScaleYMode"/>
        [DefaultValue(AutoScaleYModes.Free)]
        public AutoScaleYModes AutoScaleYMode
        {
            get => autoScaleYMode;
            set
            {
                if (autoScaleYMode != value)
                {
                    autoScaleYMode = value;
                    autoScaleYNow();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating wheter <see cref="AutoScaleY"/> considers the full signal or the visible parts of it.
        /// </summary>
        /// <value>The new value of <see cref="autoScaleYRange">autoScaleYRange</see>. The default is 
        /// <see cref="AutoScaleYRanges.Visible"/>.</value>
        /// <seealso cref="SignalView.AutoScaleYRange"/>
        [DefaultValue(AutoScaleYRanges.Visible)]
        public AutoScaleYRanges AutoScaleYRange
        {
            get => autoScaleYRange;
            set
            {
                if (autoScaleYRange != value)
                {
                    autoScaleYRange = value;
                    autoScaleYNow();
                }
            }
        }

        internal SignalViewAxis axisY = null;
        /// <summary>Gets or sets the axis that will be used for ploving this channel.</summary>
        /// <value>The value to be assigned to <see ref="axisY">axisY</see>.</value>
        public SignalViewAxis AxisY
        {
            get => axisY;
            set
            {
                if (axisY != value)
                {
                    if (value.View != signalView)
                        throw new Exception("The channel did not belong to this " + signalView.GetType().Name + ".");

                    if (!signalView.yAxis.Contains(value))
                        throw new Exception("The specified axis did not belong to this " + signalView.GetType().Name + ".");

                    if (yRange != null) yRange.Changed -= rangeYChanged;

                    axisY = value;
                    yRange = axisY.AxisControl.Range;
                    yRange.Changed += rangeYChanged;
                    OnAxisYChanged(null);
                }
            }
        }
        /// <summary>Gets or sets the (one based) index of the axis that will be used for ploving this channel.</summary>
        /// <value>The new axis index value.</value>
        [Obsolete()]
        public int AxisYIndex
        {
            get => axisY == null ? -1 : signalView.yAxis.IndexOf(axisY);
            set
            {
                if (value < -1) throw new ArgumentOutOfRangeException("AxisYIndex");
                if (value >= signalView.yAxis.Count) throw new ArgumentOutOfRangeException("AxisYIndex");

                if (signalView.yAxis.IndexOf(axisY) != value)
                {
                    if (yRange != null) yRange.Changed -= rangeYChanged;

                    if (value == -1)
                    {
                        axisY = null;
                        yRange = new RangeD(yRange);
                        yRange.Changed += rangeYChanged;

                        if (autoScaleYEnabled) autoScaleYNow();
                    }
                    else
                    {
                        axisY = signalView.yAxis[value];
                        yRange = axisY.AxisControl.Range;
                        yRange.Changed += rangeYChanged;
                    }
                }
            }
        }

        internal RangeD yRange = new();
        /// <summary>Gets or sets the part of the signal along the y axis that is meant to be displayed.</summary>
        public RangeD RangeY
        {
            get => yRange;
            set
            {
                yRange.Set(value);
                autoScaleYEnabled = false;

                if (axisY != null)
                {
                    for (int index = 0; index < signalView.channel.Count; index++)
                    {
                        if (signalView.channel[index] != null &&
                            signalView.channel[index].axisY == axisY)
                        {
                            signalView.channel[index].yRange = yRange;
                            signalView.channel[index].autoScaleYEnabled = false;
                        }
                    }

                    axisY.AxisControl.Range = value;
                }
            }
        }
        internal AutoScaleYRanges autoScaleYRange = AutoScaleYRanges.Visible;

        internal Pen signalPen, basePen, pen;
        private bool validOffsetScale;
        private double offsetY, scaleY, originY, pixelsPerUnitY;

        private PaintCache path;
        private readonly EventHandler signalChanged;
        private readonly EventHandler rangeYChanged;

        internal Signal signal;
        /// <summary>Gets or sets the signal to be visualized in this view.</summary>
        /// <value>The signal to be displayed.</value>
        public Signal Signal
        {
            get => signal;
            set
            {
                if (signal != value)
                {
                    if (signal != null) signal.Changed -= signalChanged;
                    signal = value;
                    path.isValid = false;

                    if (signal != null) signal.Changed += signalChanged;

                    OnSignalChanged(null);

                    if (signalView.autoScaleX) signalView.autoScaleXNow();
                    if (autoScaleYEnabled) autoScaleYNow();
                    if (axisY != null)
                    {
                        if (signal == null) axisY.AxisControl.Unit = null;
                        else axisY.AxisControl.Unit = signal.UnitY;
                    }
                    Invalidate();
                }
            }
        }

        internal ChangeableList<Marker> markerList = new();
        private readonly MarkerCollection markerCollection;
        /// <summary>Gets the collection of markers associated with this control.</summary>
        public MarkerCollection Marker { get => markerCollection; }
        IList<Marker> ISignalViewChannel.Marker { get => markerCollection; }

        internal DrawingMethods drawingMethod;

        #endregion

        //

        #endregion

        #region class constructors
        //

        /// <summary>Instantiates a new source.</summary>
        /// <param name="signalView">The view that this channel should be part of.</param>
        public SignalViewChannel(SignalView signalView) : base(signalView)
        {
            this.signalView = signalView;

            Margin = new Padding(0);
            Padding = new Padding(0);

            pen = new Pen(Color.Black);
            signalPen = basePen = pen;

            yRange.Changed += rangeYChanged = new EventHandler(OnRangeYChanged);
            signalChanged = new EventHandler(signal_Changed);
            markerList.Changed += new EventHandler(markers_Changed);
            markerCollection = new MarkerCollection(this);
        }
        /// <summary>Instantiates a new source.</summary>
        /// <param name="signalView">The view that this channel should be part of.</param>
        /// <param name="color">The color to use for drawing the signal.</param>
        public SignalViewChannel(SignalView signalView, Color color) : this(signalView)
        {
            pen = signalPen = basePen = new Pen(color);
        }
        #endregion

        #region methods
        //

        /// <summary>Removes all markers.</summary>
        public void ClearMarkers()
        {
            markerList.Clear();
            Invalidate();
        }

        /// <summary>Converts the specified screen location to its corresponding <see cref="SignalD"/> location.</summary>
        /// <param name="p">The location to convert.</param>
        /// <returns>The signal location that corresponds to the given screen location.</returns>
        public PointD ScreenToSignal(Point p)
        {
            return ScreenToSignal(p.X, p.Y);
        }
        /// <summary>Converts the specified screen location to its corresponding <see cref="SignalD"/> location.</summary>
        /// <param name="x">The screen x coordinate.</param>
        /// <param name="y">The screen y coordinate.</param>
        /// <returns>The corresponding signal location.</returns>
        public PointD ScreenToSignal(int x, int y)
        {
            #region check arguments

            var r = signalView.channelRectangle;

            if (r.Right < x) throw new ArgumentOutOfRangeException("x");
            if (x < r.Left) throw new ArgumentOutOfRangeException("x");
            if (y < r.Top) throw new ArgumentOutOfRangeException("y");
            if (r.Bottom < y) throw new ArgumentOutOfRangeException("y");
            #endregion

            //

            var xR = signalView.rangeX;
            return new PointD(
                xR.Low + (x - r.Left) * xR.Length / r.Width,
                yRange.Low + (y - r.Bottom) * yRange.Length / (r.Top - r.Bottom));
        }


        /// <summary>
        /// Paints the signal to the specified graphics. This method does not paint the signal's 
        /// markers, use <see cref="PaintMarkers"/> instead.
        /// </summary>
        /// <param name="args">The arguments needed for drawing, e.g. a <see cref="Graphics"/> and a 
        /// <see cref="Rectangle"/> objects.</param>
        public void paintSignal(PaintEventArgs args)
        {
            // -- check some preconditions
            //
            if (signal == null) return;
            if (signal.Data == null) return;

            // -- if path is valid, draw it; otherwise recalculate it
            //
            if (path.isValid)
            {
                try
                {
                    args.Graphics.DrawPath(Pen, path.path);
                    return;
                }
                catch (Exception)
                {   // path probably invalid
                    path.isValid = false;
                }
            }

            // -- abort if the offsets were not calculated yet
            //
            if (double.IsNaN(offsetY)) return;
            if (double.IsInfinity(offsetY)) return;
            //
            if (double.IsNaN(scaleY)) return;
            if (double.IsInfinity(scaleY)) return;
            //
            #region determine signal's drawing type

            if (signal is Signal1)
            {
                // -- draw a Signal1
                //

                if (signal.Length > 0)
                {
                    if (signal is SignalUS)
                    {
                        if ((path.isValid = (path.path = paintSignal((SignalUS)signal, args, offsetY, scaleY)) != null))
                        {
                            args.Graphics.DrawPath(this.Pen, path.path);
                        }
                    }
                    else if (signal is SignalS)
                    {
                        if ((path.isValid = (path.path = paintSignal((SignalS)signal, args, offsetY, scaleY)) != null))
                        {
                            args.Graphics.DrawPath(this.Pen, path.path);
                        }
                    }
                    else if (signal is SignalSB)
                    {
                        if ((path.isValid = (path.path = paintSignal((SignalSB)signal, args, offsetY, scaleY)) != null))
                        {
                            args.Graphics.DrawPath(this.Pen, path.path);
                        }
                    }
                    else if (signal is SignalI)
                    {
                        if ((path.path = paintSignal((SignalI)signal, args, offsetY, scaleY)) != null)
                        {
                            path.isValid = (path.path != null);
                            args.Graphics.DrawPath(this.Pen, path.path);
                        }
                        else path.isValid = false;
                    }
                    else if (signal is SignalF)
                    {
                        if ((path.path = paintSignal((SignalF)signal, args, offsetY, scaleY)) != null)
                        {
                            path.isValid = true;
                            args.Graphics.DrawPath(this.Pen, path.path);
                        }
                        else path.isValid = false;
                    }
                    else if (signal is SignalD)
                    {
                        if ((path.path = paintSignal((SignalD)signal, args, offsetY, scaleY)) != null)
                        {
                            path.isValid = true;
                            args.Graphics.DrawPath(this.Pen, path.path);
                        }
                        else path.isValid = false;
                    }
                    else
                    {
                        try
                        {
                            signal.Draw(args.Graphics,
                                ClientRectangle, signalView.rangeX, yRange, args.ClipRectangle,
                                this.Pen,
                                this.drawingMethod);
                        }
                        catch (Exception) { } // ignore all exceptions
                    }
                }
            }
            else
            {
                try
                {
                    signal.Draw(args.Graphics,
                        ClientRectangle, signalView.rangeX, yRange, args.ClipRectangle,
                        this.Pen,
                        this.drawingMethod);
                }
                catch (Exception) { } // ignore all exceptions
            }
            #endregion
        }
        /// <summary>Paints the channel's markers to the specified graphics.</summary>
        /// <param name="args">The arguments needed for drawing, e.g. a <see cref="Graphics"/> and a 
        /// <see cref="Rectangle"/> objects.</param>
        public void PaintMarkers(PaintEventArgs args)
        {
            paintMarkers(args);
        }

        /// <summary>Updates <see cref="SignalView.RangeX"/> by calling <see cref="SignalView.AutoScaleXNow"/>.</summary>
        [Obsolete()]
        public void AutoScaleXNow()
        {
            if (signalView.autoScaleX) signalView.autoScaleXNow();
        }
        /// <summary>Forces the <see cref="RangeY"/> range to be updated</summary>
        /// <remarks>In order to force the <b>RangeX</b> range to be updated, use <see cref="AutoScaleXNow"/> instead.</remarks>
        public void AutoScaleYNow()
        {
            if (autoScaleYEnabled) autoScaleYNow();
        }

        //
        public override string ToString()
        {
            return
                this.GetType().Name + ", " +
                "name=" + this.Name + ", " +
                "color=" + this.Pen.Color.ToString() + ", " +
                "signal=" + (this.Signal == null ? "n/a" : this.Signal.ToString()) +
                "";
        }
        #endregion

        #region event raisers

        /// <summary>Raises the <see cref="AxisYChanged"/> event. For more information about handling events, see 
        /// <see langword="Events and Delegates"/>.</summary>
        /// <param name="args">This event's arguments.</param>
        protected void OnAxisYChanged(EventArgs args)
        {
            try
            {
                if (AxisYChanged != null) AxisYChanged(this, args);
            }
            catch { } // ignore all exceptions
        }

        /// <summary>Raises the <see cref="RangeXChanged"/> event.</summary>
        /// <param name="sender">The <b>SignalView</b>.</param>
        /// <param name="args">The arguments.</param>
        protected void OnRangeXChanged(object sender, EventArgs args)
        {
            OnResize(null);
            try
            {
                if (RangeXChanged != null) RangeXChanged(this, args);
            }
            catch { } // ignore all exceptions
        }
        /// <summary>Raises the <see cref="RangeYChanged"/> event.</summary>
        /// <param name="sender">E.g. the <see cref="SignalD"/> being plotted.</param>
        /// <param name="args">The arguments.</param>
        protected void OnRangeYChanged(object sender, EventArgs args)
        {
            OnResize(null);
            try
            {
                if (RangeYChanged != null) RangeYChanged(this, args);
            }
            catch { } // ignore all exceptions
        }
        #endregion

        #region Changed event

        #region Changed event & helper methods

        /// <summary>Retieves a <see cref="RangeD"/> character
        /// of the currently visible part of the signal along the y axis.</summary>
        /// <returns>A new instance of the range.</returns>
        internal RangeD GetVisibleRangeY()
        {
            var rangeX = signalView.rangeX;

            if (signal != null && signal.Length > 0)
                if (rangeX.Intersects(signal.RangeX))
                {
                    var r = rangeX.Intersection(signal.RangeX);

                    // -- determine range of the part of the signal shown
                    //
                    return signal is Signal1 // is instance of Signal1
                        ? ((Signal1)signal).GetRangeY(r)
                        : signal is XYSignal // is instance of XYSignal
                        ? ((XYSignal)signal).GetRangeY(r)
                        : signal.RangeY;
                }

            // -- return NaN
            return new RangeD(double.NaN, double.NaN);
        }
        /// <summary>
        /// Sets <see ref="RangeY"/> such that the signal is optimally visible with the current <see cref="SignalView.RangeX"/>.
        /// No <see cref="SignalViewChannel.Changed"/> event is fired by the owning <see cref="SignalView"/>.
        /// </summary>
        protected void autoScaleYNow()
        {
            // -- use separate or shared range for calculations
            //
            if (axisY == null)
            {
                // -- the range of this signal along y
                RangeD rangeY = GetVisibleRangeY();
                // - check result
                if (double.IsNaN(rangeY.Low) || double.IsNaN(rangeY.High))
                {
                    this.yRange.Set(0, 2);
                    return;
                }
                //
                var fraction = rangeY.Length / 1.0;
                if (fraction == 0)
                    this.yRange.Set(rangeY.Low - 1.0, rangeY.Low + 1.0);
                else
                    this.yRange.Set(
                        rangeY.Low - signalView.signal1RangeYMargin * fraction,
                        rangeY.High + signalView.signal1RangeYMargin * fraction);
            }
            else
            {
                // -- the ranges of all channels displayed in this axis 

                RangeD r, result = null;
                for (int i = 0; i < signalView.channel.Count; i++)
                    if (signalView.channel[i].axisY == axisY)
                    {
                        r = signalView.channel[i].GetVisibleRangeY();
                        if (double.IsNaN(r.Low) || double.IsNaN(r.High)) continue;

                        if (result == null) result = r.Clone();
                        else result = result.Union(r);
                    }
                // - check result
                if (result == null || double.IsNaN(result.Low) || double.IsNaN(result.High))
                {
                    result = new RangeD(0, 2);
                }
                else
                {
                    // - add the view's margin around the result
                    var fraction = result.Length / 1.0;
                    if (fraction == 0)
                        result.Set(result.Low - 1.0, result.Low + 1.0);
                    else
                        result.Set(
                            result.Low - signalView.signal1RangeYMargin * fraction,
                            result.High + signalView.signal1RangeYMargin * fraction);
                }

                // - apply this range to all channels attached to this axis
                //
                axisY.AxisControl.Range = result;

                for (int i = 0; i < signalView.channel.Count; i++)
                {
                    if (signalView.channel[i].axisY == axisY)
                        signalView.channel[i].yRange.Set(result);
                }
            }
        }

        /// <summary>Invalidates the cached signal path and the drawing offsets.</summary>
        /// <param name="args">The event's arguments.</param>
        protected override void OnInvalidate(EventArgs args)
        {
            path.isValid = false;
            validOffsetScale = false;
        }
        /// <summary>Calculates values that define how to map signal units to screen pixels.</summary>
        protected void CalcDrawingOffsetScale()
        {
            var rect = this.ClientRectangle;

            // - calculate pixels per unit
            pixelsPerUnitY = (rect.Top - rect.Bottom) / yRange.Length;
            // - calculate offset by where the signal(along y) is displayed
            originY = (int)(rect.Bottom - yRange.Low * pixelsPerUnitY);
            // - calculate any scaling that should be applied
            //   needed for additional signal transformation
            if (signal != null)
            {
                scaleY = signal.ScaleY * pixelsPerUnitY;
                offsetY = (int)(rect.Bottom - (yRange.Low - signal.OffsetY) * pixelsPerUnitY);
            }
            else
            {
                scaleY = double.NaN;
                offsetY = double.NaN;
            }

            validOffsetScale = true;
        }

        #endregion

        /// <summary>Invalidates the channel whenever it is resized.</summary>
        /// <param name="e">The event's data.</param>
        protected override void OnResize(EventArgs e)
        {
            Invalidate();
        }

        /// <summary>Raises the <see cref="Changed"/> event.</summary>
        /// <param name="args">The argument.</param>
        protected virtual void OnChanged(EventArgs args)
        {
            try
            {
                if (Changed != null) Changed(this, args);
            }
            catch { } // ignore all exceptions
        }

        #region Signal event (de)registration and OnSignalChanged

        // -- this event handler does nothing but raising OnSignalChanged
        //
        /// <summary>Handles events raised by signal objects.</summary>
        /// <param name="sender">The event's sender.</param>
        /// <param name="args">The event's arguments.</param>
        protected void signal_Changed(object sender, EventArgs args)
        {
            OnSignalChanged(null);
        }
        /// <summary>Raises the <see cref="SignalChanged"/> event.</summary>
        /// <param name="args">The event arguments.</param>
        protected virtual void OnSignalChanged(EventArgs args)
        {
            if (signal != null && axisY != null) axisY.AxisControl.Unit = signal.UnitY;
            OnResize(null);
            try
            {
                if (SignalChanged != null) SignalChanged(this, args);
            }
            catch { } // ignore all exceptions
        }

        #endregion

        #region painting

        #region Paint event & helper methods

        /// <summary>Raises the <see cref="Paint"/> event.</summary>
        /// <param name="args">A <see cref="PaintEventArgs"/> that contains the event data.</param>
        protected override void OnPaint(PaintEventArgs args)
        {
            try
            {
                if (!validOffsetScale) CalcDrawingOffsetScale();

                paintSignal(args);
            }
            catch (Exception) { }
        }

        /// <summary>Paints the channel's background.</summary>
        /// <param name="args">The event's arguments.</param>
        protected override void OnPaintBackground(PaintEventArgs args)
        {
            args.Graphics.FillRectangle(new SolidBrush(this.BackColor), args.ClipRectangle);
        }

        /// <summary>Paints the given <see cref="SignalS"/> object.</summary>
        /// <param name="s">The signal to paint.</param>
        /// <param name="args">The painting arguments.</param>
        /// <param name="offset">The offset to be additionaly applied to each data element.</param>
        /// <param name="scale">The scale to be additionally applied to each data element.</param>
        protected GraphicsPath paintSignal(SignalS s, PaintEventArgs args, double offset, double scale)
        {
            // -- check arguments ...
            //
            Graphics g = args.Graphics;
            Rectangle clipRectangle = args.ClipRectangle;

            Rectangle r = new Rectangle(this.ClientRectangle.Location, this.ClientRectangle.Size);
            GraphicsPath path = new GraphicsPath(); // for storig the path used to paint the signal

            //// --- calculate the screen points that represent a part of the screen showing the signal
            //
            //// - first calculate the ranges along x and y in which the liegnt should be displayed (order is important !)
            var rangeX = signalView.rangeX;
            if (!s.RangeX.Intersects(rangeX)) return null;
            var rangeS = s.RangeX.Intersection(rangeX);  // - the intersection of the signals range along x and the 
                                                            //   range that shpuld be displayed

            // - then calculate the rectangle where along the x axis, where the signal should be drawn
            //
            RangeI r1 = new RangeI(s.ConvertX(rangeS.Low), s.ConvertX(rangeS.High)); // the range as element indices
            var r2 = new RangeI(
                (int)(r.Left + (rangeS.Low - rangeX.Low) / rangeX.Length * (r.Right - r.Left)),
                (int)(r.Left + (rangeS.High - rangeX.Low) / rangeX.Length * (r.Right - r.Left)));  // the range as pixel

            // -- abort if nothing to display
            if (r2.Length == 0) return null;
            //
            var rr2 = r2;
            // --- now draw as many points as shown on the screen
            //
            if (r1.Length > r2.Length)
            {
                #region multiple path pixels assigned to one path point

                float ppu = (float)r1.Length / (float)(r2.Length + 1);
                switch (drawingMethod)
                {
                    case DrawingMethods.MaxMin:

                        for (int i = rr2.Low, i1 = (int)(r1.Low + (r2.Low - rr2.Low) * (long)r1.Length / (long)((int)rr2.Length)); i <= rr2.High; i++)
                        {
                            int j = i1;
                            i1 = (int)(r1.Low + (double)(i + 1 - r2.Low) * r1.Length / ((int)rr2.Length + 1));

                            // -- find min and max in rag r2
                            RangeD rd = offset + ArrayTools.Range(s.Data, j, i1) * scale;
                            //
                            int min = (int)rd.Low;
                            int max = (int)rd.High;

                            if (max - min >= 2 || max - min < 0)
                            {
                                path.StartFigure();
                                path.AddLine(i, min, i, max);
                            }
                            else
                            {
                                path.StartFigure();
                                path.AddLine(i, min, i + 1, min);
                            }
                        }
                        break;
                    case DrawingMethods.Fast:
                        {
                            int i1 = r1.Low + (int)(ppu / 4.0);
                            int ys = (int)(offset + ArrayTools.Average(s.Data, r1.Low, i1) * scale);
                            for (int i = 1; i <= rr2.Length; i++)
                            {
                                var j = Math.Min(i1, s.Data.Length - 1);
                                i1 = Math.Min(r1.Low + (int)((i + 0.5f) * ppu), s.Data.Length - 1);
                                //
                                var yt = ys;
                                ys = (int)(offset + ArrayTools.Average(s.Data, j, i1) * scale);
                                path.AddLine(rr2.Low + i - 1, yt, rr2.Low + i, ys);
                            }
                            break;
                        }
                    default:
                        throw new BrivaVikException("Render mode errorneous");
                }
                #endregion
            }
            else
            {
                #region more than one pixel per point, i.e. quasi linear interpolation

                var s2p = r.Width / rangeX.Length;  // a conversion factor from "signal to pixel"
                float dxx = (float)(s2p * s.ScaleX);

                int xs = r.Left + (int)Math.Round((s.ConvertX(r1.Low) - rangeX.Low) * s2p);

                if (xs > r.Left && r1.Low > 0)
                {
                    // it may happen that the left or right border of r should be outside r on the left side
                    // => consider one more element to avoid avoid seem "jumps" between the signal path
                    // and the channel's left or right border
                    r1.Low = r1.Low - 1;
                    xs = r.Left + (int)Math.Round((s.ConvertX(r1.Low) - rangeX.Low) * s2p);
                }
                r1.High = Math.Min(s.Data.Length - 1, r1.High + 1);

                int x0 = xs;
                int xt;
                int yt;
                int ys = (int)(offset + s.Data[r1.Low] * scale);
                for (int i = 1; i < r1.Length + 1; i++)
                {
                    xt = xs;
                    xs = x0 + (int)(i * dxx);

                    yt = ys;
                    ys = (int)(offset + s.Data[r1.Low + i] * scale);

                    path.AddLine(xt, yt, xs, ys);
                }

                #endregion
            }
            //
            return path;
        }
        /// <summary>Paints the given <see cref="SignalSB"/> object.</summary>
        /// <param name="s">The signal to paint.</param>
        /// <param name="args">The painting arguments.</param>
        /// <param name="offset">The offset to be additionaly applied to each data element.</param>
        /// <param name="scale">The scale to be additionally applied to each data element.</param>
        protected GraphicsPath paintSignal(SignalSB s, PaintEventArgs args, double offset, double scale)
        {
            // -- check arguments ...
            //
            Graphics g = args.Graphics;
            Rectangle clipRectangle = args.ClipRectangle;

            Rectangle r = new Rectangle(this.ClientRectangle.Location, this.ClientRectangle.Size);
            GraphicsPath path = new GraphicsPath(); // for storig the path used to paint the signal

            //// --- calculate the screen points that represent a part of the screen showing the signal
            //
            //// - first calculate the ranges along x and y in which the liegnt should be displayed (order is important !)
            var rangeX = signalView.rangeX;
            if (!s.RangeX.Intersects(rangeX)) return null;
            var rangeS = s.RangeX.Intersection(rangeX);  // - the intersection of the signals range along x and the 
                                                            //   range that shpuld be displayed

            // - then calculate the rectangle where along the x axis, where the signal should be drawn
            //
            RangeI r1 = new RangeI(s.ConvertX(rangeS.Low), s.ConvertX(rangeS.High)); // the range as element indices
            var r2 = new RangeI(
                (int)(r.Left + (rangeS.Low - rangeX.Low) / rangeX.Length * (r.Right - r.Left)),
                (int)(r.Left + (rangeS.High - rangeX.Low) / rangeX.Length * (r.Right - r.Left)));  // the range as pixel

            // -- abort if nothing to display
            if (r2.Length == 0) return null;
            //
            var rr2 = r2;
            // --- now draw as many points as shown on the screen
            //
            if (r1.Length > r2.Length)
            {
                #region multiple path pixels assigned to one path point

                float ppu = (float)r1.Length / (float)(r2.Length + 1);
                switch (drawingMethod)
                {
                    case DrawingMethods.MaxMin:

                        for (int i = rr2.Low, i1 = (int)(r1.Low + (r2.Low - rr2.Low) * (long)r1.Length / (long)((int)rr2.Length)); i <= rr2.High; i++)
                        {
                            int j = i1;
                            i1 = (int)(r1.Low + (double)(i + 1 - r2.Low) * r1.Length / ((int)rr2.Length + 1));

                            // -- find min and max in rag r2
                            RangeD rd = offset + ArrayTools.Range(s.Data, j, i1) * scale;
                            //
                            int min = (int)rd.Low;
                            int max = (int)rd.High;

                            if (max - min >= 2 || max - min < 0)
                            {
                                path.StartFigure();
                                path.AddLine(i, min, i, max);
                            }
                            else
                            {
                                path.StartFigure();
                                path.AddLine(i, min, i + 1, min);
                            }
                        }
                        break;
                    case DrawingMethods.Fast:
                        {
                            int i1 = r1.Low + (int)(ppu / 4.0);
                            int ys = (int)(offset + ArrayTools.Average(s.Data, r1.Low, i1) * scale);
                            for (int i = 1; i <= rr2.Length; i++)
                            {
                                var j = Math.Min(i1, s.Data.Length - 1);
                                i1 = Math.Min(r1.Low + (int)((i + 0.5f) * ppu), s.Data.Length - 1);
                                //
                                var yt = ys;
                                ys = (int)(offset + ArrayTools.Average(s.Data, j, i1) * scale);
                                path.AddLine(rr2.Low + i - 1, yt, rr2.Low + i, ys);
                            }
                            break;
                        }
                    default:
                        throw new BrivaVikException("Render mode errorneous");
                }
                #endregion
            }
            else
            {
                #region more than one pixel per point, i.e. quasi linear interpolation

                var s2p = r.Width / rangeX.Length;  // a conversion factor from "signal to pixel"
                float dxx = (float)(s2p * s.ScaleX);

                int xs = r.Left + (int)Math.Round((s.ConvertX(r1.Low) - rangeX.Low) * s2p);

                if (xs > r.Left && r1.Low > 0)
                {
                    // it may happen that the left or right border of r should be outside r on the left side
                    // => consider one more element to avoid avoid seem "jumps" between the signal path
                    // and the channel's left or right border
                    r1.Low = r1.Low - 1;
                    xs = r.Left + (int)Math.Round((s.ConvertX(r1.Low) - rangeX.Low) * s2p);
                }
                r1.High = Math.Min(s.Data.Length - 1, r1.High + 1);

                int x0 = xs;
                int xt;
                int yt;
                int ys = (int)(offset + s.Data[r1.Low] * scale);
                for (int i = 1; i < r1.Length + 1; i++)
                {
                    xt = xs;
                    xs = x0 + (int)(i * dxx);

                    yt = ys;
                    ys = (int)(offset + s.Data[r1.Low + i] * scale);

                    path.AddLine(xt, yt, xs, ys);
                }

                #endregion
            }
            //
            return path;
        }
        /// <summary>Paints the given <see cref="SignalUS"/> object.</summary>
        /// <param name="s">The signal to paint.</param>
        /// <param name="args">The painting arguments.</param>
        /// <param name="offset">The offset to be additionaly applied to each data element.</param>
        /// <param name="scale">The scale to be additionally applied to each data element.</param>
        protected GraphicsPath paintSignal(SignalUS s, PaintEventArgs args, double offset, double scale)
        {
            // -- check arguments ...
            //
            Graphics g = args.Graphics;
            Rectangle clipRectangle = args.ClipRectangle;

            Rectangle r = new Rectangle(this.ClientRectangle.Location, this.ClientRectangle.Size);
            GraphicsPath path = new GraphicsPath(); // for storig the path used to paint the signal

            //// --- calculate the screen points that represent a part of the screen showing the signal
            //
            //// - first calculate the ranges along x and y in which the liegnt should be displayed (order is important !)
            var rangeX = signalView.rangeX;
            if (!s.RangeX.Intersects(rangeX)) return null;
            var rangeS = s.RangeX.Intersection(rangeX);  // - the intersection of the signals range along x and the 
                                                            //   range that shpuld be displayed

            // - then calculate the rectangle where along the x axis, where the signal should be drawn
            //
            RangeI r1 = new RangeI(s.ConvertX(rangeS.Low), s.ConvertX(rangeS.High)); // the range as element indices
            var r2 = new RangeI(
                (int)(r.Left + (rangeS.Low - rangeX.Low) / rangeX.Length * (r.Right - r.Left)),
                (int)(r.Left + (rangeS.High - rangeX.Low) / rangeX.Length * (r.Right - r.Left)));  // the range as pixel

            // -- abort if nothing to display
            if (r2.Length == 0) return null;
            //
            var rr2 = r2;
            // --- now draw as many points as shown on the screen
            //
            if (r1.Length > r2.Length)
            {
                #region multiple path pixels assigned to one path point

                float ppu = (float)r1.Length / (float)(r2.Length + 1);
                switch (drawingMethod)
                {
                    case DrawingMethods.MaxMin:

                        for (int i = rr2.Low, i1 = (int)(r1.Low + (r2.Low - rr2.Low) * (long)r1.Length / (long)((int)rr2.Length)); i <= rr2.High; i++)
                        {
                            int j = i1;
                            i1 = (int)(r1.Low + (double)(i + 1 - r2.Low) * r1.Length / ((int)rr2.Length + 1));

                            // -- find min and max in rag r2
                            RangeD rd = offset + ArrayTools.Range(s.Data, j, i1) * scale;
                            //
                            int min = (int)rd.Low;
                            int max = (int)rd.High;

                            if (max - min >= 2 || max - min < 0)
                            {
                                path.StartFigure();
                                path.AddLine(i, min, i, max);
                            }
                            else
                            {
                                path.StartFigure();
                                path.AddLine(i, min, i + 1, min);
                            }
                        }
                        break;
                    case DrawingMethods.Fast:
                        {
                            int i1 = r1.Low + (int)(ppu / 4.0);
                            int ys = (int)(offset + ArrayTools.Average(s.Data, r1.Low, i1) * scale);
                            for (int i = 1; i <= rr2.Length; i++)
                            {
                                var j = Math.Min(i1, s.Data.Length - 1);
                                i1 = Math.Min(r1.Low + (int)((i + 0.5f) * ppu), s.Data.Length - 1);
                                //
                                var yt = ys;
                                ys = (int)(offset + ArrayTools.Average(s.Data, j, i1) * scale);
                                path.AddLine(rr2.Low + i - 1, yt, rr2.Low + i, ys);
                            }
                            break;
                        }
                    default:
                        throw new BrivaVikException("Render mode errorneous");
                }
                #endregion
            }
            else
            {
                #region more than one pixel per point, i.e. quasi linear interpolation

                var s2p = r.Width / rangeX.Length;  // a conversion factor from "signal to pixel"
                float dxx = (float)(s2p * s.ScaleX);

                int xs = r.Left + (int)Math.Round((s.ConvertX(r1.Low) - rangeX.Low) * s2p);

                if (xs > r.Left && r1.Low > 0)
                {
                    // it may happen that the left or right border of r should be outside r on the left side
                    // => consider one more element to avoid avoid seem "jumps" between the signal path
                    // and the channel's left or right border
                    r1.Low = r1.Low - 1;
                    xs = r.Left + (int)Math.Round((s.ConvertX(r1.Low) - rangeX.Low) * s2p);
                }
                r1.High = Math.Min(s.Data.Length - 1, r1.High + 1);

                int x0 = xs;
                int xt;
                int yt;
                int ys = (int)(offset + s.Data[r1.Low] * scale);
                for (int i = 1; i < r1.Length + 1; i++)
                {
                    xt = xs;
                    xs = x0 + (int)(i * dxx);

                    yt = ys;
                    ys = (int)(offset + s.Data[r1.Low + i] * scale);

                    path.AddLine(xt, yt, xs, ys);
                }

                #endregion
            }
            //
            return path;
        }
        /// <summary>Paints the given <see cref="SignalI"/> object.</summary>
        /// <param name="s">The signal to paint.</param>
        /// <param name="args">The painting arguments.</param>
        /// <param name="offset">The offset to be additionaly applied to each data element.</param>
        /// <param name="scale">The scale to be additionally applied to each data element.</param>
        protected GraphicsPath paintSignal(SignalI s, PaintEventArgs args, double offset, double scale)
        {
            // -- check arguments ...
            //
            Graphics g = args.Graphics;
            Rectangle clipRectangle = args.ClipRectangle;

            Rectangle r = new Rectangle(this.ClientRectangle.Location, this.ClientRectangle.Size);
            GraphicsPath path = new GraphicsPath(); // for storig the path used to paint the signal

            //// --- calculate the screen points that represent a part of the screen showing the signal
            //
            //// - first calculate the ranges along x and y in which the liegnt should be displayed (order is important !)
            var rangeX = signalView.rangeX;
            if (!s.RangeX.Intersects(rangeX)) return null;
            var rangeS = s.RangeX.Intersection(rangeX);  // - the intersection of the signals range along x and the 
                                                            //   range that shpuld be displayed

            // - then calculate the rectangle where along the x axis, where the signal should be drawn
            //
            RangeI r1 = new RangeI(s.ConvertX(rangeS.Low), s.ConvertX(rangeS.High)); // the range as element indices
            var r2 = new RangeI(
                (int)(r.Left + (rangeS.Low - rangeX.Low) / rangeX.Length * (r.Right - r.Left)),
                (int)(r.Left + (rangeS.High - rangeX.Low) / rangeX.Length * (r.Right - r.Left)));  // the range as pixel

            // -- abort if nothing to display
            if (r2.Length == 0) return null;
            //
            var rr2 = r2;
            // --- now draw as many points as shown on the screen
            //
            if (r1.Length > r2.Length)
            {
                #region multiple path pixels assigned to one path point

                float ppu = (float)r1.Length / (float)(r2.Length + 1);
                switch (drawingMethod)
                {
                    case DrawingMethods.MaxMin:

                        for (int i = rr2.Low, i1 = (int)(r1.Low + (r2.Low - rr2.Low) * (long)r1.Length / (long)((int)rr2.Length)); i <= rr2.High; i++)
                        {
                            int j = i1;
                            i1 = (int)(r1.Low + (double)(i + 1 - r2.Low) * r1.Length / ((int)rr2.Length + 1));

                            // -- find min and max in rag r2
                            RangeD rd = offset + ArrayTools.Range(s.Data, j, i1) * scale;
                            //
                            int min = (int)rd.Low;
                            int max = (int)rd.High;

                            if (max - min >= 2 || max - min < 0)
                            {
                                path.StartFigure();
                                path.AddLine(i, min, i, max);
                            }
                            else
                            {
                                path.StartFigure();
                                path.AddLine(i, min, i + 1, min);
                            }
                        }
                        break;
                    case DrawingMethods.Fast:
                        {
                            int i1 = r1.Low + (int)(ppu / 4.0);
                            int ys = (int)(offset + ArrayTools.Average(s.Data, r1.Low, i1) * scale);
                            for (int i = 1; i <= rr2.Length; i++)
                            {
                                var j = Math.Min(i1, s.Data.Length - 1);
                                i1 = Math.Min(r1.Low + (int)((i + 0.5f) * ppu), s.Data.Length - 1);
                                //
                                var yt = ys;
                                ys = (int)(offset + ArrayTools.Average(s.Data, j, i1) * scale);
                                path.AddLine(rr2.Low + i - 1, yt, rr2.Low + i, ys);
                            }
                            break;
                        }
                    default:
                        throw new BrivaVikException("Render mode errorneous");
                }
                #endregion
            }
            else
            {
                #region more than one pixel per point, i.e. quasi linear interpolation

                var s2p = r.Width / rangeX.Length;  // a conversion factor from "signal to pixel"
                float dxx = (float)(s2p * s.ScaleX);

                int xs = r.Left + (int)Math.Round((s.ConvertX(r1.Low) - rangeX.Low) * s2p);

                if (xs > r.Left && r1.Low > 0)
                {
                    // it may happen that the left or right border of r should be outside r on the left side
                    // => consider one more element to avoid avoid seem "jumps" between the signal path
                    // and the channel's left or right border
                    r1.Low = r1.Low - 1;
                    xs = r.Left + (int)Math.Round((s.ConvertX(r1.Low) - rangeX.Low) * s2p);
                }
                r1.High = Math.Min(s.Data.Length - 1, r1.High + 1);

                int x0 = xs;
                int xt;
                int yt;
                int ys = (int)(offset + s.Data[r1.Low] * scale);
                for (int i = 1; i < r1.Length + 1; i++)
                {
                    xt = xs;
                    xs = x0 + (int)(i * dxx);

                    yt = ys;
                    ys = (int)(offset + s.Data[r1.Low + i] * scale);

                    path.AddLine(xt, yt, xs, ys);
                }

                #endregion
            }
            //
            return path;
        }
        /// <summary>Paints the given <see cref="SignalF"/> object.</summary>
        /// <param name="s">The signal to paint.</param>
        /// <param name="args">The painting arguments.</param>
        /// <param name="offset">The offset to be additionaly applied to each data element.</param>
        /// <param name="scale">The scale to be additionally applied to each data element.</param>
        protected GraphicsPath paintSignal(SignalF s, PaintEventArgs args, double offset, double scale)
        {
            lock (s)
            {
                // -- check arguments ...
                //
                Graphics g = args.Graphics;
                Rectangle clipRectangle = args.ClipRectangle;

                Rectangle r = new Rectangle(this.ClientRectangle.Location, this.ClientRectangle.Size);
                var rx = new RangeI(r.Top, r.Bottom);
                var ry = new RangeI(r.Left, r.Right);
                GraphicsPath path = new GraphicsPath(); // for storig the path used to paint the signal

                //// --- calculate the screen points that represent a part of the screen showing the signal
                //
                //// - first calculate the ranges along x and y in which the liegnt should be displayed (order is important !)
                var rangeX = signalView.rangeX;
                if (!s.RangeX.Intersects(rangeX)) return null;
                var rangeS = s.RangeX.Intersection(rangeX);  // - the intersection of the signals range along x and the 
                                                            //   range that shpuld be displayed

                // - then calculate the rectangle where along the x axis, where the signal should be drawn
                //
                RangeI r1 = new RangeI(((Signal)s).ConvertX(rangeS.Low), ((Signal)s).ConvertX(rangeS.High)); // the range as element indices
                var r2 = new RangeI(
                    (int)(r.Left + (rangeS.Low - rangeX.Low) * r.Width / rangeX.Length),
                    (int)(r.Left + (rangeS.High - rangeX.Low) * r.Width / rangeX.Length));  // the range as pixel

                // -- abort if nothing to display
                if (r2.Length == 0) return null;
                //
                var rr2 = r2;
                // --- now draw as many points as shown on the screen
                //
                if (r1.Length > r2.Length)
                {
                    #region multiple path pixels assigned to one path point

                    float ppu = (float)r1.Length / (float)(r2.Length + 1);
                    switch (drawingMethod)
                    {
                        case DrawingMethods.MaxMin:

                            for (int i = rr2.Low, i1 = (int)(r1.Low + (r2.Low - rr2.Low) * (long)r1.Length / (long)((int)rr2.Length)); i < rr2.High; i++)
                            {
                                int j = i1;
                                i1 = (int)(r1.Low + (double)(i + 1 - r2.Low) * r1.Length / ((int)rr2.Length + 1));

                                // -- find min and max in rag r2
                                RangeD rd = offset + ArrayTools.Range(s.Data, j, i1) * scale;
                                //
                                int min = rx.Limit((int)rd.Low);
                                int max = rx.Limit((int)rd.High);

                                if (max - min >= 2 || max - min < 0)
                                {
                                    path.StartFigure();
                                    path.AddLine(i, min, i, max);
                                }
                                else
                                {
                                    path.StartFigure();
                                    path.AddLine(i, min, i + 1, min);
                                }
                            }
                            break;
                        case DrawingMethods.Fast:
                            {
                                int i1 = r1.Low + (int)(ppu / 4.0);
                                int ys = (int)(offset + ArrayTools.Average(s.Data, r1.Low, i1) * scale);
                                for (int i = 1; i <= rr2.Length; i++)
                                {
                                    var j = Math.Min(i1, s.Data.Length - 1);
                                    i1 = Math.Min(r1.Low + (int)((i + 0.5f) * ppu), s.Data.Length - 1);
                                    //
                                    var yt = ys;
                                    ys = (int)(offset + ArrayTools.Average(s.Data, j, i1) * scale);
                                    path.AddLine(rr2.Low + i - 1, yt, rr2.Low + i, ys);
                                }
                                break;
                            }
                        default:
                            throw new BrivaVikException("Render mode errorneous");
                    }
                    #endregion
                }
                else
                {
                    #region more than one pixel per point, i.e. quasi linear interpolation

                    var s2p = r.Width / rangeX.Length;  // a conversion factor from "signal to pixel"
                    float dxx = (float)(s2p * s.ScaleX);

                    int xs = r.Left + (int)Math.Round((((Signal)s).ConvertX(r1.Low) - rangeX.Low) * s2p);

                    if (xs > r.Left && r1.Low > 0)
                    {
                        // it may happen that the left or right border of r should be outside r on the left side
                        // => consider one more element to avoid avoid seem "jumps" between the signal path
                        // and the channel's left or right border
                        r1.Low = r1.Low - 1;
                        xs = r.Left + (int)Math.Round((((Signal)s).ConvertX(r1.Low) - rangeX.Low) * s2p);
                    }
                    r1.High = Math.Min(s.Data.Length - 1, r1.High + 1);

                    int x0 = xs;
                    int xt;
                    int yt;
                    int ys = rx.Limit((int)(offset + s.Data[r1.Low] * scale));
                    for (int i = 1; i < r1.Length + 1; i++)
                    {
                        xt = ry.Limit(xs);
                        xs = ry.Limit(x0 + (int)(i * dxx));

                        yt = rx.Limit(ys);
                        ys = rx.Limit((int)(offset + s.Data[r1.Low + i] * scale));

                        path.AddLine(xt, yt, xs, ys);
                    }
                }
                return path;
                #endregion
            }
        }
        /// <summary>Paints the given <see cref="SignalD"/> object.</summary>
        /// <param name="s">The signal to paint.</param>
        /// <param name="args">The painting arguments.</param>
        /// <param name="offset">The offset to be additionaly applied to each data element.</param>
        /// <param name="scale">The scale to be additionally applied to each data element.</param>
        protected GraphicsPath paintSignal(SignalD s, PaintEventArgs args, double offset, double scale)
        {
            lock (s)
            {
                // -- check arguments ...
                //
                Graphics g = args.Graphics;
                Rectangle clipRectangle = args.ClipRectangle;

                Rectangle r = new Rectangle(this.ClientRectangle.Location, this.ClientRectangle.Size);
                GraphicsPath path = new GraphicsPath(); // for storig the path used to paint the signal

                //// --- calculate the screen points that represent a part of the screen showing the signal
                //
                //// - first calculate the ranges along x and y in which the liegnt should be displayed (order is important !)
                var rangeX = signalView.rangeX;
                if (!s.RangeX.Intersects(rangeX)) return null;
                var rangeS = s.RangeX.Intersection(rangeX);  // - the intersection of the signals range along x and the 
                                                             //   range that shpuld be displayed

                // - then calculate the rectangle where along the x axis, where the signal should be drawn
                //
                RangeI r1 = new RangeI(s.ConvertX(rangeS.Low), s.ConvertX(rangeS.High)); // the range as element indices
                var r2 = new RangeI(
                    (int)(r.Left + (rangeS.Low - rangeX.Low) / rangeX.Length * (r.Right - r.Left)),
                    (int)(r.Left + (rangeS.High - rangeX.Low) / rangeX.Length * (r.Right - r.Left)));  // the range as pixel

                // -- abort if nothing to display
                if (r2.Length == 0) return null;
                //
                var rr2 = r2;
                // --- now draw as many points as shown on the screen
                //
                if (r1.Length > r2.Length)
                {
                    #region multiple path pixels assigned to one path point

                    float ppu = (float)r1.Length / (float)(r2.Length + 1);
                    switch (drawingMethod)
                    {
                        case DrawingMethods.MaxMin:

                            for (int i = rr2.Low, i1 = (int)(r1.Low + (r2.Low - rr2.Low) * (long)r1.Length / (long)((int)rr2.Length)); i <= rr2.High; i++)
                            {
                                int j = i1;
                                i1 = (int)(r1.Low + (double)(i + 1 - r2.Low) * r1.Length / ((int)rr2.Length + 1));

                                // -- find min and max in rag r2
                                RangeD rd = offset + ArrayTools.Range(s.Data, j, i1) * scale;
                                //
                                int min = (int)rd.Low;
                                int max = (int)rd.High;

                                if (max - min >= 2 || max - min < 0)
                                {
                                    path.StartFigure();
                                    path.AddLine(i, min, i, max);
                                }
                                else
                                {
                                    path.StartFigure();
                                    path.AddLine(i, min, i + 1, min);
                                }
                            }
                            break;
                        case DrawingMethods.Fast:
                            {
                                int i1 = r1.Low + (int)(ppu / 4.0);
                                int ys = (int)(offset + ArrayTools.Average(s.Data, r1.Low, i1) * scale);
                                for (int i = 1; i <= rr2.Length; i++)
                                {
                                    var j = Math.Min(i1, s.Data.Length - 1);
                                    i1 = Math.Min(r1.Low + (int)((i + 0.5f) * ppu), s.Data.Length - 1);
                                    //
                                    var yt = ys;
                                    ys = (int)(offset + ArrayTools.Average(s.Data, j, i1) * scale);
                                    path.AddLine(rr2.Low + i - 1, yt, rr2.Low + i, ys);
                                }
                                break;
                            }
                        default:
                            throw new BrivaVikException("Render mode errorneous");
                    }
                    #endregion
                }
                else
                {
                    #region more than one pixel per point, i.e. quasi linear interpolation

                    var s2p = r.Width / rangeX.Length;  // a conversion factor from "signal to pixel"
                    float dxx = (float)(s2p * s.ScaleX);

                    int xs = r.Left + (int)Math.Round((s.ConvertX(r1.Low) - rangeX.Low) * s2p);

                    if (xs > r.Left && r1.Low > 0)
                    {
                        // it may happen that the left or right border of r should be outside r on the left side
                        // => consider one more element to avoid avoid seem "jumps" between the signal path
                        // and the channel's left or right border
                        r1.Low = r1.Low - 1;
                        xs = r.Left + (int)Math.Round((s.ConvertX(r1.Low) - rangeX.Low) * s2p);
                    }
                    r1.High = Math.Min(s.Data.Length - 1, r1.High + 1);

                    int x0 = xs;
                    int xt;
                    int yt;
                    int ys = (int)(offset + s.Data[r1.Low] * scale);
                    for (int i = 1; i < r1.Length + 1; i++)
                    {
                        xt = xs;
                        xs = x0 + (int)(i * dxx);

                        yt = ys;
                        ys = (int)(offset + s.Data[r1.Low + i] * scale);

                        path.AddLine(xt, yt, xs, ys);
                    }

                    #endregion
                }
                return path;
            }
        }

        /// <summary>Paints the channel's <see cref="Marker"/>s.</summary>
        /// <param name="args">The arguments needed for drawing.</param>
        protected void paintMarkers(PaintEventArgs args)
        {
            var ra = new MarkerScreenArgs(this.ClientRectangle, signalView.rangeX, yRange);
            using (var marker = markerList.GetEnumerator())
                while (marker.MoveNext())
                {
                    if (marker.Current == null) continue;

                    if (!signalView.rangeX.Intersects(marker.Current.RangeX)) continue;
                    if (!yRange.Intersects(marker.Current.RangeY)) continue;

                    marker.Current.RaisePaint(args, ra);
                }
        }

        #endregion

        private void markers_Changed(object sender, EventArgs a)
        {
            this.Invalidate();
        }
        #endregion

        #endregion

        #region event

        /// <summary>Occurs whenever a channel changed (i.e. <see cref="OnChanged"/>).</summary>
        public event EventHandler Changed = null;

        /// <summary>Occurs whenever <see cref="Signal"/> changed (i.e. <see cref="OnSignalChanged"/>.</summary>
        public event EventHandler SignalChanged = null;

        /// <summary>Occurs whenever <see cref="RangeX"/> changed (i.e. <see cref="OnRangeXChanged"/>).</summary>
        public event EventHandler RangeXChanged = null;
        /// <summary>Occurs whenever <see cref="RangeY"/> changed (i.e. <see cref="OnRangeYChanged"/>).</summary>
        public event EventHandler RangeYChanged = null;

        /// <summary>Occurs whenever <see cref="AxisY"/> changed (i.e. <see cref="OnAxisYChanged"/>).</summary>
        public event EventHandler AxisYChanged = null;

        #endregion

        #region IMarkerCanvas Members

        Rectangle IMarkerCanvas.DisplayRectangle
        {
            get { return ClientRectangle; }
        }

        /// <summary>Converts the specified signal location to its corresponding Point object.</summary>
        /// <param name="p">The location to convert.</param>
        /// <returns>The <see cref="System.Drawing.Point"/> in screen coordinates.</returns>
        public Point SignalToScreen(PointD p)
        {
            return new Point(SignalToScreenX(p.X), SignalToScreenY(p.Y));
        }

        /// <summary>Converts the specified signal rectangle to its corresponding Rectangle object.</summary>
        /// <param name="rangeX">The range along x.</param>
        /// <param name="rangeY">The range along y.</param>
        /// <returns>The corresponding <see cref="System.Drawing.Rectangle"/> in screen coordinates.</returns>
        public Rectangle SignalToScreen(RangeD rangeX, RangeD rangeY)
        {
            var a = SignalToScreen(new PointD(rangeX.Low, rangeY.Low));
            var b = SignalToScreen(new PointD(rangeX.High, rangeY.High));
            return new Rectangle(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Abs(a.X - b.X), Math.Abs(a.Y - b.Y));
        }
        /// <summary>Converts the specified <see cref="SignalD"/> location to its corresponding screen x coordinate.</summary>
        /// <param name="x">The <see cref="SignalD"/> location to convert.</param>
        /// <returns>The screen coordinates.</returns>
        public int SignalToScreenX(double x)
        {
            // -- helper objects
            Rectangle r = signalView.channelRectangle;
            RangeD rangeX;
            //
            x = (rangeX = RangeX).Limit(x);
            //
            return (int)Math.Round((x - rangeX.Low) * r.Width / rangeX.Length + r.Left);
        }
        /// <summary>Converts the specified <see cref="SignalD"/> range to its corresponding screen coordinate range.</summary>
        /// <param name="rangeX">The <see cref="SignalD"/> range to convert.</param>
        /// <returns>The screen range in x coordinates.</returns>
        public RangeI SignalToScreenX(RangeD rangeX)
        {
            return new RangeI(SignalToScreenX(rangeX.Low), SignalToScreenX(rangeX.High));
        }
        /// <summary>Converts the specified <see cref="SignalD"/> location to its corresponding screen coordinate.</summary>
        /// <param name="y">The <see cref="SignalD"/> location to convert.</param>
        /// <returns>The screen's y coordinate.</returns>
        public int SignalToScreenY(double y)
        {
            if (!validOffsetScale) CalcDrawingOffsetScale();

            y = RangeY.Limit(y);
            return (int)Math.Round(originY + y * pixelsPerUnitY);
        }
        /// <summary>Converts the specified <see cref="SignalD"/> range to its corresponding screen coordinate range.</summary>
        /// <param name="rangeY">The <see cref="SignalD"/> range to convert.</param>
        /// <returns>The screen's y coordinate range.</returns>
        public RangeI SignalToScreenY(RangeD rangeY)
        {
            return new RangeI(SignalToScreenY(rangeY.Low), SignalToScreenY(rangeY.High));
        }

        /// <summary>Converts the specified screen x coordinate to its corresponding <see cref="SignalD"/> coordinate.</summary>
        /// <param name="x">The screen x coordinate to convert.</param>
        /// <returns>The <see cref="SignalD"/> coordinate.</returns>
        public double ScreenToSignalX(int x)
        {
            Rectangle channelRect = signalView.channelRectangle;
            RangeD rangeX = RangeX;

            return rangeX.Low + ((double)(x - channelRect.Left) / channelRect.Width) * rangeX.Length;
        }
        /// <summary>Converts the specified screen x coordinate range to its corresponding <see cref="SignalD"/> coordinate range.</summary>
        /// <param name="rangeX">The screen x coordinate range to convert.</param>
        /// <returns>The <see cref="SignalD"/> coordinate range.</returns>
        public RangeD ScreenToSignalX(RangeI rangeX)
        {
            return new RangeD(ScreenToSignalX(rangeX.Low), ScreenToSignalX(rangeX.High));
        }
        /// <summary>Converts the specified screen y coordinate to its corresponding <see cref="SignalD"/> coordinate.</summary>
        /// <param name="y">The screen y coordinate to convert.</param>
        /// <returns>The <see cref="SignalD"/> coordinate.</returns>
        public double ScreenToSignalY(int y)
        {
            if (!validOffsetScale) CalcDrawingOffsetScale();
            return (y - this.originY) / this.pixelsPerUnitY;
        }
        /// <summary>Converts the specified screen y coordinate range to its corresponding <see cref="SignalD"/> coordinate range.</summary>
        /// <param name="rangeY">The screen y coordinate range to convert.</param>
        /// <returns>The <see cref="SignalD"/> coordinate range.</returns>
        public RangeD ScreenToSignalY(RangeI rangeY)
        {
            return new RangeD(ScreenToSignalY(rangeY.Low), ScreenToSignalY(rangeY.High));
        }
        #endregion

        /// <summary>Holds the most recently calculated path of the signal.</summary>
        private struct PaintCache
        {
            public bool isValid;
            public GraphicsPath path;
        }
    }
    #endregion

}
