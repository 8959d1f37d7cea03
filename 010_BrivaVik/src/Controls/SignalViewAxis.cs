/*
 * Ties one Axis control inside a SignalView to the view's channel area and uses it as the
 * coordinate system for drawing. Most appearance properties simply forward to the Axis control.
 * The axis range supplies the signal coordinates, and View.ChannelRectangle supplies the pixel
 * rectangle; every conversion method reads both on each call, so resizing or rescaling needs no
 * extra step. Markers kept in the Markers list are painted through this mapping. Any change to
 * Values repaints the axis control.
 */
using BrivaVik.Ranges;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using Rct = System.Drawing.Rectangle;
using static BrivaVik.Controls.Axis;

namespace BrivaVik.Controls
{
  public class SignalViewAxis:
            IMarkerCanvas
  {
    internal SignalView View;
    internal bool Enabled;
    internal Axis AxisControl;
    internal LeftRightAlignment Alignment;
    internal AxisMouseModes MouseModes;
    /// <summary>
    /// Changes to this list raise Changed, which the constructor wires to ChangeableList_Changed so
    /// the axis control is invalidated.
    /// </summary>
    internal ChangeableList<double> Values = new ChangeableList<double>();
    internal ContextMenuStrip ContextMenuValue;
    public ContextMenuStrip ContextMenu
    {
      get
      {
        return ContextMenuValue;
      }
      set
      {
        ContextMenuValue = value;
      }
    }
    internal List<Marker> Markers;
    private MarkerCollection markerCollection;
    public IList<Marker> Marker
    {
      get
      {
        return Markers;
      }
    }
    public bool Visible
    {
      get
      {
        return AxisControl.Visible;
      }
      set
      {
        AxisControl.Visible = value;
      }
    }
    public LeftRightAlignment Position
    {
      get
      {
        return Alignment;
      }
      set
      {
        // Enum casts can carry undefined integers, so such a value is rejected before it is
        // stored; setting the current value again skips the notification.
        if (!Enum.IsDefined(typeof(LeftRightAlignment), value))
            throw new ArgumentException("Position must be one of the defined LeftRightAlignment values.", "Position");
        if (Alignment != value)
        {
            Alignment = value;
            SignalView_LayoutChanged();
        }
      }
    }
    public AxisMouseModes MouseMode
    {
      get
      {
        return MouseModes;
      }
      set
      {
        // The same check as Position: undefined AxisMouseModes values throw, and an unchanged
        // value does nothing further.
        if (!Enum.IsDefined(typeof(AxisMouseModes), value))
            throw new ArgumentException("MouseMode must be one of the defined AxisMouseModes values.", "MouseMode");
        if (MouseModes != value)
        {
            MouseModes = value;
            SignalView_MouseModeChanged();
        }
      }
    }
    public Font Font
    {
      get
      {
        return AxisControl.Font;
      }
      set
      {
        AxisControl.Font = value;
      }
    }
    public Color Color
    {
      get
      {
        return AxisControl.ForeColor;
      }
      set
      {
        AxisControl.ForeColor = value;
      }
    }
    public ContentAlignment TextAlign
    {
      get
      {
        return AxisControl.TextAlign;
      }
      set
      {
        AxisControl.TextAlign = value;
      }
    }
    public ISignalViewChannel[] Channels
    {
      get
      {
        // Builds a new array on each read by scanning all of the view's channels and keeping those
        // whose axisY is this exact instance (reference equality).
        List<ISignalViewChannel> channels = new List<ISignalViewChannel>();
        foreach (SignalViewChannel channel in View.channel)
        {
            if (channel.axisY == this)
                channels.Add(channel);
        }
        return channels.ToArray();
      }
    }
    internal SignalViewAxis(SignalView signalView, Axis axis):
        this(signalView, false, axis, 0, 0)
    {
    }
    internal SignalViewAxis(SignalView signalView, bool isCsAxis, Axis axis, LeftRightAlignment position, AxisMouseModes mouseMode)
    {
        // Scrollable has only a private setter, so this NotScrollable instance is what callers
        // always see.
        Scrollable = new NotScrollable();
        this.View = signalView;
        this.Enabled = isCsAxis;
        this.AxisControl = axis;
        this.Alignment = position;
        this.MouseModes = mouseMode;
        Markers = new List<Marker>();
        markerCollection = new MarkerCollection(this);
        Values.Changed += new EventHandler(ChangeableList_Changed);
    }
    public void PaintMarkers(PaintEventArgs args)
    {
        paintMarkers(args);
    }
    public BrivaVik.Ranges.RangeD RangeX
    {
      get
      {
        return (AxisControl.Orientation == AxisOrientation.Vertical) ?
            new BrivaVik.Ranges.RangeD(0, 1) :
            AxisControl.Range;
      }
    }
    public BrivaVik.Ranges.RangeD RangeY
    {
      get
      {
        return (AxisControl.Orientation == AxisOrientation.Horizontal) ?
            new BrivaVik.Ranges.RangeD(0, 1) :
            AxisControl.Range;
      }
    }
    public Rectangle DisplayRectangle
    {
      get
      {
        return AxisControl.ClientRectangle;
      }
    }
    private IScrollable scrollable;
    public IScrollable Scrollable
    {
      get
      {
        return scrollable;
      }
      private set
      {
        scrollable = value;
      }
    }
    public bool DisplayValuesWithoutUnitPrefix
    {
      get
      {
        return AxisControl.DisplayValuesWithoutUnitPrefix;
      }
      set
      {
        AxisControl.DisplayValuesWithoutUnitPrefix = value;
      }
    }
    public System.Drawing.Point SignalToScreen(BrivaVik.PointD p)
    {
      return new System.Drawing.Point(SignalToScreenX(p.X), SignalToScreenY(p.Y));
    }
    public System.Drawing.Rectangle SignalToScreen(BrivaVik.Ranges.RangeD rangeX, BrivaVik.Ranges.RangeD rangeY)
    {
      Point a = SignalToScreen(new BrivaVik.PointD(rangeX.Low, rangeY.Low));
      Point b = SignalToScreen(new BrivaVik.PointD(rangeX.High, rangeY.High));
      // The rectangle covers the full channel rectangle across the axis and the given range along
      // it. Min and Abs make the result independent of corner order, which matters because screen
      // Y grows downward.
      Rct r = View.ChannelRectangle;
      if (AxisControl.Orientation == AxisOrientation.Horizontal)
        return new Rct(Math.Min(a.X, b.X), r.Top, Math.Abs(a.X - b.X), r.Height);
      else
        return new Rct(r.Left, Math.Min(a.Y, b.Y), r.Width, Math.Abs(a.Y - b.Y));
    }
    public BrivaVik.PointD ScreenToSignal(System.Drawing.Point p)
    {
      return ScreenToSignal(p.X, p.Y);
    }
    public PointD ScreenToSignal(int x, int y)
    {
      Rct r = View.ChannelRectangle;
      // Edges are inclusive, so x == r.Right or y == r.Bottom is still accepted.
      if (x < r.Left || r.Right < x || y < r.Top || r.Bottom < y)
        throw new ArgumentOutOfRangeException("Screen pixel location is not in chart panel area.");
      // Y maps r.Bottom to RangeY.Low and r.Top to RangeY.High; for example, with range 0..10, Top
      // 0 and Bottom 100, y = 25 gives 0 + (25-100)*10/(0-100) = 7.5.
      return new PointD(RangeX.Low + ((x - r.Left) * RangeX.Length / r.Width), RangeY.Low + ((y - r.Bottom) * RangeY.Length / (r.Top - r.Bottom)));
    }
    public int SignalToScreenX(double x)
    {
        Rectangle r = View.ChannelRectangle;
        // The value passes through RangeX.Limit before scaling. Example: range 0..10, Left 50,
        // Width 200, x = 2.5 gives 2.5*200/10 + 50 = 100.
        x = RangeX.Limit(x);
        return (int) Math.Round((x - RangeX.Low) * r.Width / RangeX.Length + r.Left);
    }
    public RangeI SignalToScreenX(BrivaVik.Ranges.RangeD rangeX)
    {
        return new BrivaVik.Ranges.RangeI(SignalToScreenX(rangeX.Low), SignalToScreenX(rangeX.High));
    }
    public int SignalToScreenY(double y)
    {
        Rectangle r = View.ChannelRectangle;
        y = RangeY.Limit(y);
        // Screen Y is inverted, so High maps to r.Top. Example: range 0..100, Top 20, Height 200,
        // y = 25 gives (100-25)*200/100 + 20 = 170.
        return (int) Math.Round((RangeY.High - y) * r.Height / RangeY.Length + r.Top);
    }
    public RangeI SignalToScreenY(BrivaVik.Ranges.RangeD rangeY)
    {
        return new BrivaVik.Ranges.RangeI(SignalToScreenY(rangeY.Low), SignalToScreenY(rangeY.High));
    }
    public double ScreenToSignalX(int x)
    {
        Rectangle r = View.ChannelRectangle;
        // This is the inverse of SignalToScreenX, but it has no bounds check and no limiting, so
        // pixels outside the channel rectangle give values outside RangeX.
        return RangeX.Low + (x - r.Left) / (double) r.Width * RangeX.Length;
    }
    public BrivaVik.Ranges.RangeD ScreenToSignalX(BrivaVik.Ranges.RangeI rangeX)
    {
        return new BrivaVik.Ranges.RangeD(ScreenToSignalX(rangeX.Low), ScreenToSignalX(rangeX.High));
    }
    public double ScreenToSignalY(int y)
    {
        Rectangle r = View.ChannelRectangle;
        // This inverts SignalToScreenY with the same top-down flip. For example, y = r.Top returns
        // RangeY.High.
        return RangeY.High + (r.Top - y) / (double) r.Height * RangeY.Length;
    }
    public BrivaVik.Ranges.RangeD ScreenToSignalY(BrivaVik.Ranges.RangeI rangeY)
    {
        return new BrivaVik.Ranges.RangeD(ScreenToSignalY(rangeY.Low), ScreenToSignalY(rangeY.High));
    }
    protected void paintMarkers(PaintEventArgs args)
    {
        // The screen arguments are built once and shared by every marker painted in this pass.
        MarkerScreenArgs screenArgs = new MarkerScreenArgs(View.ChannelRectangle, RangeX, RangeY);
        foreach (Marker marker in Markers)
        {
            // Null entries are skipped. A marker is painted only when its ranges intersect both of
            // the axis's current ranges, so off-screen markers do no drawing.
            if (marker != null &&
                RangeX.Intersects(marker.RangeX) &&
                RangeY.Intersects(marker.RangeY))
            {
                marker.RaisePaint(args, screenArgs);
            }
        }
    }
    private void ChangeableList_Changed(object sender, EventArgs args)
    {
      // This forces the axis control to repaint, so edits to Values show without any further call
      // from the caller.
      AxisControl.Invalidate();
    }
    private void SignalView_LayoutChanged()
    {
    }
    private void SignalView_MouseModeChanged()
    {
    }
  }
}
