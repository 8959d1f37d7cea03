/*
 * A chart axis control that turns a numeric range into tick values, formats them as labels with an
 * optional unit and SI prefix, positions them for a horizontal or vertical axis, and paints them
 * with optional marker lines. Tick values come from GetNumbers, which keeps one cached result and
 * otherwise calls GetNumbers1. GetNumbers1 takes power-of-ten step sizes from GetExponents, lists
 * the multiples of each step inside the range with UnitIntervals, and then thins or subdivides
 * that list toward the requested count. GetClientData measures the labels through
 * GetValueTexts_Vertical or GetValueTexts_Horizontal and returns an AxisLayout. OnResize,
 * Range_Changed and the DisplayValuesWithoutUnitPrefix setter store that layout in
 * clientData_previous, which OnPaint and Values read. The RangeD instance is kept for the
 * control's lifetime, and changes to its bounds reach Range_Changed through its Changed event.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using BrivaVik.Ranges;
using SimpleControls;
using Velbebex.Interfaces.Formatting;
using BrivaVik.Units;
using BrivaVik.Signals;

namespace BrivaVik.Controls
{
    /// <summary><para>A representation of an axis, with optional markers and values.</para></summary>
    /// <remarks><para>Permanent values used during heavy drawing are moved to variables, bettering the
    /// performance.</para>
    /// <para>The axis does not set its own size.</para>
    /// <para><see cref="AxisDirection.Inverted"/> means that max is at bottom.</para></remarks>
    public class Axis : SimpleControl
    {
        /// <summary>
        /// Defaults to Horizontal, the enum's zero value, unless the orientation constructor sets
        /// it; every layout and paint branch switches on it.
        /// </summary>
        protected Axis.AxisOrientation orientation;
        /// <summary>
        /// Defaults to Normal; decides whether positions are measured from Low or from High, both
        /// in the layout methods and in OnPaint.
        /// </summary>
        protected Axis.AxisDirection direction;
        /// <summary>The displayed range.</summary>
        protected RangeD range;
        /// <summary>The unit. Only notes the unit of the axis.</summary>
        protected UnitBase unit = BrivaVik.Units.StaticUnits.Unit;
        /// <summary>
        /// Tick mark length in pixels. OnPaint draws no markers while it is zero or negative, and
        /// GetPreferredSize adds it to the height of a horizontal axis or the width of a vertical
        /// one.
        /// </summary>
        protected int markerLength;
        protected ContentAlignment textAlign = ContentAlignment.TopCenter;
        /// <summary>
        /// ClientRectangle shrunk by Padding on every side, rebuilt in OnResize and
        /// OnLocationChanged. OnPaint offsets every label and marker from its corner and paints
        /// nothing while it has no area.
        /// </summary>
        private Rectangle contentRectangle;
        protected Font font = new Font(FontFamily.GenericSansSerif, 13);
        /// <summary>
        /// Layout built by PreferredClientWidth for a vertical axis. OnResize and Range_Changed
        /// adopt it as the painted layout when its size or range matches, instead of measuring
        /// again.
        /// </summary>
        private AxisLayout clientData;
        /// <summary>
        /// The layout that OnPaint draws and Values reads; each path that changes what is displayed
        /// replaces it.
        /// </summary>
        private AxisLayout clientData_previous;
        /// <summary>
        /// Read through UsePrefix by GetPrefix; while false, every SI label is formatted with
        /// SIPrefix.NoPrefix.
        /// </summary>
        private bool usePrefix = false;
        /// <summary>
        /// Size of a reference string, measured once by GetClientData while still Empty. It gives
        /// the height of a horizontal axis and the gap used to estimate how many horizontal labels
        /// fit.
        /// </summary>
        protected Size baseSize = Size.Empty;

        /// <summary>Gets or sets whether the axis displays numbers with their unit prefixes</summary>
        public bool UsePrefix
        {
            get
            {
                return this.usePrefix;
            }
            set
            {
                // Only stores the flag; no layout is rebuilt and no repaint is requested here.
                this.usePrefix = value;
            }
        }
        
        #region Fields
        /// <summary>
        /// Checked before any prefix logic in every label-building method; when true, no SIPrefix
        /// is applied at all.
        /// </summary>
        private bool displayValuesWithoutUnitPrefix = false;
        /// <summary>Gets/sets whether the axis displays values without their unit prefixes.
        /// <see cref="Velbebex.Interfaces.Formatting.NumericFormatting.FormatSignificantFigures"/>
        /// is used if true.</summary>
        public bool DisplayValuesWithoutUnitPrefix
        {
            get
            {
                return this.displayValuesWithoutUnitPrefix;
            }
            set
            {
                // Equal values are ignored, so the relayout, repaint and ValuesChanged happen only
                // on an actual change.
                if (value != this.displayValuesWithoutUnitPrefix)
                {
                    this.displayValuesWithoutUnitPrefix = value;
                    // Labels are rebuilt at once over ClientRectangle for the current range, since
                    // their text depends on this flag. Parent must already be set, because it is
                    // dereferenced two lines below.
                    this.clientData_previous = this.GetClientData(ClientRectangle, this.range);
                    this.Invalidate();
                    this.Parent.InvalidateLayout();
                    this.OnValuesChanged(this, null);
                }
            }
        }
        #endregion Fields

        /// <summary>Initializes a new instance of the Axis class.</summary>
        /// <param name="parent">The specified parent.</param>
        /// <remarks>The direction is <see cref="AxisDirection.Normal"/>, markers will be invisible, and the range is 0 through 2.</remarks>
        public Axis(ISimpleContainer parent) : base(parent)
        {
            // With empty Padding, contentRectangle equals ClientRectangle until Padding is
            // changed.
            this.Padding = System.Windows.Forms.Padding.Empty;
            // This instance is kept for the axis's lifetime: the Range setter copies bounds into
            // it, so this Changed subscription stays in effect.
            this.range = new RangeD(0, 2);
            this.range.Changed += Range_Changed;
            // Replaces the field initializer's unit; orientation stays at its default, Horizontal.
            this.unit = StaticUnits.SIUnit;
        }

        /// <summary>Initializes a new instance of the Axis class with the specified orientation.</summary>
        /// <param name="orientation">Horizontal or vertical.</param>
        /// <remarks>The axis has no parent yet: the container sets <see cref="SimpleControl.Parent"/> and adds it to its controls.</remarks>
        public Axis(AxisOrientation orientation) : base()
        {
            // Same initialization as the parent constructor, plus the orientation. Parent stays
            // unset here, so setters that call Parent.InvalidateLayout need the container to
            // assign it first.
            this.orientation = orientation;
            this.Padding = System.Windows.Forms.Padding.Empty;
            this.range = new RangeD(0, 2);
            this.range.Changed += Range_Changed;
            this.unit = StaticUnits.SIUnit;
        }

        private bool isPrimary;

        /// <summary>Gets or sets whether this is the primary axis of its container (the others are secondary).</summary>
        public bool IsPrimary
        {
            get
            {
                return this.isPrimary;
            }
            set
            {
                this.isPrimary = value;
            }
        }

        /// <summary>The event occuring when the displayed range has changed.</summary>
        public event EventHandler RangeChanged;
        /// <summary>The event occuring while the user scrolls the axis.</summary>
        public event EventHandler Scroll;
        /// <summary>The event occuring when the user has finished scrolling the axis.</summary>
        public event EventHandler ScrollFinished;

        /// <summary>Gets or sets the font that will be used when rendering text.</summary>
        public Font Font
        {
            get
            {
                return this.font;
            }
            set
            {
                if (this.font != value)
                {
                    // On change, only the OnFontChanged hook runs, with null arguments.
                    this.font = value;
                    OnFontChanged(null);
                }
            }
        }

        /// <summary>Gets or sets the range.</summary>
        public RangeD Range
        {
            get
            {
                return range;
            }
            set
            {
                // Null is rejected. Otherwise only Low and High are copied, so the getter keeps
                // returning the same instance and RangeD's Changed event drives Range_Changed.
                if (value == null)
                    throw new ArgumentNullException(Strings.BrivaVik_Controls_Axis_Range_NullValue);
                range.Set(value.Low, value.High);
            }
        }

        /// <summary>Gets or sets the unit.</summary>
        public UnitBase Unit
        {
            get
            {
                return unit;
            }
            set
            {
                if (unit != value)
                {
                    // OnResize rebuilds contentRectangle and, unless the content size still
                    // matches clientData, the painted labels with the new unit. Parent must be
                    // set.
                    unit = value;
                    OnResize(null);
                    this.Parent.InvalidateLayout();
                    this.Invalidate();
                }
            }
        }

        /// <summary>Gets or sets the orientation of the axis (horizontal or vertical).</summary>
        public AxisOrientation Orientation
        {
            get
            {
                return orientation;
            }
            set
            {
                // Stored only; no layout is rebuilt and no repaint is requested here.
                orientation = value;
            }
        }
        /// <summary>Gets or sets the direction of the axis (normal or inverted).</summary>
        public AxisDirection Direction
        {
            get
            {
                return direction;
            }
            set
            {
                // Stored only. OnPaint reads it directly for marker positions, while label
                // positions change only when the layout is next rebuilt.
                direction = value;
            }
        }

        /// <summary>Gets or sets the aligning of the texts</summary>
        public ContentAlignment TextAlign
        {
            get
            {
                return textAlign;
            }
            set
            {
                if (textAlign != value)
                {
                    // Only repaints. Label offsets in the stored layout were computed with the
                    // earlier alignment and change when that layout is rebuilt.
                    textAlign = value;
                    Invalidate();
                }
            }
        }

        /// <summary>Gets the values of all numbers displayed in this axis object.</summary>
        public double[] Values
        {
            get
            {
                // Reads the painted layout, so the values match what OnPaint draws; a layout
                // without items yields an empty array.
                var clientData = this.clientData_previous.Items;
                if (clientData == null)
                    return new double[] {};
                var values = new double[clientData.Length];
                for (int i = 0; i < clientData.Length; i = i + 1)
                {
                    values[i] = clientData[i].Weight;
                }
                return values;
            }
        }

        /// <summary>Gets the preferred client width of the Axis.</summary>
        protected override int PreferredClientWidth
        {
            get
            {
                if (this.orientation == AxisOrientation.Horizontal)
                {
                    // A horizontal axis keeps its current width.
                    return Size.Width;
                }
                else if (this.orientation == AxisOrientation.Vertical)
                {
                    // The vertical layout is rebuilt when its height differs from the control
                    // height, measuring over the control size minus Padding.
                    if (this.clientData.Bounds.Size.Height != Size.Height)
                        this.clientData = this.GetClientData(new Rectangle(0, 0, Size.Width - this.Padding.Horizontal, Size.Height - this.Padding.Vertical), this.range);
                    // Widest label plus Padding; when no label was measured (width 0), the current
                    // width is kept.
                    if (this.clientData.Size.Width != 0)
                        return this.clientData.Size.Width + this.Padding.Horizontal;
                    else
                        return Size.Width;
                }
                else
                    throw new ArgumentException(Strings.BrivaVik_Controls_Axis_IllegalOrientation);
            }
        }
        /// <summary>Gets the preferred client height of the Axis.</summary>
        protected override int PreferredClientHeight
        {
            get
            {
                // Reference text height plus padding. Before GetClientData first runs, baseSize is
                // Empty and only the padding remains. Orientation values other than the two named
                // ones throw.
                if (this.orientation == AxisOrientation.Horizontal) return this.baseSize.Height + this.Padding.Vertical;
                else if (this.orientation == AxisOrientation.Vertical) return this.Size.Height;
                else throw new ArgumentException(Strings.BrivaVik_Controls_Axis_IllegalOrientation);
            }
        }

        /// <summary>Gets or sets the length of the markers.</summary>
        public int MarkerLength
        {
            get
            {
                return this.markerLength;
            }
            set
            {
                if (this.markerLength != value)
                {
                    this.markerLength = value;
                    // Asks the parent to relayout this axis, because GetPreferredSize includes the
                    // marker length, then calls the OnMarkerWidthChanged hook.
                    Parent.InvalidateLayout(this);
                    this.OnMarkerWidthChanged(null);
                }
            }
        }

        /// <summary>Returns the preferred size of the axis.</summary>
        public Size GetPreferredSize( Size proposedSize)
        {
            Size size = Size.Empty;
            if (orientation == AxisOrientation.Horizontal)
            {
                // Horizontal: reference text size with the marker length added below, plus
                // padding; proposedSize is not consulted.
                size
                    = new Size(baseSize.Width + this.Padding.Horizontal,
                    baseSize.Height + this.markerLength + this.Padding.Vertical);
            }
            else if (orientation == AxisOrientation.Vertical)
            {
                int ww = 0;
                // Content height left after subtracting border and padding from the proposed
                // height.
                int wwh = proposedSize.Height
                    - this.Border.Vertical
                    - this.Padding.Vertical;
                // Labels are measured only if at least one font line fits; otherwise ww stays 0
                // and the width is just marker, border and padding.
                if (wwh >= this.Font.Height)
                {
                    // Uses the same per-height tick count rule as GetClientData, so the width
                    // matches the labels a vertical layout of this height would produce.
                    ww = GetPreferredWidthVertical(this.CreateGraphics(), wwh, this.range,
                        GetMaxCountVertical(wwh));
                }

                size = new Size(
                    ww + this.markerLength + this.Border.Horizontal + this.Padding.Horizontal,
                    proposedSize.Height);
            }
            else size = this.Size;
            return size;
        }

        protected int GetMaxCountVertical(int contentHeight)
        {
            // One label per two font heights, rounded: a content height of 300 with font height 15
            // gives 300 / 30 = 10 labels at most.
            return (int) Math.Round(contentHeight / (this.Font.Height * 2.0));
        }

        protected override void OnLocationChanged(EventArgs args)
        {
            // Recomputes the padded content rectangle the same way OnResize does, before the base
            // handler runs.
            this.contentRectangle
                = new Rectangle(ClientRectangle.Left + this.Padding.Left,
                    ClientRectangle.Top + this.Padding.Top,
                    ClientRectangle.Width - this.Padding.Horizontal,
                    ClientRectangle.Height - this.Padding.Vertical);
            base.OnLocationChanged(args);
        }



        /// <summary>
        /// Hook called by the MarkerLength setter after a change; the base version does nothing.
        /// </summary>
        protected virtual void OnMarkerWidthChanged(EventArgs args)
        {

        }

        /// <summary>
        /// Hook called by the Font setter with null arguments; the base version does nothing.
        /// </summary>
        protected virtual void OnFontChanged(EventArgs args)
        {

        }

        protected virtual void OnAutoSizeChanged(EventArgs args)
        {
            
        }

        /// <summary>Raises the <see cref="OnResize"/> event.</summary>
        /// <param name="args">The specified <see cref="EventArgs"/>.</param>
        protected override void OnResize(EventArgs args)
        {
            // The padded area is what labels are laid out in and painted over.
            this.contentRectangle
                = new Rectangle(ClientRectangle.Left + this.Padding.Left,
                    ClientRectangle.Top + this.Padding.Top,
                    ClientRectangle.Width - this.Padding.Horizontal,
                    ClientRectangle.Height - this.Padding.Vertical);
            // When the content size equals the size of the layout PreferredClientWidth already
            // built, that layout is shown as is, without remeasuring or raising ValuesChanged.
            if (this.contentRectangle.Size == this.clientData.Bounds.Size)
            {
                this.clientData_previous = this.clientData;
                this.Invalidate();
                return;
            } 
            // beginAt / actualSize is the value span of one pixel along the axis: range 0..2 over
            // 200 pixels gives delta 0.01.
            double beginAt = this.range.Length;
            int actualSize;
            if (this.orientation == AxisOrientation.Horizontal) actualSize = this.contentRectangle.Width;
            else actualSize = this.contentRectangle.Height;
            double delta = (double)(beginAt / (double)actualSize);

            // The layout range is widened by one pixel's span at each end, here to -0.01..2.01, so
            // values lying exactly on the ends stay inside it; the stored range itself is
            // unchanged.
            var extendedRange = new RangeD(this.range.Low - delta, this.range.High + delta);
            this.clientData_previous = this.GetClientData(this.contentRectangle, extendedRange);
            this.Invalidate();
            this.OnValuesChanged(this, null);
        }

        /// <summary>
        /// Builds a layout for the given rectangle and range. It measures baseSize on first use,
        /// decides how many labels may fit, and takes positioned labels and their largest size from
        /// the orientation-specific method.
        /// </summary>
        private AxisLayout GetClientData(Rectangle actualRectangle, RangeD range)
        {
            AxisTick[] valueTexts = null;
            Size preferredRectangleSize = Size.Empty;
            Graphics graphics = this.CreateGraphics();
            // Measured only once; adding 1 covers the fractions dropped by the int casts.
            if (this.baseSize == Size.Empty)
            {
                var ss = graphics.MeasureString(Strings.BrivaVik_Controls_Axis_MeasureString, this.Font);
                this.baseSize = new Size((int)ss.Width + 1, (int)ss.Height + 1);
            }

            // The previous layout's label size estimates the width of a horizontal label; a
            // previous layout with zero width or height falls back to baseSize.
            Size displayUpto = this.clientData_previous.Size;
            if (displayUpto.Width == 0 || displayUpto.Height == 0)
                displayUpto = this.baseSize;
            AxisLayout acd2 = new AxisLayout(actualRectangle, range);
            if (this.orientation == AxisOrientation.Vertical)
            {
                // The vertical count depends only on the content height and the font height.
                valueTexts = this.GetValueTexts_Vertical(graphics, actualRectangle.Size, range, this.GetMaxCountVertical(actualRectangle.Height), out preferredRectangleSize);
            }
            else if (this.orientation == AxisOrientation.Horizontal)
            {
                // Each horizontal label is allotted its estimated width plus one baseSize width as
                // a gap: 600 pixels, an estimate of 40 and a baseSize width of 40 allow round(600
                // / 80) = 8 labels.
                var maxCount = (int)Math.Round(actualRectangle.Width / (float)(displayUpto.Width + this.baseSize.Width));
                valueTexts = this.GetValueTexts_Horizontal(graphics, actualRectangle, range, maxCount, out preferredRectangleSize);
                // The count is recomputed from the widest label actually measured. If fewer fit,
                // the labels are rebuilt once for that count: a widest label of 60 gives round(600
                // / 100) = 6, below 8.
                var preferredCount = (int)Math.Round(actualRectangle.Width / (float)(preferredRectangleSize.Width + this.baseSize.Width));
                if (preferredCount < maxCount)
                    valueTexts = this.GetValueTexts_Horizontal(graphics, actualRectangle, range, preferredCount, out preferredRectangleSize);
            }
            
            graphics.Dispose();

            // Size holds the largest label size. PreferredClientWidth reads it as the vertical
            // axis width, and the next horizontal layout uses it as its width estimate.
            acd2.Size = preferredRectangleSize;
            acd2.Items = valueTexts;
            return acd2;
            
        }

        /// <summary>
        /// Formats, measures and places each tick label in a rectangle of the given size. Major is
        /// the x offset taken from the horizontal part of TextAlign; Minor is the y offset taken
        /// from the tick's pixel height and the vertical part of TextAlign.
        /// </summary>
        private AxisTick[] GetValueTexts_Vertical(Graphics graphics, Size rectangleSize, RangeD range, int maxCount, out Size preferredRectangleSize)
        {
            var numbers = this.GetNumbers(range, maxCount);
            var valueTexts = new AxisTick[numbers.Length];
            preferredRectangleSize = new Size(0, 0);
            if (numbers.Length != 0)
            {
                // One prefix serves every label. It is chosen from the larger magnitude of the
                // first and last tick, so all labels share one scale.
                double max = Math.Max(Math.Abs(numbers[0]), Math.Abs(numbers[numbers.Length - 1]));
                SIPrefix prefix = null;
                // With no unit the prefix stays null and labels are plain numbers.
                if (this.unit != null)
                {
                    prefix = this.GetPrefix(max);
                }
                for (int i = 0; i < valueTexts.Length; i = i + 1)
                {
                    valueTexts[i].Weight = numbers[i];
                    if (this.unit == null)
                    {
                        valueTexts[i].Label = valueTexts[i].Weight.ToString();
                    }
                    else if (this.DisplayValuesWithoutUnitPrefix)
                    {
                        valueTexts[i].Label = NumericFormatting.FormatSignificantFigures(valueTexts[i].Weight, 0) + this.unit.Symbol;
                    }
                    else
                    {
                        // A prefix is applied only for SI units; other units format the value
                        // themselves.
                        if (this.unit is SIUnitBase && prefix != null)
                        {
                            valueTexts[i].Label = ((SIUnitBase)this.unit).ToString(valueTexts[i].Weight, (SIPrefix)prefix);
                        }
                        else
                        {
                            valueTexts[i].Label = this.unit.ToString(valueTexts[i].Weight);
                        }
                    }
                    var valueTextMeasure = graphics.MeasureString(valueTexts[i].Label, this.Font);
                    // Label size rounded up to whole pixels.
                    valueTexts[i].Offset = new Size((int)Math.Ceiling(valueTextMeasure.Width),
                        (int)Math.Ceiling(valueTextMeasure.Height));
                    // The running maximum is stored one pixel larger than the widest or tallest
                    // label seen so far.
                    if (valueTexts[i].Offset.Width > preferredRectangleSize.Width) preferredRectangleSize.Width = valueTexts[i].Offset.Width + 1;
                    if (valueTexts[i].Offset.Height > preferredRectangleSize.Height)
                    {
                        preferredRectangleSize.Height = valueTexts[i].Offset.Height + 1;
                    }
                    // Left alignment puts the label at x 0, center at half the free width, and
                    // right flush with the right edge. For a width of 100 and a 40-pixel label,
                    // these give 0, 30 or 60.
                    if (this.textAlign == ContentAlignment.BottomLeft
                        || this.textAlign == ContentAlignment.MiddleLeft
                        || this.textAlign == ContentAlignment.TopLeft)
                    {
                        valueTexts[i].Major = 0;
                    }
                    else if (this.textAlign == ContentAlignment.BottomCenter
                        || this.textAlign == ContentAlignment.MiddleCenter
                        || this.textAlign == ContentAlignment.TopCenter)
                    {
                        valueTexts[i].Major = (rectangleSize.Width - valueTexts[i].Offset.Width) / 2;
                    }
                    else if (this.textAlign == ContentAlignment.BottomRight
                        || this.textAlign == ContentAlignment.MiddleRight
                        || this.textAlign == ContentAlignment.TopRight)
                    {
                        valueTexts[i].Major = (rectangleSize.Width - valueTexts[i].Offset.Width);
                    }

                    float bottom = 0.0F;
                    // bottom is the tick's y in pixels. Normal maps High to 0 and Low to the full
                    // height: over range 0..10 and 200 pixels, 2.5 maps to 150, and to 50 when
                    // Inverted.
                    if (this.direction == AxisDirection.Normal)
                    {
                        bottom = (float)(((range.High - valueTexts[i].Weight) / range.Length) * (rectangleSize.Height));
                    }
                    else
                    {
                        bottom = (float)(((valueTexts[i].Weight - range.Low) / range.Length) * (rectangleSize.Height));
                    }
                    // Top alignment places the label above the tick line, Middle centres it on the
                    // line, and Bottom places it just below.
                    if (this.textAlign == ContentAlignment.TopLeft
                        || this.textAlign == ContentAlignment.TopCenter
                        || this.textAlign == ContentAlignment.TopRight)
                    {
                        valueTexts[i].Minor = (int)(bottom - valueTexts[i].Offset.Height);
                    }
                    else if (this.textAlign == ContentAlignment.MiddleLeft
                        || this.textAlign == ContentAlignment.MiddleCenter
                        || this.textAlign == ContentAlignment.MiddleRight)
                    {
                        valueTexts[i].Minor = (int)(bottom - valueTexts[i].Offset.Height / 2);
                    }
                    else if (this.textAlign == ContentAlignment.BottomLeft
                        || this.textAlign == ContentAlignment.BottomCenter
                        || this.textAlign == ContentAlignment.BottomRight)
                    {
                        valueTexts[i].Minor = (int)(bottom);
                    }
                }
                // Keeps the first label from running past the bottom edge and the last from
                // starting above the top. With ascending values and Normal direction, these are
                // the lowest and highest ticks.
                if (valueTexts.Length > 0)
                {
                    if (valueTexts[0].Minor + valueTexts[0].Offset.Height > rectangleSize.Height) valueTexts[0].Minor = rectangleSize.Height - valueTexts[0].Offset.Height;
                    if (valueTexts[valueTexts.Length - 1].Minor < 0) valueTexts[valueTexts.Length - 1].Minor = 0;
                }
            }
            return valueTexts;
        }

        private SIPrefix GetPrefix(double max)
        {
            // With UsePrefix off the result is always NoPrefix; otherwise SIUnit picks the prefix
            // for the magnitude max.
            if (!this.UsePrefix)
                return SIPrefix.NoPrefix;
            return SIUnit.GetPrefix(max);
        }

        /// <summary>
        /// Horizontal counterpart of GetValueTexts_Vertical: each label is centred on its tick's x
        /// position, and every label gets Minor 0, the top of the content area.
        /// </summary>
        private AxisTick[] GetValueTexts_Horizontal(Graphics graphics, Rectangle rectangle, RangeD range, int maxCount, out Size preferredRectangleSize)
        {
            var numbers = this.GetNumbers(range, maxCount);
            var valueTexts = new AxisTick[numbers.Length];
            preferredRectangleSize = new Size(0, 0);
            if (numbers.Length != 0)
            {
                double max = Math.Max(Math.Abs(numbers[0]), Math.Abs(numbers[numbers.Length - 1]));
                SIPrefix prefix = null;
                if (this.unit != null)
                {
                    prefix = this.GetPrefix(max);
                }
                for (int i = 0; i < valueTexts.Length; i = i + 1)
                {
                    valueTexts[i].Weight = numbers[i];
                    if (this.unit == null)
                    {
                        valueTexts[i].Label = valueTexts[i].Weight.ToString();
                    }
                    else if (this.DisplayValuesWithoutUnitPrefix)
                    {
                        valueTexts[i].Label = valueTexts[i].Weight.ToString() + this.unit.Symbol;
                    }
                    else
                    {
                        if (this.unit is SIUnitBase && prefix != null)
                        {
                            valueTexts[i].Label = ((SIUnitBase)this.unit).ToString(valueTexts[i].Weight, (SIPrefix)prefix);
                        }
                        else
                        {
                            valueTexts[i].Label = this.unit.ToString(valueTexts[i].Weight);
                        }
                    }
                    var valueTextMeasure = graphics.MeasureString(valueTexts[i].Label, this.Font);
                    // Sizes truncate the measurement and add one pixel.
                    valueTexts[i].Offset = new Size((int)valueTextMeasure.Width + 1,
                        (int)valueTextMeasure.Height + 1);
                    if (valueTexts[i].Offset.Width > preferredRectangleSize.Width)
                        preferredRectangleSize.Width = valueTexts[i].Offset.Width;
                    if (valueTexts[i].Offset.Height > preferredRectangleSize.Height) preferredRectangleSize.Height = valueTexts[i].Offset.Height;
                    // The tick's x minus half the label width: over range 0..10 and 500 pixels, 4
                    // maps to 200, so a 30-pixel label starts at 185. Inverted measures from High
                    // instead.
                    if (this.direction == AxisDirection.Normal)
                    {
                        valueTexts[i].Major = (int)((valueTexts[i].Weight - range.Low) / range.Length * rectangle.Width
                            - valueTexts[i].Offset.Width / 2);
                    }
                    else
                    {
                        valueTexts[i].Major = (int)((range.High - valueTexts[i].Weight) / range.Length * rectangle.Width
                            - valueTexts[i].Offset.Width / 2);
                    }
                    valueTexts[i].Minor = 0;
                }
                // Clamps the first label to start at 0 and the last to end at the right edge, so
                // labels centred on end ticks stay inside the rectangle.
                if (valueTexts.Length != 0)
                {
                    if (valueTexts[0].Major < 0)
                        valueTexts[0].Major = 0;
                    var firstText = valueTexts[valueTexts.Length - 1];
                    if (firstText.Major + firstText.Offset.Width > rectangle.Width)
                    {
                        valueTexts[valueTexts.Length - 1].Major
                            = rectangle.Width - firstText.Offset.Width;
                    }
                }
            }
            return valueTexts;
        }

        /// <summary>
        /// Gets the preferred width of the axis.
        /// </summary>
        /// <param name="graphics"><see cref="Axis.CreateGraphics"/></param>
        /// <param name="actualRectangle">The height of the content.</param>
        /// <param name="range"><see cref="Range"/></param>
        /// <param name="maxCount">The maximum count of the values.</param>
        /// <returns>Returns the preferred width of the axis.</returns>
        private int GetPreferredWidthVertical(Graphics graphics, int actualRectangle, RangeD range,
            int maxCount)
        {
            // Builds the same label strings as GetValueTexts_Vertical, without positions, and
            // returns the widest rounded-up width plus one pixel, or 0 when there are no ticks.
            int maxWidth = 0;
            var numbers = this.GetNumbers(range, maxCount);
            if (numbers.Length != 0)
            {
                double max = Math.Max(Math.Abs(numbers[0]), Math.Abs(numbers[numbers.Length - 1]));
                SIPrefix prefix = null;
                if (this.unit != null)
                {
                    prefix = this.GetPrefix(max);
                }

                for (int i = 0; i < numbers.Length; i = i + 1)
                {
                    string str;
                    if (this.unit == null)
                    {
                        str = numbers[i].ToString();
                    }
                    else if (this.DisplayValuesWithoutUnitPrefix)
                    {
                        str = NumericFormatting.FormatSignificantFigures(numbers[i], 0) + this.unit.Symbol;
                    }
                    else
                    {
                        if (this.unit is SIUnitBase && prefix != null) str = ((SIUnitBase)this.unit).ToString(numbers[i], (SIPrefix)prefix);
                        else str = this.unit.ToString(numbers[i]);
                    }
                    var size = graphics.MeasureString(str, this.Font);
                    int width = (int)Math.Ceiling(size.Width);
                    if (width > maxWidth)
                    {
                        maxWidth = width + 1;
                    }
                }
            }
            return maxWidth;
        }

        /// <summary>
        /// Called when the axis needs to paint itself.
        /// </summary>
        /// <param name="args">args</param>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs args)
        {
            // Nothing is drawn while the padded area has no width or height.
            if (this.contentRectangle.Width > 0
                && this.contentRectangle.Height > 0)
            {
                Graphics graphics = args.Graphics;
                // Labels come from the stored layout, while the marker positions below are
                // recomputed from the current range, not from the label offsets.
                var textMeasures = clientData_previous.Items;
                Brush textBrush = new SolidBrush(ForeColor);
                Pen linePen = new Pen(ForeColor);

                for (int i = 0; i < textMeasures.Length; i = i + 1)
                {
                    // Label offsets are relative to the content rectangle's top-left corner.
                    graphics.DrawString(textMeasures[i].Label, this.Font, textBrush,
                        contentRectangle.Left + textMeasures[i].Major,
                        contentRectangle.Top + textMeasures[i].Minor);
                }

                if (markerLength > 0)
                {
                    // Horizontal markers hang down from the top edge at each tick's x. Vertical
                    // markers extend left from the right edge at each tick's y. Both use the same
                    // value-to-pixel mappings as the layout methods.
                    if (this.orientation == AxisOrientation.Horizontal)
                    {
                        for (int i = 0; i < textMeasures.Length; i = i + 1)
                        {
                            int left = 0;
                            if (this.direction == AxisDirection.Normal)
                            {
                                left = contentRectangle.Left + (int)(((textMeasures[i].Weight - range.Low) / range.Length) * contentRectangle.Width);
                            }
                            else
                            {
                                left = contentRectangle.Left + (int)(((range.High - textMeasures[i].Weight) / range.Length) * contentRectangle.Width);
                            }
                            graphics.DrawLine(linePen,
                                left, contentRectangle.Top,
                                left, contentRectangle.Top + markerLength);
                        }
                    }
                    else if (this.orientation == AxisOrientation.Vertical)
                    {
                        for (int i = 0; i < textMeasures.Length; i = i + 1)
                        {
                            int top = 0;
                            if (this.direction == AxisDirection.Normal)
                            {
                                top = contentRectangle.Top + (int)(((range.High - textMeasures[i].Weight) / range.Length) * contentRectangle.Height);
                            }
                            else
                            {
                                top = contentRectangle.Top + (int)(((textMeasures[i].Weight - range.Low) / range.Length) * contentRectangle.Height);
                            }
                            graphics.DrawLine(linePen,
                                contentRectangle.Right - markerLength, top,
                                contentRectangle.Right, top);
                        }

                    }
                }
            }
        }

        /// <summary>Gets the numbers suitable in a range and with at most maxCount numbers.</summary>
        protected double[] GetNumbers(RangeD range, int maxCount)
        {
            // A count below 1 yields no ticks and leaves the cache untouched.
            if (maxCount < 1)
                return new double[] {};

            // A single-entry cache, compared with RangeD's == operator and then the count.
            // cacheInternalCount counts lookups for the same range, and cacheExternalCount counts
            // recomputations.
            if (this.numberCache.Range == range)
            {
                this.cacheInternalCount += 1;
                if (this.numberCache.Index == maxCount)
                    return this.numberCache.Values;
            }
            this.cacheExternalCount += 1;
            // Any miss replaces the one cached entry.
            this.numberCache = new TickNumberCache(range, maxCount, this.GetNumbers1(range, maxCount));
            return this.numberCache.Values;
        }

        private int cacheInternalCount = 0;
        private int cacheExternalCount = 0;
        private TickNumberCache numberCache;

        /// <summary>Gets the numbers suitable in a range and with at most maxCount numbers.</summary>
        protected double[] GetNumbers1(RangeD range, int maxCount)
        {
            // Tries the power-of-ten steps from GetExponents in ascending order, plus twice each
            // step except the last, and keeps the first list of at most maxCount values. It then
            // resizes that list according to the cases below.
            if (maxCount < 1)
                return new double[] {};

            //performance sparing
            if (this.unit == StaticUnits.CAD && range.Low == 0
                && (range.High == 360 || range.High == 359))
            {
                return StaticUnits.CAD.GetNumbers(range, maxCount);
            }

            // A zero-length range has a single tick at its only value.
            if (range.Length == 0)
            {
                return new double[] { range.Low };
            }

            var exponents = this.GetExponents(range, maxCount);
            
            double[] lastEvenResults = null;
            for (int i = 0; i < exponents.Length; i = i + 1)
            {
                double[] result = this.UnitIntervals(range, exponents[i]);
                // For every step but the largest, the step and then its double are tried. A
                // doubled step giving at most one tick ends the search and keeps the undoubled
                // list.
                if (i != exponents.Length - 1)
                {
                    lastEvenResults = result;
                    if (result.Length <= maxCount)
                        break;
                    result = this.UnitIntervals(range, exponents[i] * 2);
                    if (result.Length <= 1)
                        break;
                }
                lastEvenResults = result;
                if (result.Length <= maxCount)
                    break;
            }

            // null means GetExponents offered no steps, for example for a NaN length.
            if (lastEvenResults == null)
            {
                return new double[]{};
            }
            else if (lastEvenResults.Length == 0)
            {
                // No multiple of any step lies in the range: a single tick goes to the middle,
                // otherwise two go to the ends.
                if (maxCount == 1)
                {
                    return new double[] { (range.Low + range.High) / 2 };
                }
                else
                {
                    return new [] { range.Low, range.High };
                }
            }
            else if (lastEvenResults.Length == 1)
            {
                // A single tick is replaced by both ends only when exactly two are wanted.
                if(maxCount == 2)
                    return new [] { range.Low, range.High };
                else
                {
                    return lastEvenResults;
                }
            }
            else if (lastEvenResults.Length > maxCount)
            {
                // An even-length list that is still too long is reduced to its two end values,
                // which are then subdivided.
                if (lastEvenResults.Length % 2 == 0)
                {
                    var results = new List<double>();
                    results.Add(lastEvenResults[0]);
                    results.Add(lastEvenResults[lastEvenResults.Length - 1]);
                    // Each pass adds the midpoint of every neighbouring pair, plus a point half a
                    // spacing beyond each end if the range includes it, then sorts. From [0, 10]
                    // with maxCount 5, this adds 5, with -5 or 15 only if in range; 5 > 2 * 3 - 1
                    // then fails and the loop stops.
                    while (maxCount > 2 * results.Count - 1)
                    {
                        var count = results.Count - 1;
                        if (range.Includes(results[0] - (results[1] - results[0]) / 2))
                        {
                            results.Add(results[0] - (results[1] - results[0]) / 2);
                        }
                        for (int i = 0; i < count; i = i + 1)
                        {
                            results.Add((results[i] + results[i + 1]) / 2);
                        }
                        if (range.Includes(results[count] + (results[count] - results[count - 1]) / 2))
                        {
                            results.Add(results[count] + (results[count] - results[count - 1]) / 2);
                        }
                        results.Sort();
                    }
                    return results.ToArray();
                }
                else
                {
                    // An odd-length list that is too long keeps every second value, starting with
                    // the first: 7 values at indices 0, 2, 4 and 6 become 4.
                    var results = new double[(lastEvenResults.Length + 1) / 2];

                    for (int i = 0; i < results.Length; i = i + 1)
                    {
                        results[i] = lastEvenResults[i * 2];
                    }
                    return results;
                }
            }
            else
            {
                // A fitting list, which has at least two values here as the loop needs, is
                // densified only when maxCount is at least twice its length; otherwise it is
                // returned as is.
                if (maxCount > 2 * lastEvenResults.Length - 1)
                {
                    var results = new List<double>();
                    results.AddRange(lastEvenResults);
                    while (maxCount > 2 * results.Count - 1)
                    {
                        var count = results.Count - 1;
                        if (range.Includes(results[0] - (results[1] - results[0]) / 2))
                        {
                            results.Add(results[0] - (results[1] - results[0]) / 2);
                        }
                        for (int i = 0; i < count; i = i + 1)
                        {
                            results.Add((results[i] + results[i + 1]) / 2);
                        }
                        if (range.Includes(results[count] + (results[count] - results[count - 1]) / 2))
                        {
                            results.Add(results[count] + (results[count] - results[count - 1]) / 2);
                        }
                        results.Sort();
                    }
                    return results.ToArray();
                }
                else
                {
                    return lastEvenResults;
                }
            }
        }

        private double[] GetExponents(RangeD range, int maxCount)
        {
            // A NaN length or a count below 1 gives no candidates.
            if (double.IsNaN(range.Length) || maxCount < 1)
                return new double[] { };

            // lowest and highest are the powers of ten at or below the magnitudes of the ends, so
            // 250 gives 100; an end equal to 0 gives 0.
            double lowest = 0;
            if (range.Low != 0)
            {
                lowest = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(range.Low))));
            }

            double highest = 0;
            if (range.High != 0)
            {
                highest = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(range.High))));
            }

            double interim = 0;
            if (range.Length != 0)
            {
                // interim is the power of ten at or below twice the length, moved one decade down
                // when it equals highest or lowest.
                interim = Math.Pow(10, Math.Floor(Math.Log10(2 * range.Length)));
                if (interim == highest)
                {
                    interim /= 10;
                }
                else if (interim == lowest)
                {
                    interim = lowest / 10;
                }
            }
            

            var Results = new List<double>();
            // highest is a candidate only when interim / highest is below 29 times maxCount. A
            // zero highest makes the ratio infinite or NaN, so it is left out.
            if (interim / highest < maxCount * 29)
            {
                Results.Add(highest);
            }
            // lowest is added when the list is still empty, or when it differs from the first
            // entry and passes the same ratio test (&& binds tighter than ||), so the list is
            // never empty below.
            if (Results.Count == 0 || lowest != Results[0]
                && interim / lowest < maxCount * 29)
            {
                Results.Add(lowest);
            }
            // interim is added unless it repeats an entry already present.
            if (interim != Results[0])
            {
                if (Results.Count == 1 || interim != Results[1])
                {
                    Results.Add(interim);
                }
            }

            if (Results.Count > 1)
            {
                // A zero step is dropped when other candidates exist; List.Remove(0) removes the
                // value 0, not the element at index 0.
                Results.Remove(0);
            }
            // Ascending order makes GetNumbers1 try the finest step first. Range 0..10 with
            // maxCount 5: lowest 0, highest 10, and interim 10 equals highest, so it becomes 1.
            // Then 10 is added, 0 fails its ratio test and 1 is added, giving [1, 10].
            Results.Sort();
            return Results.ToArray();
        }

        private double[] UnitIntervals(RangeD range, double interval)
        {
            var results = new List<double>();

            // Walks the integer multiples of interval from floor(Low / interval) to floor(High /
            // interval) and keeps those the range includes: range 3..17 with interval 5 tries 0,
            // 5, 10 and 15 and keeps 5, 10 and 15.
            int low = (int)Math.Floor(range.Low / interval);
            int high = (int)Math.Floor(range.High / interval);
            
            for (int number = low; number <= high; number = number + 1)
            {
                var tick = number * interval;
                if (!range.Includes(tick))
                    continue;
                results.Add(number * interval);
            }

            return results.ToArray();
        }

        private void Range_Changed(object sender, EventArgs e)
        {
            // RangeChanged is raised first, even when an existing layout is then reused.
            this.RangeChanged?.Invoke(this, EventArgs.Empty);
            // If the layout PreferredClientWidth built is for this range, it becomes the painted
            // one without raising ValuesChanged.
            if (this.range == this.clientData.Range)
            {
                this.clientData_previous = this.clientData;
                this.Invalidate();
                return;
            }
            
            // Otherwise labels are rebuilt over ClientRectangle and ValuesChanged is raised. The
            // parent, if any, is then asked to relayout, since GetPreferredSize depends on the
            // labels.
            this.clientData_previous = this.GetClientData(this.ClientRectangle, this.range);
            this.Invalidate();
            this.OnValuesChanged(this, null);
            this.Parent?.InvalidateLayout();
        }

        #region Value console

        /// <summary>The event occuring when the rendered values have changed.</summary>
        public event EventHandler ValuesChanged;
        /// <summary>Raises the <see>ValuesChanged</see> event.</summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The EventArgs.</param>
        protected virtual void OnValuesChanged(object sender, EventArgs args)
        {
            // Any exception thrown by a ValuesChanged handler is caught and discarded, so it never
            // reaches the resize, range or property code that raised the event.
            try
            {

                if (this.ValuesChanged != null)
                {
                    this.ValuesChanged(sender, args);
                }
            }
            catch (Exception)
            {

            }
        }
        #endregion Value console

        #region Enum types
        /// <summary>Defines the orientation of an axis.</summary>
        public enum AxisOrientation
        {
            /// <summary>An axis is positioned horizontally.</summary>
            Horizontal,
            /// <summary>An axis is positioned vertically.</summary>
            Vertical,
            /// <summary>The x axis, drawn along the bottom.</summary>
            BottomToTop = Horizontal
        }
        /// <summary>Defines the direction of an axis.</summary>
        public enum AxisDirection
        {
            /// <summary>
            /// An axis has its value's minimum at left (for horizontal scala) or
            /// bottom (for vertical scala).
            /// </summary>
            Normal,
            /// <summary>An axis is inverted compared to <see>Normal</see>.</summary>
            Inverted
        }
        #endregion Enum types
    }
}
