/*
 * Serves as the abstract base for lightweight controls that are drawn inside an ISimpleContainer
 * rather than as their own windows. Each control keeps its bounds, margins, padding, border,
 * colors and visibility, and most property setters act only when the value really changes, then
 * call a virtual On... hook that subclasses override. Changes that affect arrangement (visibility,
 * margin, auto-size) ask the parent to redo layout, while redraw requests go up through the
 * parent's Invalidate. Paint clips to the bounds and calls the background, content and border
 * hooks in a fixed order.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
namespace SimpleControls
{
    public abstract class SimpleControl
    {
        /// <summary>
        /// Read by ToString to identify the control.
        /// </summary>
        public string Name;
        /// <summary>
        /// Raised last in OnVisibleChanged, with a null EventArgs, after layout and redraw have
        /// been requested.
        /// </summary>
        public event EventHandler VisibleChange;
        
        ISimpleContainer parent;

        /// <summary>
        /// Changing either flag asks the parent to redo layout for this control.
        /// </summary>
        bool autoSizeWidth;
        bool autoSizeHeight;

        bool visible;
        //opaque affects Paint()
        bool opaque;

        //Bounds of SimpleControl
        Rectangle rectangle;

        Padding margins;
        Padding padding;
        /// <summary>
        /// Border thickness comes from BorderStyle: 0, 1 or 2 pixels on every side. ClientRectangle
        /// subtracts it from the bounds, and PreferredWidth and PreferredHeight add it back.
        /// </summary>
        Padding border;

        Color foreColor;
        Color backColor;

        BorderStyle borderStyle;

        DockStyle dockstyle;
        
        public BorderStyle BorderStyle
        {
            get => borderStyle;
            set
            {
                if (borderStyle != value)
                {
                    borderStyle = value;

                    // None, FixedSingle and Fixed3D map to 0, 1 and 2 pixels on all four sides.
                    if (borderStyle == BorderStyle.None)
                    {
                        border.All = 0;
                    }
                    else if (borderStyle == BorderStyle.FixedSingle)
                    {
                        border.All = 1;
                    }
                    else if (borderStyle == BorderStyle.Fixed3D)
                    {
                        border.All = 2;
                    }
                
                    // The bounds are unchanged, but the client area grows or shrinks with the
                    // border, so the resize hook runs.
                    OnResize(null);
                }
            }   
        }

        public bool Visible
        {
            get => visible;
            set
            {
                if (visible != value)
                {
                    visible = value;
                    OnVisibleChanged(null);
                }
            }
        }

        public bool Opaque
        {
            get => opaque;
            set => opaque = value;
        }

        public ISimpleContainer Parent
        {
            get => parent;
            set
            {
                // Only the stored reference and the hook change here; the control is not added to
                // or removed from any Controls collection.
                if ((parent != value))
                {
                    parent = value;
                    OnParentChanged(null);
                }
            }
        }

        /// <summary>
        /// The bounds are in the parent's coordinates, because PointToRoot adds Location to the
        /// parent's own root point.
        /// </summary>
        public int Left => rectangle.Left;

        public int Right => rectangle.Right;

        public int Top => rectangle.Top;

        public int Bottom => rectangle.Bottom;

        public Point Location
        {
            get => rectangle.Location;
            set
            {
                // A move calls only OnLocationChanged; no redraw or re-layout is requested here.
                if (rectangle.Location != value)
                {
                    rectangle.Location = value;
                    OnLocationChanged(null);
                }
            }
        }

        public Size Size
        {
            get => rectangle.Size;
            set
            {
                if (rectangle.Size != value)
                {
                    rectangle.Size = value;
                    OnResize(null);
                }
            }
        }

        /// <summary>
        /// The bounds shrunk by border and padding. For example, bounds (10,20,100,50) with a
        /// FixedSingle border and padding 1 give (12,22,96,46). Width and height go negative when
        /// the bounds are smaller than the insets.
        /// </summary>
        public Rectangle ClientRectangle => new Rectangle(
            rectangle.X + border.Left + padding.Left,
            rectangle.Y + border.Top + padding.Top,
            rectangle.Width - border.Horizontal - padding.Horizontal,
            rectangle.Height - border.Vertical - padding.Vertical);

        protected Size ClientSize => ClientRectangle.Size;

        public Color ForeColor
        {
            get => foreColor;
            set
            {
                if (foreColor != value)
                {
                    foreColor = value;
                    OnForeColorChanged(null);
                }
            }
        }

        public Color BackColor
        {
            get => backColor;
            set
            {
                if (backColor != value)
                {
                    backColor = value;
                    OnBackColorChanged(null);
                }
            }
        }

        public Padding Margin
        {
            get => margins;
            set
            {
                if (margins != value)
                {
                    margins = value;
                    OnMarginChanged(null);
                }
            }
        }

        public Padding Padding
        {
            get => padding;
            set
            {
                if (padding != value)
                {
                    padding = value;
                    OnPaddingChanged(null);
                }
            }
        }

        //Sets both AutoSizeWidth and AutoSizeHeight.
        public bool AutoSize { set { AutoSizeWidth = value; AutoSizeHeight = value; } }

        public bool AutoSizeWidth
        {
            get => autoSizeWidth;
            set
            {
                if (autoSizeWidth != value)
                {
                    autoSizeWidth = value;
                    // A control without a parent just stores the flag.
                    if (parent != null)
                    {
                        parent.InvalidateLayout(this);
                    }
                }
            }
        }

        /// <summary>
        /// By default this is the current client width, so PreferredWidth equals the current width.
        /// For example, width 100 gives a client width of 96 and a preferred width of 100 again.
        /// </summary>
        protected virtual int PreferredClientWidth => ClientRectangle.Width;

        public int PreferredWidth => PreferredClientWidth + border.Horizontal + padding.Horizontal;

        public bool AutoSizeHeight
        {
            get => autoSizeHeight;
            set
            {
                if (autoSizeHeight != value)
                {
                    autoSizeHeight = value;
                    if (parent != null)
                    {
                        parent.InvalidateLayout(this);
                    }
                }
            }
        }

        protected virtual int PreferredClientHeight => ClientRectangle.Height;

        public int PreferredHeight => PreferredClientHeight + border.Vertical + padding.Vertical;

        /// <summary>
        /// Lets subclasses read the border thickness derived from BorderStyle.
        /// </summary>
        protected Padding Border => border;

        public DockStyle Dock
        {
            get => dockstyle;
            // Only stores the value; no layout or redraw follows.
            set { if (dockstyle != value) dockstyle = value; }
        }

        /// <summary>
        /// Used by parameterless subclass constructors. The control has no parent, is registered
        /// nowhere, and has empty bounds at (0,0).
        /// </summary>
        protected SimpleControl()
        {
            visible = true;
            margins = new Padding(1);
            padding = new Padding(1);
            border = new Padding(0);
            foreColor = SystemColors.ControlText;
            backColor = SystemColors.ButtonFace;
        }

        /// <summary>
        /// Registers the control in the parent's Controls right away. A null parent throws
        /// NullReferenceException at that access.
        /// </summary>
        public SimpleControl(ISimpleContainer parent)
        {
            visible = true;
            margins = new Padding(1);
            padding = new Padding(1);
            border = new Padding(0);
            foreColor = SystemColors.ControlText;
            backColor = SystemColors.ButtonFace;
            this.parent = parent;
            parent.Controls.Add(this);
        }

        public SimpleControl(ISimpleContainer parent, Rectangle rectangle)
            : this(parent)
        {
            // The bounds are assigned after the parent has already added the control, so the
            // control is registered while its bounds are still empty.
            this.rectangle = rectangle;
        }

        public void Paint(PaintEventArgs args)
        {
            // Only meaningful when visible; an invisible control paints nothing and leaves the
            // Graphics untouched.
            GraphicsState state = default;
            if (visible)
            {
                state = args.Graphics.Save();
                // Intersect keeps any clip already in place and limits drawing to this control's
                // bounds. Restore below undoes both the clip and any transform changes.
                args.Graphics.SetClip(this.rectangle, CombineMode.Intersect);

                if (opaque)
                {
                    OnPaintBackground(args);
                }

                // The border is drawn after the content so that the content cannot paint over it.
                OnPaint(args);
                OnPaintBorder(args);

                args.Graphics.Restore(state);
            }
        }

        /// <summary>
        /// Empty hook for subclasses that arrange children or contents.
        /// </summary>
        public virtual void Layout()
        {
        }

        //Invalidated object must redraw itself.
        public virtual void Invalidate()
        {
            // The subclass hook runs first, then the parent is asked to repaint the whole bounds
            // in its coordinates.
            OnInvalidate(null);

            if (parent != null)
            {
                parent.Invalidate(this.rectangle);
            }
        }

        //Allow the subcontrol to invalidate a specific area.
        public virtual void Invalidate(Rectangle rectangle)
        {
            // Skips OnInvalidate and passes the rectangle to the parent unchanged, in the same
            // coordinates as the bounds passed by Invalidate().
            if (parent != null)
            {
                parent.Invalidate(rectangle);
            }
        }

        public Graphics CreateGraphics()
        {
            if (parent != null)
            {
                // Drawing surfaces come from the top of the parent chain; a control with no parent
                // gets null.
                return parent.CreateGraphics();
            }
            return null;
        }

        public Point PointToRoot(Point p)
        {
            if (parent != null)
            {
                // p is taken relative to this control's Location. For example, a parent mapping
                // Location (10,5) to (30,25) turns p=(2,3) into (32,28). Without a parent, p is
                // returned as is.
                Point m = parent.PointToRoot(this.Location);
                return new Point(m.X + p.X, m.Y + p.Y);
            }
            return p;
        }

        public override string ToString()
        {
            // Produces the runtime type name followed by Name : "<Name>".
            return GetType().ToString() + " Name : \"" + Name + "\"";
        }

        protected virtual void OnVisibleChanged(EventArgs args)
        {
            // Order: the parent redoes layout first, then the old bounds are repainted, then
            // subscribers are told.
            if (parent != null)
            {
                parent.InvalidateLayout();
            }

            Invalidate();

            if (VisibleChange != null)
            {
                VisibleChange(this, null);
            }
        }

        protected virtual void OnLocationChanged(EventArgs args)
        {
        }

        protected virtual void OnInvalidate(EventArgs args)
        {
        }

        protected virtual void OnParentChanged(EventArgs args)
        {
        }

        protected virtual void OnPaintBackground(PaintEventArgs args)
        {
            if (opaque)
            {
                // Fills the original paint clip rectangle, but the Graphics clip set in Paint
                // limits the fill to where that rectangle meets the control's bounds.
                args.Graphics.FillRectangle(new SolidBrush(backColor), args.ClipRectangle);
            }
        }

        protected virtual void OnPaintBorder(PaintEventArgs args)
        {
            // Only FixedSingle is drawn in this method; the other styles draw nothing here.
            if (borderStyle == BorderStyle.FixedSingle)
            {
                // Width and height are reduced by 1 because a one-pixel DrawRectangle covers
                // width+1 pixels. For example, x=10 and width 100 put the edges at 10 and 109,
                // both inside the bounds.
                args.Graphics.DrawRectangle(new Pen(ForeColor), rectangle.X, rectangle.Y, rectangle.Width - 1, rectangle.Height - 1);
            }
        }

        protected virtual void OnPaint(PaintEventArgs args)
        {
        }

        protected virtual void OnResize(EventArgs args)
        {
        }

        protected virtual void OnBackColorChanged(EventArgs args)
        {
        }

        protected virtual void OnForeColorChanged(EventArgs args)
        {
        }

        protected virtual void OnMarginChanged(EventArgs args)
        {
            // Margins affect how the parent places controls, so layout is redone; a parentless
            // control ignores the change.
            if (parent != null)
            {
                parent.InvalidateLayout();
            }
        }

        protected virtual void OnPaddingChanged(EventArgs args)
        {
        }
    }
}
