/*
 * Arranges child controls end to end in a row or a column, giving each one a division along that
 * axis. A layout string is parsed once at construction. In it, "*" sizes a division to its
 * control, a plain number is a length in pixels, and a number with "%" takes that percentage of
 * the space the other divisions leave. A string with none of these becomes the container's name
 * instead, and the divisions are then chosen from the controls themselves. Layout measures in two
 * passes, places each control at a running offset and records separator offsets that OnPaint
 * draws. Construction, resizing and orientation changes only set needLayout; the preferred-size
 * properties sum along the axis and take the largest control across it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SimpleControls
{
    /// <summary>
    /// A layout where controls are arranged in divisions given by a layout string.
    /// </summary>
    public class DividingLayout : SimpleContainer
    {
        /// <summary>
        /// Setting a different value only marks the layout stale through OnOrientationChanged; the
        /// division specs and any AutoSize flags that ParseLayout chose at construction stay as
        /// they were.
        /// </summary>
        public Orientation Orientation { get { return orientation; } set { if (this.orientation != value) { orientation = value; OnOrientationChanged(null); } } }

        /// <summary>
        /// Pixel length of each division along the layout axis, one slot per control. Layout
        /// recomputes every slot on each pass and uses them to advance the offsets.
        /// </summary>
        protected int[] divisionLength;

        /// <summary>
        /// Preferred width for the client area of this element.
        /// </summary>
        protected override int PreferredClientWidth
        {
            get
            {
                // In a row this is the sum of the Proportional lengths and the Auto controls'
                // widths; in a column it is the widest control. For example, "100 * 50%" with the
                // middle control preferring 150 gives 250, because the Fixed division adds
                // nothing.
                int pw = 0;

                if (orientation == Orientation.Horizontal)
                {
                    for (int i = 0; i < controls.Count; i++)
                    {
                        SimpleControl c = controls[i];

                        // Proportional adds its pixel size and Fixed adds nothing; both continue
                        // past the control check, so only Auto divisions add the control's own
                        // width.
                        switch (this.divisions[i].Kind)
                        {
                            case DivisionKind.Proportional:
                                pw += (int)this.divisions[i].Size;

                                continue;
                            case DivisionKind.Fixed:

                                continue;
                        }

                        // A null slot in an Auto division adds nothing.
                        if (c != null)
                        {
                            if (c.AutoSizeWidth)
                            {
                                pw += c.PreferredWidth;
                            }
                            else
                            {
                                pw += c.Size.Width;
                            }
                        }
                    }
                }
                else
                if (this.orientation == Orientation.Vertical)
                {
                    // Across the axis each control is measured on its own and the largest wins,
                    // whatever its division kind.
                    foreach (SimpleControl c in controls)
                    {
                        if (c != null)
                        {
                            if (c.AutoSizeWidth)
                            {
                                if (c.PreferredWidth > pw)
                                {
                                    pw = c.PreferredWidth;
                                }
                            }
                            else
                            {
                                if (c.Size.Width > pw)
                                {
                                    pw = c.Size.Width;
                                }
                            }
                        }
                    }
                }

                return pw;
            }
        }

        /// <summary>
        /// Preferred height for the client area of this element.
        /// </summary>
        protected override int PreferredClientHeight
        {
            get
            {
                // Mirrors PreferredClientWidth: in a row this is the tallest control, and in a
                // column it is the sum along the axis.
                int ph = 0;

                if (orientation == Orientation.Horizontal)
                {
                    foreach (SimpleControl c in controls)
                    {
                        if (c != null)
                        {
                            if (c.AutoSizeHeight)
                            {
                                if (c.PreferredHeight > ph)
                                {
                                    ph = c.PreferredHeight;
                                }
                            }
                            else
                            {
                                if (c.Size.Height > ph)
                                {
                                    ph = c.Size.Height;
                                }
                            }
                        }
                    }
                }
                else
                if (orientation == Orientation.Vertical)
                {
                    for (int i = 0; i < controls.Count; i++)
                    {
                        SimpleControl c = controls[i];

                        // Only Auto divisions add their control's height; Proportional adds its
                        // spec size, and Fixed adds nothing.
                        switch (this.divisions[i].Kind)
                        {
                            case DivisionKind.Proportional:
                                ph += (int)this.divisions[i].Size;

                                continue;
                            case DivisionKind.Fixed:

                                continue;
                        }

                        if (c != null)
                        {
                            if (c.AutoSizeHeight)
                            {
                                ph += c.PreferredHeight;
                            }
                            else
                            {
                                ph += c.Size.Height;
                            }
                        }
                    }
                }

                return ph;
            }
        }

        /// <summary>
        /// Creates an instance of DividingLayout.
        /// </summary>
        /// <param name="controls">The controls in their z-order.</param>
        public DividingLayout(Orientation orientation, string layoutString, params SimpleControl[] controls)
        {
            // The field is written before ParseLayout, whose name branch reads the orientation to
            // pick the axis and the AutoSize flag.
            this.orientation = orientation;

            // Null entries are still added, so controls[i], divisions[i] and divisionLength[i]
            // always refer to the same slot.
            foreach (SimpleControl c in controls)
            {
                if (c != null)
                {
                    c.Parent = this;
                }

                this.controls.Add(c);
            }

            this.divisionLength = new int[controls.Length];

            this.needLayout = true;

            // Parsing runs last because the name branch inspects the controls' sizes and AutoSize
            // flags.
            this.divisions = this.ParseLayout(layoutString, controls);
        }

        /// <summary>
        /// Creates an instance of DividingLayout.
        /// </summary>
        /// <param name="parent">The parent of this element.</param>
        /// <param name="controls">The controls in their z-order.</param>
        public DividingLayout(ISimpleContainer parent, Orientation orientation, string layoutString, params SimpleControl[] controls)
            : base(parent)
        {
            // Same steps as the other constructor, run after the base constructor has taken the
            // parent.
            this.orientation = orientation;

            foreach (SimpleControl c in controls)
            {
                if (c != null)
                {
                    c.Parent = this;
                }

                this.controls.Add(c);
            }

            this.divisionLength = new int[controls.Length];

            this.needLayout = true;

            this.divisions = this.ParseLayout(layoutString, controls);
        }

        /// <summary>
        /// Offsets where one division ends and the next begins, one fewer than the controls. Each
        /// Layout rebuilds them, and OnPaint draws them.
        /// </summary>
        private int[] separatorPositions;
        /// <summary>
        /// A two-entry default that each constructor replaces with the parsed specs.
        /// </summary>
        private DividingLayout.DivisionSpec[] divisions = new DivisionSpec[2] { new DivisionSpec(DivisionKind.Auto, 0), new DivisionSpec(DivisionKind.Fixed, 100) };

        /// <summary>
        /// Layouts the elements of this element.
        /// </summary>
        public override void Layout()
        {
            // The first pass subtracts Proportional lengths and Auto control sizes from the full
            // size, leaving the space that Fixed divisions share. The second pass assigns each
            // division its length, places its control and records the separators.
            this.separatorPositions = new int[this.controls.Count - 1];

            if (orientation == Orientation.Horizontal)
            {
                int w = this.Size.Width;

                for (int i = 0; i < controls.Count; i++)
                {
                    SimpleControl c = controls[i];

                    switch (this.divisions[i].Kind)
                    {
                        case DivisionKind.Proportional:
                            // As in the preferred-size properties, only Auto divisions subtract
                            // their control's width here.
                            w -= (int)this.divisions[i].Size;

                            continue;
                        case DivisionKind.Fixed:

                            continue;
                    }

                    if (c != null)
                    {
                        if (c.AutoSizeWidth)
                        {
                            w -= c.PreferredWidth;
                        }
                        else
                        {
                            w -= c.Size.Width;
                        }
                    }
                }

                // When Proportional and Auto lengths overflow the width, the clamp gives Fixed
                // divisions zero rather than negative lengths.
                if (w < 0)
                {
                    w = 0;
                }

                int ol = 0;

                for (int i = 0; i < controls.Count; i++)
                {
                    SimpleControl c = controls[i];

                    switch (this.divisions[i].Kind)
                    {
                        case DivisionKind.Proportional:
                            this.divisionLength[i] = (int)this.divisions[i].Size;

                            break;
                        case DivisionKind.Auto:
                            if (c != null)
                            {
                                if (c.AutoSizeWidth)
                                {
                                    this.divisionLength[i] = c.PreferredWidth;
                                }
                                else
                                {
                                    this.divisionLength[i] = c.Size.Width;
                                }
                            }
                            else
                            {
                                this.divisionLength[i] = 0;
                            }

                            break;
                        case DivisionKind.Fixed:
                            if (w > 0 && this.divisions[i].Size > 0)
                            {
                                // Example: a width of 500 with "100 * 50%" and a middle control
                                // preferring 150 leaves w = 250. The divisions get 100, 150 and
                                // 125, so the controls sit at x = 0, 100 and 250, and 125 pixels
                                // stay unused.
                                this.divisionLength[i] = (int)((this.divisions[i].Size * w) / 100f);
                            }
                            else
                            {
                                this.divisionLength[i] = 0;
                            }

                            break;
                    }

                    if (c != null)
                    {
                        // In a row a control is resized only along the axes it autosizes: its
                        // height fills the client rectangle, and its width becomes the division
                        // length. A control with neither flag keeps its size, though the offset
                        // still advances by the division length.
                        if (c.AutoSizeWidth || c.AutoSizeHeight)
                        {
                            Size s = c.Size;

                            if (c.AutoSizeHeight)
                            {
                                Rectangle r = this.ClientRectangle;
                                s.Height = r.Height;
                            }
                            if (c.AutoSizeWidth)
                            {
                                s.Width = this.divisionLength[i];
                            }
                            c.Size = s;
                        }

                        // Calling c.Layout() after the size is set lets nested containers arrange
                        // their own children within it.
                        c.Location = new Point(ol, 0);
                        c.Layout();
                    }

                    ol += this.divisionLength[i];

                    // No separator follows the last division.
                    if (i < controls.Count - 1)
                    {
                        this.separatorPositions[i] = ol;
                    }
                }
            }
            else
            if (orientation == Orientation.Vertical)
            {
                // The column case mirrors the row case, using heights and h.
                int h = this.Size.Height;

                for (int i = 0; i < controls.Count; i++)
                {
                    SimpleControl c = controls[i];

                    switch (this.divisions[i].Kind)
                    {
                        case DivisionKind.Proportional:
                            h -= (int)this.divisions[i].Size;

                            continue;
                        case DivisionKind.Fixed:

                            continue;
                    }

                    if (c != null)
                    {
                        if (c.AutoSizeHeight)
                        {
                            h -= c.PreferredHeight;
                        }
                        else
                        {
                            h -= c.Size.Height;
                        }
                    }
                }

                if (h < 0)
                {
                    h = 0;
                }

                int ot = 0;

                for (int i = 0; i < controls.Count; i++)
                {
                    SimpleControl c = controls[i];

                    // These are the same length rules as in the row case, written as an if-chain.
                    if (this.divisions[i].Kind == DivisionKind.Proportional)
                    {
                        this.divisionLength[i] = (int)this.divisions[i].Size;
                    }
                    else
                    if (this.divisions[i].Kind == DivisionKind.Auto)
                    {
                        if (c != null)
                        {
                            if (c.AutoSizeHeight)
                            {
                                this.divisionLength[i] = c.PreferredHeight;
                            }
                            else
                            {
                                this.divisionLength[i] = c.Size.Height;
                            }
                        }
                        else
                        {
                            this.divisionLength[i] = 0;
                        }
                    }
                    else
                    if (this.divisions[i].Kind == DivisionKind.Fixed)
                    {
                        if (h > 0 && this.divisions[i].Size > 0)
                        {
                            // Example: h = 300 and a Fixed spec of 25 give a length of 75,
                            // truncated toward zero.
                            this.divisionLength[i] = (int)((this.divisions[i].Size * h) / 100f);
                        }
                        else
                        {
                            this.divisionLength[i] = 0;
                        }
                    }

                    if (c != null)
                    {
                        // Unlike the row case, every non-null control in a column is resized to
                        // the full client width and its division's length, whatever its AutoSize
                        // flags.
                        c.Size = new Size(this.ClientRectangle.Width, this.divisionLength[i]);
                        c.Location = new Point(0, ot);
                        c.Layout();
                    }

                    ot += this.divisionLength[i];

                    if (i < controls.Count - 1)
                    {
                        this.separatorPositions[i] = ot;
                    }
                }
            }

            // The flag is cleared only after both passes have finished.
            this.needLayout = false;
        }

        protected override void OnResize(EventArgs args)
        {
            // Fill-docked controls are stretched across the axis to this container's size straight
            // away. Their length along the axis waits for the next Layout, which needLayout
            // requests.
            if (orientation == Orientation.Horizontal)
            {
                foreach (SimpleControl sc in controls)
                {
                    if (sc != null && sc.Dock == DockStyle.Fill)
                    {
                        sc.Size = new Size(sc.Size.Width, this.Size.Height);
                    }
                }
            }
            else
            if (orientation == Orientation.Vertical)
            {
                foreach (SimpleControl sc in controls)
                {
                    if (sc != null && sc.Dock == DockStyle.Fill)
                    {
                        sc.Size = new Size(this.Size.Width, sc.Size.Height);
                    }
                }
            }

            this.needLayout = true;
        }

        protected override void OnPaint(PaintEventArgs args)
        {
            base.OnPaint(args);

            // Each separator is a line perpendicular to the axis, spanning the client rectangle at
            // an offset stored by Layout. Painting with a pen set therefore needs Layout to have
            // run first.
            if (this.separatorPen != null)
            {
                if (orientation == Orientation.Horizontal)
                {
                    for (int i = 0; i < this.separatorPositions.Length; i++)
                    {
                        args.Graphics.DrawLine(this.separatorPen, this.separatorPositions[i], this.ClientRectangle.Top, this.separatorPositions[i], this.ClientRectangle.Bottom);
                    }
                }
                else
                {
                    for (int i = 0; i < this.separatorPositions.Length; i++)
                    {
                        args.Graphics.DrawLine(this.separatorPen, this.ClientRectangle.Left, this.separatorPositions[i], this.ClientRectangle.Right, this.separatorPositions[i]);
                    }
                }
            }
        }

        protected void OnOrientationChanged(EventArgs args)
        {
            // This only flags the layout; the divisions are not parsed again.
            this.needLayout = true;
        }

        /// <summary>
        /// Backing field for Orientation; the constructors write it directly, so
        /// OnOrientationChanged does not run for them.
        /// </summary>
        protected Orientation orientation;

        /// <summary>
        /// Pen for the separator lines; OnPaint skips drawing them while it is null.
        /// </summary>
        private Pen separatorPen;

        private DividingLayout.DivisionSpec[] ParseLayout(string layout, SimpleControl[] controls)
        {
            DividingLayout.DivisionSpec[] result;

            // The string is split on single spaces, so two spaces in a row yield an empty part.
            // That part parses as no number and throws below whenever the string is not taken as a
            // name.
            string[] parts = layout.Split(' ');

            // The string counts as a name only when no part is "*" and no part parses as a number
            // after trailing '%' signs are trimmed. float.TryParse follows the current culture, so
            // the accepted decimal separator depends on it.
            if (Array.TrueForAll(parts, p => p != "*" && !float.TryParse(p.TrimEnd('%'), out _)))
            {
                // no layout string but the layout's name: a row takes its height, a column its width, from its
                // controls; each division takes Auto, but those left empty or unsized share the space left over
                this.Name = layout;
                // A row autosizes its height and a column its width; |= keeps any flag that is
                // already set.
                this.AutoSizeHeight |= this.orientation == Orientation.Horizontal;
                this.AutoSizeWidth |= this.orientation == Orientation.Vertical;
                // A slot fills when it is null, or when its control neither autosizes along the
                // axis nor has any length along it.
                Predicate<SimpleControl> fills = c => c == null || (this.orientation == Orientation.Horizontal ? !c.AutoSizeWidth && c.Size.Width == 0 : !c.AutoSizeHeight && c.Size.Height == 0);
                // Example: a row with one null slot, one non-autosizing control of width 0 and one
                // autosizing control gives two filling slots at 50 each, and the third is Auto.
                // Math.Max avoids dividing by zero when nothing fills, in which case every
                // division is Auto.
                float share = 100f / Math.Max(1, Array.FindAll(controls, fills).Length);

                return Array.ConvertAll(controls, c => fills(c) ? new DivisionSpec(DivisionKind.Fixed, share) : new DivisionSpec(DivisionKind.Auto, 0));
            }

            {
                // divisions the layout string leaves out take Auto
                result = new DivisionSpec[Math.Max(parts.Length, controls.Length)];

                // Parts beyond the number of controls still get specs, but Layout never reads them
                // because it loops over the controls only.
                for (int i = 0; i < parts.Length; i++)
                {
                    // "*" gives Auto, a trailing "%" gives Fixed (a percentage of the leftover
                    // space) and any other number gives Proportional (a length in pixels).
                    if (parts[i] == "*")
                    {
                        result[i] = new DivisionSpec(DivisionKind.Auto, 0);
                    }
                    else
                    if (parts[i].EndsWith("%"))
                    {
                        float value;

                        if (float.TryParse(parts[i].Substring(0, parts[i].Length - 1), out value))
                        {
                            result[i] = new DivisionSpec(DivisionKind.Fixed, value);
                        }
                        else
                        {
                            // A "%" with no valid number before it throws ArgumentException with a
                            // message taken from StringResources.
                            throw new ArgumentException(StringResources.GetString(12481));
                        }
                    }
                    else
                    {
                        float value;

                        if (float.TryParse(parts[i], out value))
                        {
                            result[i] = new DivisionSpec(DivisionKind.Proportional, value);
                        }
                        else
                        {
                            // A part that is neither "*" nor a number throws the same exception.
                            throw new ArgumentException(StringResources.GetString(12481));
                        }
                    }

                }
            }

            return result;
        }

        /// <summary>
        /// Because Auto is zero, default-initialised specs, such as the slots the layout string
        /// leaves out, act as Auto with size 0.
        /// </summary>
        private enum DivisionKind
        {
            Auto = 0,
            Proportional = 1,
            Fixed = 2
        }

        /// <summary>
        /// Size is read according to Kind: pixels for Proportional, percent of the leftover space
        /// for Fixed, and ignored for Auto.
        /// </summary>
        private struct DivisionSpec
        {
            public DivisionSpec(DivisionKind kind, float size)
            {
                this.Kind = kind;
                this.Size = size;
            }

            public DivisionKind Kind;
            public float Size;
        }
    }
}
