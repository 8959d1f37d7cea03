/*
 * A WinForms control that plots signals against one shared horizontal value range and a vertical
 * range per signal, and caches each signal's rendered GraphicsPath until the control is
 * invalidated. Signals live in an observable list, and adding, removing or changing an item
 * resizes the per-signal arrays, recomputes the auto-scaled ranges and invalidates the control.
 * Each Invalidate clears the path cache through OnInvalidated, so the next OnPaint rebuilds paths
 * from the current ranges and client size. A left-button drag draws a selection over a snapshot
 * taken at mouse down, and on release the pixel corners are converted to values and written into
 * the ranges.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Velbebex.Numerics;
using BrivaVik;
using BrivaVik.Ranges;
using BrivaVik.Signals;

namespace MelnoZa.Common
{
    public sealed class SimpleSignalView : Control
    {
        private const DrawTypes DefaultDrawType = DrawTypes.MinMax;
        /// <summary>
        /// Palette whose first entry tracks ForeColor; OnForeColorChanged rewrites that entry.
        /// </summary>
        private readonly Color[] colors;
        /// <summary>
        /// Looked up by signal index in DrawSignal, so signal i is drawn with pens[i]; pens[0] is
        /// rebuilt when ForeColor changes.
        /// </summary>
        private readonly Pen[] pens;
        /// <summary>
        /// Observable list; its ItemAdded, ItemRemoved and ItemChanged events keep paths, pathValid
        /// and rangesY sized and scaled to match it.
        /// </summary>
        private readonly ListOfChangeables<Signal> signals;
        /// <summary>
        /// Marker positions in data units, drawn by DrawMarkers as vertical lines (X) and
        /// horizontal lines (Y) on top of the signals.
        /// </summary>
        private readonly List<double> markersX;
        private readonly List<double> markersY;
        /// <summary>
        /// Shared horizontal range for all signals. The instance is never replaced, so the Changed
        /// subscription made in the constructor stays attached; setters copy values into it with
        /// Set.
        /// </summary>
        private readonly RangeD rangeX;
        /// <summary>
        /// Set once a left drag moves more than 5 pixels, and cleared on mouse up; while set, click
        /// and double-click events are not forwarded.
        /// </summary>
        private bool zooming;
        /// <summary>
        /// Parallel to paths: true means paths[i] matches the current ranges and size and can be
        /// drawn as is. Every Invalidate resets all entries.
        /// </summary>
        private bool[] pathValid;
        private Point mouseDownLocation;
        private Point mouseUpLocation;
        /// <summary>
        /// Image of the control taken at mouse down, used as the clean background for each frame of
        /// the drag selection and to erase it on release.
        /// </summary>
        private Bitmap snapshot;
        /// <summary>
        /// Pixel row of the value zero and pixels per unit for the signal being drawn; DrawSignal
        /// recomputes both for each signal before building its path.
        /// </summary>
        private double offsetY;
        private double scaleY;
        private bool autoScaleX;
        private bool autoScaleY;
        private BorderStyle borderStyle;
        private Brush textBrush;
        private GraphicsPath[] paths;
        private ScrollBars mouseZooming;
        /// <summary>
        /// One vertical range per signal, with at least one element even when no signal is present.
        /// Element 0 is the one that RangeY, mouse zooming, ToValue and the Y markers use.
        /// </summary>
        private RangeD[] rangesY;
        private bool disposed;


        public SimpleSignalView()
        {
            signals = new ListOfChangeables<Signal>();
            markersX = new List<double>();
            markersY = new List<double>();
            pathValid = new bool[0];
            autoScaleX = true;
            autoScaleY = true;
            borderStyle = BorderStyle.FixedSingle;
            paths = new GraphicsPath[0];
            // Double buffering keeps the full repaint from flickering, because each paint redraws
            // every signal path.
            DoubleBuffered = true;
            // Makes a resize repaint the whole client area, and that repaint also marks all cached
            // paths stale through OnInvalidated.
            ResizeRedraw = true;

            textBrush = new SolidBrush(ForeColor);
            // Stores OnRangeYValueChanged in the private event's delegate, so each rangesY element
            // can subscribe and unsubscribe with the same delegate instance.
            RangeYChangedInternal = OnRangeYValueChanged;

            colors = new Color[]
            {
                ForeColor,
                Color.Blue,
                Color.Red,
                Color.Yellow,
                Color.Green
            };
            pens = new Pen[]
            {
                new Pen(colors[0]),
                new Pen(colors[1]),
                new Pen(colors[2]),
                new Pen(colors[3])
            };

            rangeX = new RangeD();
            rangeX.Changed += OnRangeXValueChanged;
            // rangesY starts with one element so RangeY, ToValue and DrawMarkers have a Y range
            // before any signal is added.
            rangesY = new RangeD[] { new RangeD(), };
            rangesY[0].Changed += RangeYChangedInternal;

            // These handlers keep the per-signal arrays the same length as the list; the list must
            // be subscribed before any signal is added.
            signals.ItemAdded += OnSignalItemAdded;
            signals.ItemRemoved += OnSignalItemRemoved;
            signals.ItemChanged += OnSignalItemChanged;
        }

        public event EventHandler RangeXChanged;
        public event EventHandler RangeYChanged;
        public event EventHandler SignalChanged;

        private event EventHandler RangeYChangedInternal;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ScrollBars MouseZooming
        {
            // Selects the drag-zoom axis: Horizontal sets only X, Vertical sets only Y, Both sets
            // both from a rectangle, and None turns dragging off.
            set 
            { 
                mouseZooming = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public BorderStyle BorderStyle
        {
            set
            {
                borderStyle = value;
                // CreateParams is read only when the window handle is created, so the handle is
                // rebuilt for the new border to take effect.
                RecreateHandle();
                Invalidate();
            }
        }

        [DefaultValue(null)]
        public Signal Signal
        {
            // Replaces the first list entry when one exists and otherwise appends, so the list
            // raises ItemChanged or ItemAdded and the view rescales and redraws.
            set
            {
                if(signals.Count > 0)
                {
                    signals[0] = value;
                }
                else 
                {
                    signals.Add(value);
                }
            }
        }

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public RangeD RangeX
        {
            set 
            {
                // An explicit range turns X auto-scaling off, and the values are copied into the
                // existing rangeX so its Changed subscription is kept. Assigning a range equal to
                // the current one changes nothing and leaves auto-scaling as it was.
                ArgumentNullException.ThrowIfNull(value, nameof(value));

                if(!(rangeX == value))
                {
                    autoScaleX = false;
                    rangeX.Set(value.Low, value.High);
                }
            }
        }

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public RangeD RangeY
        {
            set
            {
                // Same pattern as RangeX, applied to the first vertical range only.
                ArgumentNullException.ThrowIfNull(value, nameof(value));

                if(!(rangesY[0] == value)) 
                {
                    autoScaleY = false;
                    rangesY[0].Set(value.Low, value.High);
                }
            }
        }

        [DefaultValue(true)]
        public bool AutoScaleX
        {
            // Turning auto-scaling on refits X to the first signal at once; turning it off keeps
            // the current range until it is set explicitly.
            set
            {
                if(autoScaleX != value)
                {
                    autoScaleX = value;
                    if(autoScaleX)
                    {
                        UpdateAutoScaleX();
                    }
                }
            }
        }
        [DefaultValue(true)]
        public bool AutoScaleY
        {
            // Turning auto-scaling on refits every signal's vertical range at once, using the
            // current X window.
            set
            {
                if(autoScaleY != value)
                {
                    autoScaleY = value;
                    if(autoScaleY)
                    {
                        UpdateAutoScaleY();
                    }
                }
            }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                // For FixedSingle a window style bit is added, and for Fixed3D an extended style
                // bit is added; None adds neither, so no border is drawn.
                CreateParams createParams = base.CreateParams;

                if(borderStyle == BorderStyle.FixedSingle)
                {
                    createParams.Style |= 0x00800000;
                }
                else if(borderStyle == BorderStyle.Fixed3D)
                {
                    createParams.ExStyle |= 0x00000200;
                }

                return createParams;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The disposed flag makes a repeated Dispose call skip the pen and brush disposal;
            // snapshot is null when no mouse press is pending.
            if(!disposed)
            {
                if(disposing)
                {
                    snapshot?.Dispose();
                    textBrush.Dispose();

                    Pen[] allPens = pens;
                    for(Int32 i = 0; i < allPens.Length; i++)
                    {
                        allPens[i].Dispose();
                    }
                }

                disposed = true;
            }

            base.Dispose(disposing);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // A snapshot is taken on every press, zooming or not, because the drag threshold is
            // only checked later in OnMouseMove.
            mouseDownLocation = e.Location;
            snapshot = new Bitmap(ClientRectangle.Size.Width, ClientRectangle.Size.Height);

            base.DrawToBitmap(snapshot, ClientRectangle);
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if(e.Button == MouseButtons.Left)
            {
                if(!(mouseZooming == 0))
                {
                    if(snapshot != null)
                    {
                        if(!zooming)
                        {
                            // Drag threshold: from a press at (100, 50), a move to (104, 53) does
                            // not start zooming, but a move to (106, 50) does, because 6 > 5.
                            if(Math.Abs(e.X - mouseDownLocation.X) > 5 || Math.Abs(e.Y - mouseDownLocation.Y) > 5) 
                            {
                                zooming = true;
                            }
                        }
                        else
                        {
                            // Each frame draws on a fresh copy of the snapshot, so the previous
                            // selection is not left behind.
                            Bitmap bitmap = new Bitmap(snapshot);

                            Graphics bitmapGraphics = Graphics.FromImage(bitmap);
                            // Drawn straight to the screen instead of through Invalidate, so
                            // cached paths are kept and OnPaint does not run during the drag.
                            Graphics controlGraphics = CreateGraphics();
                            using(Pen pen = new Pen(SystemColors.Highlight))
                            {
                                Point start;

                                switch(mouseZooming)
                                {
                                    case ScrollBars.Horizontal:
                                    {
                                        // Horizontal zoom: a line at the pointer's row spans from
                                        // the lesser to the greater X, with 7-pixel end ticks
                                        // (±3), so the drag direction does not matter.
                                        start = new Point(Math.Min(mouseDownLocation.X, e.X), e.Y);
                                        bitmapGraphics.DrawLine(pen, start.X, (start.Y - 3), start.X, (start.Y + 3));

                                        Point end = new Point(Math.Max(mouseDownLocation.X, e.X), e.Y);
                                        bitmapGraphics.DrawLine(pen, end.X, (end.Y - 3), end.X, (end.Y + 3));
                                        bitmapGraphics.DrawLine(pen, start, end);
                                        break;
                                    }
                                    case ScrollBars.Vertical:
                                    {
                                        // Vertical zoom mirrors the horizontal case: a vertical
                                        // line at the pointer's column, with 7-pixel ticks at both
                                        // ends.
                                        start = new Point(e.X, Math.Min(mouseDownLocation.Y, e.Y));
                                        
                                        Point end = new Point(e.X, Math.Max(mouseDownLocation.Y, e.Y));
                                        bitmapGraphics.DrawLine(pen, (start.X - 3), start.Y, (start.X + 3), start.Y);
                                        bitmapGraphics.DrawLine(pen, (end.X - 3), end.Y, (end.X + 3), end.Y);
                                        bitmapGraphics.DrawLine(pen, start, end);
                                        break;
                                    }
                                    case ScrollBars.Both:
                                    {
                                        // Both axes: a rectangle from the lesser corner with
                                        // absolute width and height, outlined and filled with the
                                        // highlight colour at alpha 64 so the plot shows through.
                                        start = new Point(Math.Min(mouseDownLocation.X, e.X), Math.Min(mouseDownLocation.Y, e.Y));
                                        Size size = new Size(Math.Abs(mouseDownLocation.X - e.X), Math.Abs(mouseDownLocation.Y - e.Y));
                                        Rectangle selection = new Rectangle(start, size);

                                        SolidBrush brush = new SolidBrush(Color.FromArgb(64, SystemColors.Highlight));
                                        bitmapGraphics.DrawRectangle(pen, selection);
                                        bitmapGraphics.FillRectangle(brush, selection);
                                        brush.Dispose();
                                        break;
                                    }
                                }

                                bitmapGraphics.Dispose();

                                controlGraphics.DrawImageUnscaled(bitmap, 0, 0);
                                bitmap.Dispose();
                                controlGraphics.Dispose();
                            }
                        }       
                    }
                }
            }
            
            base.OnMouseMove(e);
        }
        protected override void OnMouseClick(MouseEventArgs e)
        {
            // A drag that turned into a zoom must not also count as a click on the control.
            if(!zooming)
            {
                base.OnMouseClick(e);
            }
        }
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            if(!zooming)
            {
                base.OnMouseDoubleClick(e);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if(zooming)
            {
                zooming = false;

                Graphics graphics = CreateGraphics();
                if(snapshot != null)
                {
                    // Painting the snapshot back erases the selection before the range change
                    // triggers a real repaint.
                    graphics.DrawImageUnscaled(snapshot, 0, 0);
                    graphics.Dispose();
                    snapshot.Dispose();
                    snapshot = null;
                }

                mouseUpLocation = e.Location;
                // ToValue throws for points outside the client rectangle, so the release point is
                // clamped first. For example, with a client 200 pixels wide, a release at x = 250
                // becomes 200.
                if(mouseUpLocation.X < ClientRectangle.Left)
                {
                    mouseUpLocation.X = ClientRectangle.Left;
                }
                if(mouseUpLocation.X > ClientRectangle.Right)
                {
                    mouseUpLocation.X = ClientRectangle.Right;
                }
                if(mouseUpLocation.Y < ClientRectangle.Top)
                {
                    mouseUpLocation.Y = ClientRectangle.Top;
                }
                if(mouseUpLocation.Y > ClientRectangle.Bottom)
                {
                    mouseUpLocation.Y = ClientRectangle.Bottom;
                }

                // mouseDownLocation needs no clamping because the press happened on the control.
                Point<Double> start = ToValue(mouseDownLocation);
                switch(mouseZooming)
                {
                    case ScrollBars.Horizontal:
                    {
                        Point<Double> end = ToValue(mouseUpLocation);
                        // Min and Max order the corners, so dragging right-to-left or
                        // bottom-to-top gives the same range as the other direction.
                        RangeD newRangeX = new RangeD(Math.Min(start.X, end.X), Math.Max(start.X, end.X));

                        // Setting the range goes through rangeX's Changed handler, which turns X
                        // auto-scaling off and invalidates.
                        rangeX.Set(newRangeX);
                        break;
                    }
                    case ScrollBars.Vertical:
                    {
                        Point<Double> end = ToValue(mouseUpLocation);
                        RangeD newRangeY = new RangeD(Math.Min(start.Y, end.Y), Math.Max(start.Y, end.Y));

                        rangesY[0].Set(newRangeY);
                        break;
                    }
                    case ScrollBars.Both:
                    {
                        Point<Double> end = ToValue(mouseUpLocation);
                        RangeD newRangeX = new RangeD(Math.Min(start.X, end.X), Math.Max(start.X, end.X));
                        RangeD newRangeY = new RangeD(Math.Min(start.Y, end.Y), Math.Max(start.Y, end.Y));

                        rangeX.Set(newRangeX);
                        // X is set before Y here; the X handler refits auto-scaled Y, and the
                        // explicit Y range set afterwards takes its place.
                        rangesY[0].Set(newRangeY);
                        break;
                    }
                }
            }

            base.OnMouseUp(e);
        }

        protected override void OnForeColorChanged(EventArgs e)
        {
            // Keeps the first signal's pen and the error-text brush in step with ForeColor.
            colors[0] = ForeColor;
            pens[0] = new Pen(colors[0]);
            textBrush = new SolidBrush(ForeColor);
            base.OnForeColorChanged(e);
        }

        protected override void OnResize(EventArgs e)
        {
            // Redraws on resize only when a first signal exists; ResizeRedraw also invalidates on
            // resize.
            if(signals.Count > 0)
            {
                if(signals[0] != null)
                {
                    Invalidate();
                }
            }
            base.OnResize(e);
        }

        protected override void OnInvalidated(InvalidateEventArgs e)
        {
            // Each invalidation, including partial ones, marks every cached path stale, so the
            // next paint rebuilds paths against the current ranges and size.
            InvalidatePaths();
            base.OnInvalidated(e);
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            // Signals are painted in list order, so later ones lie on top; markers are drawn last,
            // above all signals.
            for(Int32 i = 0; i < signals.Count; i++)
            {
                DrawSignal(i, e);
            }
            DrawMarkers(e);
            
            base.OnPaint(e);
        }

        private Point<double> ToValue(Point location)
        {
            return ToValue(location.X, location.Y);
        }
        /// <summary>
        /// Maps a client pixel to data values. The bottom edge maps to rangesY[0].Low, so Y is
        /// inverted. With a client of 200×100, rangeX 0..10 and Y range -1..1, pixel (50, 25) gives
        /// x = 0 + 50·10/200 = 2.5 and y = -1 + (25−100)·2/(0−100) = 0.5.
        /// </summary>
        private Point<double> ToValue(Int32 x, Int32 y)
        {
            // Bounds are inclusive of Right and Bottom, which is what the clamping in OnMouseUp
            // relies on.
            if(x < ClientRectangle.Left || ClientRectangle.Right < x)
            {
                throw new ArgumentOutOfRangeException();
            }
            if(y < ClientRectangle.Top || ClientRectangle.Bottom < y)
            {
                throw new ArgumentOutOfRangeException();
            }

            Rectangle bounds = ClientRectangle;
            return new Point<double>(
                rangeX.Low + (x - bounds.Left) * rangeX.Length / bounds.Width,
                rangesY[0].Low + (y - bounds.Bottom) * rangesY[0].Length / (bounds.Top - bounds.Bottom));
        }

        private void UpdateAutoScale()
        {
            UpdateAutoScaleX();
            UpdateAutoScaleY();
        }
        /// <summary>
        /// X auto-scaling follows the full X range of the first signal only; the other signals do
        /// not widen it.
        /// </summary>
        private void UpdateAutoScaleX()
        {
            if(signals.Count > 0)
            {
                if(signals[0] != null)
                {
                    if(autoScaleX)
                    {
                        RangeD signalRange = signals[0].RangeX;

                        rangeX.Set(signalRange.Low, signalRange.High);
                        // Set again because OnRangeXValueChanged, which is subscribed to
                        // rangeX.Changed, clears the flag whenever that event fires.
                        autoScaleX = true;
                    }
                }
            }
        }
        private void UpdateAutoScaleY()
        {
            // Each signal gets its own vertical fit. The flag is restored afterwards because
            // OnRangeYValueChanged clears it whenever a Y range raises Changed.
            if(autoScaleY)
            {
                for(Int32 i = 0; i < signals.Count; i++)
                {
                    UpdateRangeY(i);
                }

                autoScaleY = true;
            }
        }
        /// <summary>
        /// Fits one vertical range to the signal values inside the visible X window. A signal that
        /// does not overlap rangeX, or that is neither a Signal1 nor an XYSignal, keeps its
        /// previous range.
        /// </summary>
        private void UpdateRangeY(Int32 index)
        {
            Signal signal = signals[index];
            if(signal != null)
            {
                if(signal.RangeX.Intersects(rangeX))
                {
                    if(signal is Signal1 signal1)
                    {
                        RangeD range = signal1.GetRangeY(signal1.RangeX.Intersection(rangeX));

                        // A flat signal would give a zero-height range, so it is padded by one
                        // unit each side: a constant value of 3 gives 2..4.
                        if(range.Length == 0)
                        {
                            RangeD padded = new RangeD(range.Low - 1, range.High + 1);
                            rangesY[index].Set(padded.Low, padded.High);
                        }
                        else
                        {
                            // Otherwise a quarter of the span is added on each side: values 2..6
                            // (length 4) give 1..7, so the trace does not touch the edges.
                            RangeD padded = new RangeD(range.Low - range.Length / 4, range.High + range.Length / 4);
                            rangesY[index].Set(padded.Low, padded.High);
                        }
                    }
                    else if(signal is XYSignal xySignal)
                    {
                        RangeD range = xySignal.GetRangeY(xySignal.RangeX.Intersection(rangeX));
                        RangeD unitPadded = new RangeD(range.Low - 1, range.High + 1);

                        // Same padding rules as for Signal1: one unit each side when flat, a
                        // quarter of the span otherwise.
                        if(range.Length == 0)
                        {
                            rangesY[index].Set(unitPadded.Low, unitPadded.High);
                        }
                        else
                        {
                            RangeD padded = new RangeD(range.Low - range.Length / 4, range.High + range.Length / 4);
                            rangesY[index].Set(padded.Low, padded.High);
                        }
                    }
                }
            }
        }

        private void OnSignalItemChanged(Object sender, ItemEventArgs<Signal> e)
        {
            // Only the first signal is exposed through the Signal property, so SignalChanged is
            // raised only for index 0.
            if(e.Index == 0)
            {
                RaiseSignalChanged(e);
            }

            UpdateAutoScale();
            Invalidate();
        }
        private void OnSignalItemRemoved(Object sender, ItemEventArgs<Signal> e)
        {
            if(e.Index == 0)
            {
                RaiseSignalChanged(e);
            }

            Int32 count = signals.Count;

            // The last Y range is unsubscribed before the resize drops it. Resizing keeps at least
            // one element, so RangeY still works with an empty list.
            rangesY[^1].Changed -= RangeYChangedInternal;
            Array.Resize(ref rangesY, Math.Max(count, 1));
            Array.Resize(ref pathValid, count);
            Array.Resize(ref paths, count);

            UpdateAutoScaleX();
            Invalidate();
        }
        private void OnSignalItemAdded(Object sender, ItemEventArgs<Signal> e)
        {
            Int32 index = e.Index;
            if(index == 0)
            {
                RaiseSignalChanged(e);
            }

            Int32 count = signals.Count;
            // Array.Resize grows with null paths and false flags, so DrawSignal creates the
            // missing path on first paint.
            Array.Resize(ref paths, count);
            Array.Resize(ref pathValid, count);

            if(autoScaleX)
            {
                UpdateAutoScaleX();
            }

            Array.Resize(ref rangesY, count);
            // Index 0 reuses the range created in the constructor, which is the instance RangeY
            // writes into; other indices get a new range.
            if(index != 0)
            {
                rangesY[e.Index] = new RangeD();
            }
            rangesY[e.Index].Changed += RangeYChangedInternal;

            // X is refitted before the new signal's Y range, so the Y fit uses the updated visible
            // window.
            if(autoScaleY)
            {
                UpdateRangeY(e.Index);
            }
            
            if(autoScaleX)
            {
                UpdateAutoScaleX();
            }

            Invalidate();
        }
        private void InvalidatePaths()
        {
            // Only the flags are cleared; the path objects are kept so DrawSignal can dispose of
            // each one before replacing it.
            for(Int32 i = 0; i < pathValid.Length; i++)
            {
                pathValid[i] = false;
            }
        }
        private void OnRangeXValueChanged(Object sender, EventArgs e)
        {
            // A new X window changes which samples are visible, so the auto-scaled Y ranges are
            // refitted to it.
            autoScaleX = false;
            UpdateAutoScaleY();
            Invalidate();

            // Exceptions from subscribers are swallowed, so a throwing handler does not escape the
            // range change that raised it.
            try
            {
                RangeXChanged?.Invoke(this, e);
            }
            catch(Exception)
            {
            }
        }
        private void OnRangeYValueChanged(Object sender, EventArgs e)
        {
            autoScaleY = false;
            Invalidate();

            try
            {
                RangeYChanged?.Invoke(this, e);
            }
            catch(Exception)
            {
            }
        }
        private void RaiseSignalChanged(EventArgs e)
        {
            // Invalidates before notifying, so listeners that query the view see a repaint already
            // pending.
            Invalidate();
            try
            {
                SignalChanged?.Invoke(this, e);
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// Draws one signal. Signal1 types with a known sample type get a cached GraphicsPath that
        /// is reused until the next invalidation; other signals draw themselves on every paint.
        /// </summary>
        private void DrawSignal(Int32 index, PaintEventArgs e)
        {
            Signal signal = signals[index];
            if(signal == null)
            {
                return;
            }
            if(signal.Data == null)
            {
                return;
            }

            GraphicsPath path = paths[index];
            if(path == null)
            {
                path = new GraphicsPath();
                pathValid[index] = false;
                paths[index] = path;
            }
            else if(pathValid[index])
            {
                // Cache hit: the path is still valid for the current ranges and size, so it is
                // drawn without rebuilding.
                e.Graphics.DrawPath(pens[index], path);
                return;
            }

            Rectangle bounds = ClientRectangle;
            // offsetY is the pixel row of data value 0 after the signal's own offset, and scaleY
            // is pixels per unit. With Top 0, Bottom 100, Y range 0..10, OffsetY 0 and ScaleY 1,
            // pixels per unit is −10 and offsetY is 100, so value 5 lands on row 50.
            offsetY = (Int32)(bounds.Bottom - (rangesY[index].Low - signal.OffsetY) * ((bounds.Top - bounds.Bottom) / (rangesY[index].High - rangesY[index].Low)));
            scaleY = signal.ScaleY * ((bounds.Top - bounds.Bottom) / (rangesY[index].High - rangesY[index].Low));

            // A zero-height Y range makes the scale infinite or NaN; the signal is then left
            // undrawn for this paint instead of producing an unusable path.
            if(double.IsNaN(offsetY) || double.IsInfinity(offsetY))
            {
                return;
            }
            if(double.IsNaN(scaleY) || double.IsInfinity(scaleY))
            {
                return;
            }

            if(signal is Signal1)
            {
                if(signal is SignalS signalS)
                {
                    path.Dispose();
                    // The old path is disposed before being replaced. A null result means nothing
                    // is visible, so the flag stays false and a rebuild is tried on the next
                    // paint.
                    GraphicsPath created = paths[index] = CreatePath(signalS, offsetY, scaleY); // kept in paths[index] and drawn again on the next paint: not disposed here
                    {
                        if(created != null)
                        {
                            pathValid[index] = true;
                            e.Graphics.DrawPath(pens[index], created);
                            return;
                        }
                        pathValid[index] = false;
                    }
                }
                else if(signal is SignalI signalI)
                {
                    path.Dispose();
                    GraphicsPath created = paths[index] = CreatePath(signalI, offsetY, scaleY); // kept in paths[index] and drawn again on the next paint: not disposed here
                    {
                        if(created != null)
                        {
                            pathValid[index] = true;
                            e.Graphics.DrawPath(pens[index], created);
                            return;
                        }
                        pathValid[index] = false;
                    }
                }
                else if(signal is SignalF signalF)
                {
                    path.Dispose();
                    GraphicsPath created = paths[index] = CreatePath(signalF, offsetY, scaleY); // kept in paths[index] and drawn again on the next paint: not disposed here
                    {
                        if(created != null)
                        {
                            pathValid[index] = true;
                            e.Graphics.DrawPath(pens[index], created);
                            return;
                        }
                        pathValid[index] = false;
                    }
                }
                else if(signal is SignalD signalD)
                {
                    path.Dispose();
                    GraphicsPath created = paths[index] = CreatePath(signalD, offsetY, scaleY); // kept in paths[index] and drawn again on the next paint: not disposed here
                    {
                        if(created != null)
                        {
                            pathValid[index] = true;
                            e.Graphics.DrawPath(pens[index], created);
                            return;
                        }
                        pathValid[index] = false;
                    }
                }
                else
                {
                    try
                    {
                        // Signal1 types without a matching CreatePath draw themselves on every
                        // paint. An exception is shown as text in the top-left corner instead of
                        // breaking the paint.
                        signal.Draw(e.Graphics, ClientRectangle, e.ClipRectangle, pens[index], DrawingMethods.MinMax);
                    }
                    catch(Exception ex)
                    {
                        e.Graphics.DrawString(ex.GetType().Name + ": " + ex.Message, Font, textBrush, 10, 10);
                    }
                }
            }
            else
            {
                try
                {
                    // Non-Signal1 signals get both ranges and map their own coordinates; errors
                    // are reported on screen in the same way.
                    signal.Draw(e.Graphics, ClientRectangle, rangeX, rangesY[index], e.ClipRectangle, pens[index], DrawingMethods.MinMax);
                }
                catch(Exception ex)
                {
                    e.Graphics.DrawString(ex.GetType().Name + ": " + ex.Message, Font, textBrush, 10, 10);
                }
            }
        }
        /// <summary>
        /// Builds a path in two modes. When there are more samples than pixel columns, each column
        /// becomes a min–max bar over its bucket of samples. Otherwise the samples are joined by a
        /// polyline.
        /// </summary>
        private GraphicsPath CreatePath(SignalS signal, Double offset, Double scale)
        {
            Rectangle bounds = new Rectangle(ClientRectangle.Location, ClientRectangle.Size);

            if(!signal.RangeX.Intersects(rangeX))
            {
                return null;
            }

            RangeD visible = signal.RangeX.Intersection(rangeX);
            // Pixel span of the visible window: with a width of 200, rangeX 0..10 and visible
            // 2..10, pixels become 40..200.
            RangeI samples = new RangeI(signal.ConvertX(visible.Low), signal.ConvertX(visible.High));
            RangeI pixels = new RangeI
            (
                (Int32)(bounds.Left + (visible.Low - rangeX.Low) / rangeX.Length * (bounds.Right - bounds.Left)),
                (Int32)(bounds.Left + (visible.High - rangeX.Low) / rangeX.Length * (bounds.Right - bounds.Left))
            );

            if(pixels.Length == 0)
            {
                return null;
            }

            GraphicsPath path = new GraphicsPath();
            RangeI columns = pixels;
            if(samples.Length > pixels.Length)
            {
                // columns equals pixels, so this starts at samples.Low.
                Int32 end = (Int32)(samples.Low + (columns.Low - pixels.Low) / columns.Length * samples.Length);

                for(Int32 column = columns.Low; column <= columns.High; column++)
                {
                    Int32 start = end;
                    // Bucket boundary for each column. With samples.Low 0, samples.Length 1000 and
                    // columns.Length 160, column 40 ends at 1000/161 ≈ 6 and column 41 at 2000/161
                    // ≈ 12. Each bucket starts where the previous one ended.
                    end = (Int32)(samples.Low + (double)(column + 1 - pixels.Low) * samples.Length / (columns.Length + 1));

                    // Value extremes are mapped to rows; because the scale is usually negative,
                    // low can lie below high on screen.
                    RangeD values = offset + ArrayTools.Range(signal.Data, start, end) * scale;
                    Int32 low = (Int32)values.Low;
                    Int32 high = (Int32)values.High;

                    // A bar is drawn when the rows differ by two or more, or when low lies below
                    // high. A difference of 0 or 1 draws a one-pixel horizontal stub so the column
                    // still shows.
                    if(high - low >= 2 || high - low <= -1)
                    {
                        // StartFigure keeps each column a separate figure, so DrawPath does not
                        // join bars with diagonal lines.
                        path.StartFigure();
                        path.AddLine(bounds.Left + column, low, bounds.Left + column, high);
                    }
                    else
                    {
                        path.StartFigure();
                        path.AddLine(bounds.Left + column, low, bounds.Left + column + 1, low);
                    }
                }
            }
            else 
            {
                // Polyline mode: startX is the pixel position of the first visible sample.
                Int32 startX = pixels.Low + (Int32)((signal.ConvertX(samples.Low) - rangeX.Low) / rangeX.Length * pixels.Length);

                // Steps back one sample when possible, so the line enters from the left instead of
                // starting inside the window; the samples.Low > 0 guard keeps the index
                // non-negative.
                if(startX > 0 && samples.Low > 0)
                {
                    samples.Low = samples.Low - 1;
                    startX = pixels.Low + (Int32)((signal.ConvertX(samples.Low) - rangeX.Low) / rangeX.Length * pixels.Length);
                }

                // Pixel distance between consecutive samples: with pixels.Length 160, ScaleX 0.1
                // and rangeX.Length 10, step is 1.6.
                Single step = (Single)(pixels.Length * signal.ScaleX / rangeX.Length);
                // Extends one sample to the right, clamped to the last index, so the line runs to
                // the right edge.
                samples.High = Math.Min(signal.Data.Length - 1, samples.High + 1);

                Int32 x = startX;
                Int32 y = (Int32)(offset + signal.Data[samples.Low] * scale);

                for(Int32 i = 1; i < samples.Length + 1; i++)
                {
                    Int32 previousX = x;
                    // x is computed from i each time instead of adding step, so rounding does not
                    // build up along the line.
                    x = startX + (Int32)(i * step);

                    Int32 previousY = y;
                    y = (Int32)(offset + signal.Data[samples.Low + i] * scale);
                    path.AddLine(previousX, previousY, x, y);
                }
            }

            return path;
        }
        /// <summary>
        /// Same two-mode construction as the SignalS overload, applied to SignalI data.
        /// </summary>
        private GraphicsPath CreatePath(SignalI signal, Double offset, Double scale)
        {
            Rectangle bounds = new Rectangle(ClientRectangle.Location, ClientRectangle.Size);

            if(!signal.RangeX.Intersects(rangeX))
            {
                return null;
            }

            RangeD visible = signal.RangeX.Intersection(rangeX);
            RangeI pixels = new RangeI
            (
                (Int32)(bounds.Left + (visible.Low - rangeX.Low) / rangeX.Length * (bounds.Right - bounds.Left)),
                (Int32)(bounds.Left + (visible.High - rangeX.Low) / rangeX.Length * (bounds.Right - bounds.Left))
            );
            RangeI samples = new RangeI(signal.ConvertX(visible.Low), signal.ConvertX(visible.High));

            if(pixels.Length == 0)
            {
                return null;
            }

            GraphicsPath path = new GraphicsPath();
            RangeI columns = pixels;
            if(samples.Length > pixels.Length)
            {
                Int32 end = (Int32)(samples.Low + (columns.Low - pixels.Low) / columns.Length * samples.Length);

                for(Int32 column = columns.Low; column <= columns.High; column++)
                {
                    Int32 start = end;
                    end = (Int32)(samples.Low + (double)(column + 1 - pixels.Low) * samples.Length / (columns.Length + 1));

                    RangeD values = offset + ArrayTools.Range(signal.Data, start, end) * scale;
                    Int32 low = (Int32)values.Low;
                    Int32 high = (Int32)values.High;

                    if(high - low >= 2 || high - low <= -1)
                    {
                        path.StartFigure();
                        path.AddLine(bounds.Left + column, low, bounds.Left + column, high);
                    }
                    else
                    {
                        path.StartFigure();
                        path.AddLine(bounds.Left + column, low, bounds.Left + column + 1, low);
                    }
                }
            }
            else 
            {
                Int32 startX = pixels.Low + (Int32)((signal.ConvertX(samples.Low) - rangeX.Low) / rangeX.Length * pixels.Length);

                if(startX > 0 && samples.Low > 0)
                {
                    samples.Low = samples.Low - 1;
                    startX = pixels.Low + (Int32)((signal.ConvertX(samples.Low) - rangeX.Low) / rangeX.Length * pixels.Length);
                }

                Single step = (Single)(pixels.Length * signal.ScaleX / rangeX.Length);
                samples.High = Math.Min(signal.Data.Length - 1, samples.High + 1);

                Int32 x = startX;
                Int32 y = (Int32)(offset + signal.Data[samples.Low] * scale);

                for(Int32 i = 1; i < samples.Length + 1; i++)
                {
                    Int32 previousX = x;
                    x = startX + (Int32)(i * step);

                    Int32 previousY = y;
                    y = (Int32)(offset + signal.Data[samples.Low + i] * scale);
                    path.AddLine(previousX, previousY, x, y);
                }
            }

            return path;
        }
        private GraphicsPath CreatePath(SignalF signal, Double offset, Double scale)
        {
            // The signal's monitor is held while its ranges and Data are read, so code that locks
            // the same signal object cannot run at the same time as the path build.
            lock(signal)
            {
                Rectangle bounds = new Rectangle(ClientRectangle.Location, ClientRectangle.Size);

                if(!signal.RangeX.Intersects(rangeX))
                {
                    return null;
                }

                RangeD visible = signal.RangeX.Intersection(rangeX);
                RangeI samples = new RangeI(signal.ConvertX(visible.Low), signal.ConvertX(visible.High));
                // Multiplies before dividing: width 200, rangeX 0..10, visible 2..10 gives pixels
                // 40..200.
                RangeI pixels = new RangeI
                (
                    (Int32)(bounds.Left + (visible.Low - rangeX.Low) * bounds.Width / rangeX.Length),
                    (Int32)(bounds.Left + (visible.High - rangeX.Low) * bounds.Width / rangeX.Length)
                );

                if(pixels.Length == 0)
                {
                    return null;
                }

                GraphicsPath path = new GraphicsPath();
                RangeI columns = pixels;
                if(samples.Length > pixels.Length)
                {
                    Int32 end = (Int32)(samples.Low + (columns.Low - pixels.Low) * samples.Length / (columns.Length + 1));

                    // The column loop stops before columns.High, so the last column gets no bar in
                    // this overload.
                    for(Int32 column = columns.Low; column < columns.High; column++)
                    {
                        Int32 start = end;
                        end = (Int32)(samples.Low + (double)(column + 1 - pixels.Low) * samples.Length / (columns.Length + 1));

                        RangeD values = offset + ArrayTools.Range(signal.Data, start, end) * scale;
                        Int32 low = (Int32)values.Low;
                        Int32 high = (Int32)values.High;

                        if(high - low >= 2 || high - low <= -1)
                        {
                            path.StartFigure();
                            path.AddLine(bounds.Left + column, low, bounds.Left + column, high);
                        }
                        else
                        {
                            path.StartFigure();
                            path.AddLine(bounds.Left + column, low, bounds.Left + column + 1, low);
                        }
                    }
                }
                else 
                {
                    Int32 startX = pixels.Low + (Int32)((signal.ConvertX(samples.Low) - rangeX.Low) / rangeX.Length * pixels.Length);
                    if(startX > 0 && samples.Low > 0)
                    {
                        samples.Low = samples.Low - 1;
                        startX = pixels.Low + (Int32)((signal.ConvertX(samples.Low) - rangeX.Low) / rangeX.Length * pixels.Length);
                    }
                    samples.High = Math.Min(signal.Data.Length - 1, samples.High + 1);

                    // Step here is pixels per sample from the extended sample span: 160 pixels
                    // over 80 samples gives 2.
                    Single step = pixels.Length / ((Single)(samples.Length));

                    Int32 x = startX;
                    Int32 y = (Int32)(offset + signal.Data[samples.Low] * scale);

                    for(Int32 i = 1; i < samples.Length + 1; i++)
                    {
                        Int32 previousX = x;
                        
                        x = startX + (Int32)(i * step);
                        
                        Int32 previousY = y;
                        y = (Int32)(offset + signal.Data[samples.Low + i] * scale);
                        path.AddLine(previousX, previousY, x, y);
                    }
                }

                return path;
            }
        }
        private GraphicsPath CreatePath(SignalD signal, Double offset, Double scale)
        {
            // Locked like the SignalF overload; the pixel mapping and the column loop match the
            // SignalS overload, while the step comes from pixels over samples.
            lock(signal)
            {
                Rectangle bounds = new Rectangle(ClientRectangle.Location, ClientRectangle.Size);

                if(!signal.RangeX.Intersects(rangeX))
                {
                    return null;
                }

                RangeD visible = signal.RangeX.Intersection(rangeX);
                RangeI samples = new RangeI(signal.ConvertX(visible.Low), signal.ConvertX(visible.High));
                RangeI pixels = new RangeI
                (
                    (Int32)(bounds.Left + (visible.Low - rangeX.Low) / rangeX.Length * (bounds.Right - bounds.Left)),
                    (Int32)(bounds.Left + (visible.High - rangeX.Low) / rangeX.Length * (bounds.Right - bounds.Left))
                );

                if(pixels.Length == 0)
                {
                    return null;
                }

                GraphicsPath path = new GraphicsPath();
                RangeI columns = pixels;
                if(samples.Length > pixels.Length)
                {
                    Int32 end = (Int32)(samples.Low + (columns.Low - pixels.Low) / columns.Length * samples.Length);

                    for(Int32 column = columns.Low; column <= columns.High; column++)
                    {
                        Int32 start = end;
                        end = (Int32)(samples.Low + (double)(column + 1 - pixels.Low) * samples.Length / (columns.Length + 1));

                        RangeD values = offset + ArrayTools.Range(signal.Data, start, end) * scale;
                        Int32 low = (Int32)values.Low;
                        Int32 high = (Int32)values.High;

                        if(high - low >= 2 || high - low <= -1)
                        {
                            path.StartFigure();
                            path.AddLine(bounds.Left + column, low, bounds.Left + column, high);
                        }
                        else
                        {
                            path.StartFigure();
                            path.AddLine(bounds.Left + column, low, bounds.Left + column + 1, low);
                        }
                    }
                }
                else
                {
                    Int32 startX = pixels.Low + (Int32)((signal.ConvertX(samples.Low) - rangeX.Low) / rangeX.Length * pixels.Length);
                    if(startX > 0 && samples.Low > 0)
                    {
                        samples.Low = samples.Low - 1;
                        startX = pixels.Low + (Int32)((signal.ConvertX(samples.Low) - rangeX.Low) / rangeX.Length * pixels.Length);
                    }
                    samples.High = Math.Min(signal.Data.Length - 1, samples.High + 1);

                    Single step = pixels.Length / (Single)samples.Length;

                    Int32 x = startX;
                    Int32 y = (Int32)(offset + signal.Data[samples.Low] * scale);
                    
                    for(Int32 i = 1; i < samples.Length + 1; i++)
                    {
                        Int32 previousX = x;

                        x = startX + (Int32)(i * step);
                        
                        Int32 previousY = y;
                        y = (Int32)(offset + signal.Data[samples.Low + i] * scale);
                        path.AddLine(previousX, previousY, x, y);
                    }
                }

                return path;
            }
        }

        /// <summary>
        /// Markers are drawn after the signals so they stay visible, and every line is limited to
        /// the clip rectangle.
        /// </summary>
        private void DrawMarkers(PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            Rectangle clip = e.ClipRectangle;
            Rectangle bounds = ClientRectangle;

            foreach(float marker in markersX.Select(static (value) => (float)value))
            {
                // Only X markers inside rangeX are drawn. With a width of 200 and rangeX 0..10,
                // marker 2.5 maps to x = 50.
                if(rangeX.Includes(marker))
                {
                    Int32 x = bounds.Left + (Int32)((marker - rangeX.Low) * bounds.Width / rangeX.Length);

                    // Markers outside the area being repainted are skipped.
                    if(clip.Right < x)
                    {
                        continue;
                    }
                    if(clip.Left > x)
                    {
                        continue;
                    }

                    graphics.DrawLine(Pens.Blue, x, clip.Top, x, clip.Bottom);
                }
            }

            foreach(float marker in markersY.Select(static (value) => (float)value))
            {
                // Y markers use the first vertical range with the bottom edge as Low. With a
                // height of 100 and range 0..10, marker 2.5 maps to y = 75; off-screen rows are
                // dropped by the clip checks below.
                Int32 y = bounds.Bottom + (Int32)((marker - rangesY[0].Low) * (bounds.Top - bounds.Bottom) / rangesY[0].Length);

                if(clip.Top > y)
                {
                    continue;
                }
                if(clip.Bottom < y)
                {
                    continue;
                }

                graphics.DrawLine(Pens.Red, clip.Left, y, clip.Right, y);
            }
        }

        public enum AutoScaleMode
        {
            Free,
            Grow,
        }
        /// <summary>
        /// Selects averaged or min–max reduction; the DefaultDrawType constant uses MinMax.
        /// </summary>
        public enum DrawTypes
        {
            Average,
            MinMax
        }
    }
}
