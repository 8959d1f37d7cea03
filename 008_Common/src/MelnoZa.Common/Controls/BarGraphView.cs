/*
 * Draws a bar chart inside a WinForms control, with one slot for each item of the observable Data
 * list. Each bar is scaled against either the acceleration axis or the microphone axis placed
 * beside it, and has a caption label underneath. The title, the axis labels, the caption labels
 * and both Axis objects are SimpleControl instances kept in one list. RecalculateLayout runs on
 * every invalidation and positions them, and it also computes the chart rectangle that
 * OnPaintOwnImplemention clips the grid, bars and frame to. Changes to Data rebuild the captions,
 * and axis range or scroll events turn auto-scaling off. Print reuses the same painting path on an
 * outside Graphics.
 */
using System.ComponentModel;
using System.Globalization;
using MelnoZa.Common.Properties;
using MelnoZa.Common.Settings;
using MelnoZa.Common.WizardSteps;
using TorleLia.SimpleControls;
using Velbebex.Automotive;
using Velbebex.Automotive.DSP;
using SimpleControls;
using BrivaVik;
using BrivaVik.Controls;
using BrivaVik.Ranges;
using BrivaVik.Units;
using Font = System.Drawing.Font;
using Size = System.Drawing.Size;
using SizeF = System.Drawing.SizeF;

namespace MelnoZa.Common.Controls;

public partial class BarGraphView<T> : Control, ISimpleContainer, IPrintable
{
    /// <summary>
    /// Signature of BarClickedEvent: it receives this control and the data item whose painted bar
    /// rectangle contained the left click.
    /// </summary>
    public delegate void OnHelpClickedPoint(Control sender, BarGraphData<T> id);

    public enum AutoScaleModes
    {
        Free,
        Grow
    }

    /// <summary>
    /// Win32 window style bit for a thin border, OR'd into CreateParams.Style when BorderStyle is
    /// FixedSingle.
    /// </summary>
    private const int WS_BORDER = 0x00800000;

    /// <summary>
    /// Win32 extended style for a sunken edge, OR'd into CreateParams.ExStyle when BorderStyle is
    /// Fixed3D.
    /// </summary>
    private const int WS_EX_CLIENTEDGE = 0x00000200;

    /// <summary>
    /// Positioned by RecalculateLayout only when caption labels exist, at a fixed distance above
    /// the bottom edge and as wide as the title.
    /// </summary>
    private readonly SimpleLabel _counterLegendTest;

    private readonly FontEXDrawable _errorDrawable;

    /// <summary>
    /// Half-transparent white (alpha 128) laid over the whole chart area by PaintErrorIfAny.
    /// </summary>
    private readonly Brush _errorFillBrush;

    private readonly SimpleLabel _labelTitle;

    private readonly SimpleLabel _labelX;

    private readonly SimpleLabel _labelY;

    /// <summary>
    /// Brush and font below are shared by the unit keys above the axes and the min/max numbers
    /// beside min-max boxes.
    /// </summary>
    private readonly Brush _legendStringBrush;

    private readonly Font _legendStringFont;

    private readonly int[] _levelsX;

    private readonly double[] _levelsY;

    private readonly int[] _paddingsBetweenCaptionAndBarTop;

    private double[] _areaYRanges;

    private Font _axisFont;

    /// <summary>
    /// True means the axes are scaled automatically; explicit range setters and any axis range or
    /// scroll event set it back to false.
    /// </summary>
    private bool _axisRangesAutoresize;

    private BorderStyle _borderStyle;

    /// <summary>
    /// Assigned in OnBackColorChanged; PaintBackground fills the whole control with it.
    /// </summary>
    private Brush _brushBackground;

    /// <summary>
    /// Plot rectangle computed by RecalculateLayout: right of the axes, below the title and above
    /// the caption row. Painting of the grid and bars is skipped while it has no width or height.
    /// </summary>
    private Rectangle _chartArea;

    /// <summary>
    /// Optional; when set, OnAxisValuesChanged refills its horizontal lines from the axis ticks.
    /// </summary>
    private Grid? _grid;

    private Pen _penFore;

    /// <summary>
    /// Requests value texts on bars; PaintBars still drops them when the widest text does not fit
    /// the bar width.
    /// </summary>
    private bool _paintBarShowString;

    /// <summary>
    /// Makes the managed part of Dispose run at most once.
    /// </summary>
    private bool _wasDisposed;

    private OnHelpClickedPoint? _pointHelpClicked;

    private bool _shrinkTextToFit;

    private readonly Axis _axisYAccel;

    private readonly Axis _axisYMic;

    private int _minimumAxisWidth;

    /// <summary>
    /// Observable list of items; its Changed event drives OnDataChanged, which rebuilds the caption
    /// labels.
    /// </summary>
    private ListOfChangeables<BarGraphData<T>> _data;

    /// <summary>
    /// The two text colours and the threshold feed GetTextColorForContrast, which compares against
    /// a luminance on a 0 to 255 scale.
    /// </summary>
    private Color _highContrastTextColor;

    private Color _lowContrastTextColor;

    private int _textColorContrastThreshold;

    private int _page;

    private int _printHeight;

    /// <summary>
    /// When true, PaintErrorIfAny draws ErrorMessage and veils the chart area after each paint.
    /// </summary>
    private bool _errorOccurred;

    /// <summary>
    /// Simple titles use SmallCaption, drop caption padding, and stop RecalculateLayout subtracting
    /// vertical padding.
    /// </summary>
    private bool _displaySimpleTitles;

    private bool _displayMinMax;

    /// <summary>
    /// Appends a second caption line "CounterValue / CounterOver" when labels are rebuilt.
    /// </summary>
    private bool _showStats;

    private string _errorMessage;

    /// <summary>
    /// Rebuilt by every PaintBars call and searched by OnMouseClick, so clicks only find bars that
    /// were painted last time.
    /// </summary>
    private readonly Dictionary<BarGraphData<T>, Rectangle> _barRectangles;

    /// <summary>
    /// Painted in list order by OnPaintOwnImplemention, so earlier entries end up underneath later
    /// ones.
    /// </summary>
    private readonly List<SimpleControl> _simpleControls;

    /// <summary>
    /// One caption per data item, created in OnDataChanged and positioned by RecalculateLayout.
    /// </summary>
    private SimpleLabelEx<T>[] _labelsData;

    private Font _dataCaptionFont;

    /// <summary>
    /// Re-entrancy guard: RecalculateLayout returns at once while it is set, and OnDataChanged sets
    /// it while replacing labels.
    /// </summary>
    private bool _layoutSuspended;

    /// <summary>
    /// Plain multicast delegate field behind the event; OnMouseClick copies it before invoking.
    /// </summary>
    public event OnHelpClickedPoint? BarClickedEvent
    {
        add => _pointHelpClicked += value;
        remove => _pointHelpClicked -= value;
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public bool ShrinkTextToFit { get => _shrinkTextToFit; set => _shrinkTextToFit = value; }

    /// <summary>
    /// Each get builds a new SimpleLabelConfig on the same underlying label field.
    /// </summary>
    public SimpleLabelConfig Title => new(_labelTitle);

    public SimpleLabelConfig LabelX => new(_labelX);

    public SimpleLabelConfig LabelY => new(_labelY);

    public SimpleLabelConfig CounterLegendTest => new(_counterLegendTest);

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public Axis AccelAxisY => _axisYAccel;

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public Axis MicAxisY => _axisYMic;

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int MinimumAxisWidth { get => _minimumAxisWidth; set => _minimumAxisWidth = value; }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public new BorderStyle BorderStyle
    {
        set
        {
            _borderStyle = value;
            RecreateHandle();
            Invalidate();
        }
    }

    [DefaultValue(null)]
    public Grid? Grid
    {
        set
        {
            if (_grid != value)
            {
                _grid = value;
                Invalidate();
            }
        }
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public RangeD AccelRangeY
    {
        get => AccelAxisY.Range;

        set
        {
            // Assigning any range, even an equal one, switches auto-scaling off; a different range
            // is copied into the axis's existing range object with Set.
            ArgumentNullException.ThrowIfNull(value);

            _axisRangesAutoresize = false;

            if (AccelAxisY.Range != value)
            {
                AccelAxisY.Range.Set(value.Low, value.High);
            }
        }
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public RangeD MicRangeY
    {
        get => MicAxisY.Range;

        set
        {
            ArgumentNullException.ThrowIfNull(value);

            _axisRangesAutoresize = false;

            if (MicAxisY.Range != value)
            {
                MicAxisY.Range.Set(value.Low, value.High);
            }
        }
    }

    [DefaultValue(true)]
    public bool AutoScale
    {
        // Only a change counts; switching auto-scaling on rescales at once through AutoScaleYNow.
        set
        {
            if (_axisRangesAutoresize != value)
            {
                _axisRangesAutoresize = value;

                if (_axisRangesAutoresize)
                {
                    AutoScaleYNow();
                }
            }
        }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public AutoScaleModes AutoScaleMode
    {
        set
        {
        }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public ListOfChangeables<BarGraphData<T>> Data { get => _data; private set => _data = value; }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public bool ValuesVisible
    {
        set
        {
            if (_paintBarShowString != value)
            {
                _paintBarShowString = value;
                Invalidate();
            }
        }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public UnitBase AccelUnit
    {
        get => AccelAxisY.Unit;

        // The accel axis is hidden for StaticUnits.Unit, and SiAccelerationBase also switches it
        // to values without unit prefix.
        set
        {
            AccelAxisY.Visible = value != StaticUnits.Unit;
            AccelAxisY.DisplayValuesWithoutUnitPrefix = value == SiAccelerationBase.Instance;
            AccelAxisY.Unit = value;
        }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public UnitBase MicUnit
    {
        get => MicAxisY.Unit;

        // The constructor starts this axis with StaticUnits.Unit and hidden, so it appears only
        // after another unit is assigned.
        set
        {
            MicAxisY.Visible = value != StaticUnits.Unit;
            MicAxisY.Unit = value;
        }
    }

    ICollection<SimpleControl> ISimpleContainer.Controls => SimpleControls;

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public Color HighContrastTextColor { get => _highContrastTextColor; set => _highContrastTextColor = value; }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public Color LowContrastTextColor { get => _lowContrastTextColor; set => _lowContrastTextColor = value; }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int TextColorContrastThreshold { get => _textColorContrastThreshold; set => _textColorContrastThreshold = value; }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    // ReSharper disable once UnusedMember.Global
    public int Page { get => _page; set => _page = value; }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int PrintHeight { get => _printHeight; set => _printHeight = value; }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public bool ErrorOccurred { get => _errorOccurred; set => _errorOccurred = value; }

    [DefaultValue(false)]
    public bool DisplaySimpleTitles { get => _displaySimpleTitles; set => _displaySimpleTitles = value; }

    [DefaultValue(false)]
    public bool DisplayMinMax { get => _displayMinMax; set => _displayMinMax = value; }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public bool ShowStats { get => _showStats; set => _showStats = value; }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string ErrorMessage { get => _errorMessage; set => _errorMessage = value; }

    protected Dictionary<BarGraphData<T>, Rectangle> BarRectangles => _barRectangles;

    protected List<SimpleControl> SimpleControls => _simpleControls;

    protected SimpleLabelEx<T>[] DataLabels { get => _labelsData; set => _labelsData = value; }

    protected Font DataCaptionFont { get => _dataCaptionFont; set => _dataCaptionFont = value; }

    protected bool LayoutSuspended { get => _layoutSuspended; set => _layoutSuspended = value; }

    /// <summary>
    /// Adds the border bits matching _borderStyle to the window's creation parameters; None adds
    /// nothing.
    /// </summary>
    protected override CreateParams CreateParams
    {
        get
        {
            var createParams = base.CreateParams;

            if (_borderStyle == BorderStyle.FixedSingle)
            {
                createParams.Style |= WS_BORDER;
            }
            else if (_borderStyle == BorderStyle.Fixed3D)
            {
                createParams.ExStyle |= WS_EX_CLIENTEDGE;
            }

            return createParams;
        }
    }

    /// <summary>
    /// Docking values are set here, but RecalculateLayout overwrites every label's and axis's
    /// location and size itself.
    /// </summary>
    public BarGraphView()
    {
        _labelTitle = new SimpleLabel(this, ForeColor)
                      {
                          TextAlign = ContentAlignment.MiddleCenter,
                          Dock      = DockStyle.Top
                      };

        _labelX = new SimpleLabel(this, ForeColor)
                  {
                      TextAlign = ContentAlignment.MiddleRight,
                      Dock      = DockStyle.Bottom
                  };

        _labelY = new SimpleLabel(this, ForeColor)
                  {
                      TextAlign = ContentAlignment.MiddleLeft,
                      Dock      = DockStyle.Left
                  };

        _counterLegendTest = new SimpleLabel(this, ForeColor);

        _legendStringFont = new Font(_counterLegendTest.Font.Name, 8, FontStyle.Bold);
        _legendStringBrush = new SolidBrush(ForeColor);

        _levelsX = ArrayHelp.Create(11, i => i);
        _levelsY = ArrayHelp.Create(11, i => (double)i);
        // The acceleration axis is the primary one, docked left. Range, scroll and tick changes of
        // both axes feed the same two handlers.
        _axisYAccel = new Axis(Axis.AxisOrientation.Vertical)
        {
            Parent = this,
            Dock = DockStyle.Left,
            Unit = SiAccelerationBase.Instance
        };
        _axisYAccel.RangeChanged += OnAxisRangesChanged;
        _axisYAccel.Scroll += OnAxisRangesChanged;
        _axisYAccel.ScrollFinished += OnAxisRangesChanged;
        _axisYAccel.ValuesChanged += OnAxisValuesChanged;
        _axisYAccel.IsPrimary = true;
        _axisYMic = new Axis(Axis.AxisOrientation.Vertical)
        {
            Parent = this,
            Dock = DockStyle.Right,
            Unit = StaticUnits.Unit,
            Visible = false
        };
        _axisYMic.RangeChanged += OnAxisRangesChanged;
        _axisYMic.Scroll += OnAxisRangesChanged;
        _axisYMic.ScrollFinished += OnAxisRangesChanged;
        _axisYMic.ValuesChanged += OnAxisValuesChanged;
        _axisYMic.IsPrimary = false;
        BackColor = Color.White;
        // Start with empty data and labels so layout and painting work before any item is added.
        _areaYRanges = new double[0];
        _data = new ListOfChangeables<BarGraphData<T>>();
        _data.Changed += OnDataChanged;
        _barRectangles = new Dictionary<BarGraphData<T>, Rectangle>();
        _simpleControls = new List<SimpleControl>();
        _labelsData = Array.Empty<SimpleLabelEx<T>>();
        // Pixel units keep the axis font size independent of the device resolution.
        _axisFont = new Font("Consolas", 8, FontStyle.Bold, GraphicsUnit.Pixel);
        _dataCaptionFont = Font;
        _penFore = new Pen(ForeColor);
        _errorFillBrush = new SolidBrush(Color.FromArgb(128, Color.White));
        _errorDrawable = new FontEXDrawable(Font, ForeColor);
        _errorOccurred = false;
        _errorMessage = "";

        // Paint order follows this order: labels first, then both axes.
        SimpleControls.Add(_labelTitle);
        SimpleControls.Add(_labelX);
        SimpleControls.Add(_labelY);
        SimpleControls.Add(_counterLegendTest);
        SimpleControls.Add(_axisYAccel);
        SimpleControls.Add(_axisYMic);
        Text = "BarGraphView"; // last: under Mono the title's measuring creates the handle and paints the view
    }

    /// <summary>
    /// Three pixels on every side of a caption, used unless DisplaySimpleTitles is set.
    /// </summary>
    private static Padding DataLabelPadding => new(3);

    /// <summary>
    /// Simple controls use this control's own client coordinates, so no translation is needed.
    /// </summary>
    System.Drawing.Point ISimpleContainer.PointToRoot(System.Drawing.Point location) => location;

    void ISimpleContainer.InvalidateLayout() => Invalidate();

    void ISimpleContainer.InvalidateLayout(SimpleControl control) => Invalidate();

    /// <summary>
    /// Paints the chart into area on g. It moves the origin to area's corner, resizes the control
    /// to area's size while the parent's layout is suspended, paints through
    /// OnPaintOwnImplemention, then restores size, layout and transform. Fonts are swapped for
    /// fresh copies during the call and put back in the finally block.
    /// </summary>
    public void Print(Graphics g, Rectangle area)
    {
        var saveFont = Font;
        var axisXFont = _labelX.Font;
        var axisYFont = _labelY.Font;
        var caption = _labelTitle.Font;

        _labelX.Font = new Font(_labelX.Font.FontFamily, axisXFont.Size);
        _labelY.Font = new Font(_labelY.Font.FontFamily, axisYFont.Size);
        _labelTitle.Font = new Font(_labelTitle.Font.FontFamily, caption.Size);
        Font = new Font(saveFont.FontFamily, saveFont.Size);

        var g2 = g.Save();

        g.TranslateTransform(area.X, area.Y);

        var parent = Parent;

        var dim = Size;

        var dim2 = dim;

        if (parent != null) parent.SuspendLayout();
        // Setting Size raises Resize, so OnResize recomputes the layout for the print area before
        // painting.
        Size = area.Size;

        if (_borderStyle == BorderStyle.FixedSingle)
        {
            // A window border is not part of what OnPaintOwnImplemention draws, so FixedSingle is
            // drawn here by hand.
            g.DrawRectangle(_penFore, new Rectangle(Point.Empty, Size));
        }

        using var e = new PaintEventArgs(g, new(Point.Empty, Size));

        try
        {
            OnPaintOwnImplemention(e);
            Size = dim2;
            if (parent != null) parent.ResumeLayout();
            g.Restore(g2);
        }
        finally
        {
            Font = saveFont;
            _labelX.Font = axisXFont;
            _labelY.Font = axisYFont;
            _labelTitle.Font = caption;
        }
    }

    public void SetCannotProcessDataMessage() => ErrorMessage = Resources.Message_CannotProcessData;

    #region AutoScaleYNow

    protected void AutoScaleYNow()
    {
    }

    #endregion

    /// <summary>
    /// Releases the drawing objects created by this class once; the base class then disposes the
    /// control itself.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (!_wasDisposed)
        {
            if (disposing)
            {
                _brushBackground.Dispose();
                _errorDrawable.Dispose();
                _errorFillBrush.Dispose();
                _legendStringBrush.Dispose();
                _legendStringFont.Dispose();
                _axisFont.Dispose();
                _penFore.Dispose();
            }

            _wasDisposed = true;
        }

        base.Dispose(disposing);
    }

    protected override void OnTextChanged(EventArgs e)
    {
        // The title label always shows the control's Text.
        _labelTitle.Text = Text;
        base.OnTextChanged(e);
    }

    /// <summary>
    /// Left clicks are tested against the rectangles of the last paint; the first one containing
    /// the point raises BarClickedEvent and ends the search.
    /// </summary>
    protected override void OnMouseClick(MouseEventArgs e)
    {
        if (e.Button == MouseButtons.Left)
        {
            foreach (var pair in _barRectangles)
            {
                if (pair.Value.Contains(e.Location))
                {
                    var paintBarClickedHandler = _pointHelpClicked;
                    paintBarClickedHandler?.Invoke(this, pair.Key);
                    break;
                }
            }
        }

        base.OnMouseClick(e);
    }

    /// <summary>
    /// Rebuilds the caption labels from Data. Old labels are removed from the simple control list
    /// first, then one label per item is created in order. For example Caption "Front" with
    /// ShowStats, CounterValue 3 and CounterOver 10 gives "Front", a line break, then "3 / 10".
    /// </summary>
    protected virtual void OnDataChanged(object sender, EventArgs args)
    {
        int i;

        try
        {
            _layoutSuspended = true;

            if (_labelsData != null && _labelsData.Length > 0)
            {
                SimpleLabelEx<T>[] labels = _labelsData;
                foreach (var d in labels)
                {
                    _simpleControls.Remove(d);
                }
            }

            // An empty Data gives an empty array, and RecalculateLayout then places no captions.
            _labelsData = new SimpleLabelEx<T>[Data.Count];

            for (i = 0; i < _labelsData.Length; i += 1)
            {
                var n = (DisplaySimpleTitles ? Data[i].SmallCaption : Data[i].Caption) + (ShowStats ? Environment.NewLine + Data[i].CounterValue + @" / " + Data[i].CounterOver : "");
                _labelsData[i] = new SimpleLabelEx<T>(this, n, Font)
                                 {
                                     Tag       = Data[i].Tag,
                                     TextAlign = ContentAlignment.TopCenter,
                                     Padding   = DisplaySimpleTitles ? Padding.Empty : DataLabelPadding
                                 };
            }
        }
        finally
        {
            // Cleared in finally so a failing item cannot leave layout blocked for good.
            _layoutSuspended = false;
        }

        // Runs after the guard is cleared, so the layout pass triggered by invalidation is not
        // skipped.
        Invalidate();
    }

    protected override void OnInvalidated(InvalidateEventArgs e)
    {
        // Layout is recomputed on every invalidation, before the paint that follows.
        RecalculateLayout();
        base.OnInvalidated(e);
    }

    protected override void OnBackColorChanged(EventArgs e)
    {
        // Recreated on every colour change; the constructor's BackColor assignment goes through
        // here too.
        _brushBackground = new SolidBrush(BackColor);
        base.OnBackColorChanged(e);
        Invalidate();
    }

    protected override void OnForeColorChanged(EventArgs e)
    {
        _penFore = new Pen(ForeColor);
        base.OnForeColorChanged(e);
        Invalidate();
    }

    protected override void OnFontChanged(EventArgs e)
    {
        // Data labels follow the control font; the Font assigned to labels in OnDataChanged is the
        // one current at that time.
        var labels = _labelsData;
        foreach (var d in labels)
        {
            d.Font = Font;
        }

        base.OnFontChanged(e);
    }

    protected override void OnResize(EventArgs e)
    {
        // Refresh repaints at once instead of waiting for the queued invalidation.
        RecalculateLayout();
        Refresh();
        base.OnResize(e);
    }

    /// <summary>
    /// Replaces the base layout logic completely with RecalculateLayout.
    /// </summary>
    protected override void OnLayout(LayoutEventArgs levent) => RecalculateLayout();

    #region OnPaint

    protected override void OnPaint(PaintEventArgs e)
    {
        OnPaintOwnImplemention(e);
        base.OnPaint(e);
    }

    /// <summary>
    /// Render the grid lines.
    /// </summary>
    protected virtual void PaintGrid(PaintEventArgs args, Rectangle area)
    {
        var offset = 0;

        foreach (var gradation in AccelAxisY.Values)
        {
            var pen  = Pens.Black;
            // Maps a tick value to a pixel row. With range 0 to 10 and area bottom 200, height
            // 200, tick 5 gives 200 - 5 * 200 / 10 = 100; only the accel axis ticks are drawn.
            offset = (int)(area.Bottom - (gradation - _axisYAccel.Range.Low) * area.Height / _axisYAccel.Range.Length);

            args.Graphics.DrawLine(pen, area.Left, offset, area.Right, offset);
        }
    }

    /// <summary>
    /// Render the keys: above each y axis, the symbol of its unit.
    /// </summary>
    protected virtual void PaintKeys(PaintEventArgs args)
    {
        foreach (var axis in new[] { AccelAxisY, MicAxisY })
        {
            var key = axis.Unit.Symbol;
            var size = args.Graphics.MeasureString(key, _legendStringFont);
            // The symbol is drawn just above the top edge of its axis.
            args.Graphics.DrawString(key, _legendStringFont, _legendStringBrush, axis.Location.X, axis.Location.Y - size.Height);
        }
    }

    /// <summary>
    /// Render the bars, one slot per data item: the value over the width ValueWidth of the bar, the second value
    /// beside it over the rest, the variation over the value and the min-max range when DisplayMinMax is set.
    /// </summary>
    protected virtual void PaintBars(PaintEventArgs args, Rectangle area)
    {
        // Cleared first so rectangles from an earlier paint, or of skipped items, no longer answer
        // clicks.
        BarRectangles.Clear();

        if (Data.Count == 0)
        {
            return;
        }

        // Example: area width 500 and 5 items give slotWidth 100 and barWidth 60, so bar 2 starts
        // at area.Left + 200 + 20.
        var slotWidth = (float)area.Width / Data.Count;
        var barWidth = (int)(slotWidth * 0.6f);
        // Value texts are all drawn or all dropped, judged by the widest formatted value.
        var showValueText = _paintBarShowString && MeasureBarTextMax(args.Graphics, DataCaptionFont).Width < barWidth;

        for (var i = 0; i < Data.Count; ++i)
        {
            var item = Data[i];

            // NaN items get neither a bar nor a click rectangle, but keep their slot.
            if (double.IsNaN(item.Value))
            {
                continue;
            }

            var axis = item.IsMicrophone ? MicAxisY : AccelAxisY;

            // Converts a value to a pixel row on the item's axis, clamped to the area. Range 0 to
            // 10, top 0, bottom 200: value 2.5 gives 150 and value 12 is clamped to 0.
            int ToY(double value) => (int)Math.Round(Math.Min(Math.Max(area.Bottom - (value - axis.Range.Low) * area.Height / axis.Range.Length, area.Top), area.Bottom));

            var left = area.Left + (int)(i * slotWidth + (slotWidth - barWidth) / 2f);
            // A ValueWidth below 1 narrows the main bar; 0.25 of a 60 pixel bar gives 15, leaving
            // 45 for the second value.
            var width = item.ValueWidth < 1 ? (int)Math.Round(barWidth * item.ValueWidth) : barWidth;
            var top = ToY(item.Value);
            var rect = new Rectangle(left, top, width, area.Bottom - top);

            BarRectangles.Add(item, rect);
            PaintBar(args, item.Value, item.Color, rect, showValueText, DataCaptionFont, item.IsMicrophone);

            // The second bar only fills the space the main bar left free, and only for a real
            // Value2.
            if (width < barWidth && !double.IsNaN(item.Value2))
            {
                var top2 = ToY(item.Value2);
                PaintColorBar(args, item.Color2, new Rectangle(left + width, top2, barWidth - width, area.Bottom - top2), showValueText, DataCaptionFont,
                              axis.Unit.Create(item.Value2).FormatValue());
            }

            if (item.Variation != null)
            {
                var high = ToY(item.Variation.High);
                // The variation box is half the bar's width and centred on it, spanning
                // Variation.Low to High.
                PaintVariation(args, item, new Rectangle(left + width / 4, high, width / 2, ToY(item.Variation.Low) - high));
            }

            if (DisplayMinMax && item.MinMaxRange != null)
            {
                var high = ToY(item.MinMaxRange.High);
                // The min-max box spans the full bar width; ShowMinMaxLegend decides whether its
                // numbers are printed.
                PaintXValueAxis(args.Graphics, item, new Rectangle(left, high, width, ToY(item.MinMaxRange.Low) - high), item.MinMaxRange, item.ShowMinMaxLegend);
            }
        }
    }

    /// <summary>
    /// Returns the largest width and height of all formatted values, each formatted in its item's
    /// axis unit; empty Data gives 0 by 0.
    /// </summary>
    protected SizeF MeasureBarTextMax(Graphics g, Font font)
    {
        var maxSize = new SizeF(0, 0);

        for (var i = 0; i < Data.Count; ++i)
        {
            var s = g.MeasureString(((Data[i].IsMicrophone ? MicAxisY.Unit : AccelAxisY.Unit).Create(Data[i].Value)).FormatValue(), font);

            if (s.Width > maxSize.Width)
            {
                maxSize.Width = s.Width;
            }

            if (s.Height > maxSize.Height)
            {
                maxSize.Height = s.Height;
            }
        }

        return maxSize;
    }

    /// <summary>
    /// Fills and outlines the bar, then optionally writes its formatted value. A value text taller
    /// than the bar goes 6 pixels above it in ForeColor; otherwise it is centred in the bar in a
    /// colour chosen against the fill.
    /// </summary>
    protected void PaintBar(PaintEventArgs args, double value, Color color, Rectangle rect, bool paintDataCaption, Font displayFont,
                            bool isMic = false)
    {
        var g = args.Graphics;
        using var fillBrush = new SolidBrush(color);
        using var pen = new Pen(ForeColor);
        g.FillRectangle(fillBrush, rect);

        g.DrawRectangle(pen, rect);

        if (!paintDataCaption)
        {
            return;
        }

        var valueAsString = ((isMic ? MicAxisY : AccelAxisY).Unit.Create(value)).FormatValue();

        var size = g.MeasureString(valueAsString, DataCaptionFont);

        var externalLabel = new PointF();

        Color textColor;

        if (size.Height > rect.Height)
        {
            externalLabel.X = rect.Left + rect.Width / 2 - size.Width / 2;
            externalLabel.Y = rect.Top - (size.Height + 6);

            textColor = ForeColor;
        }
        else
        {
            externalLabel = new PointF();
            externalLabel.X = rect.Left + rect.Width / 2 - size.Width / 2;
            // A bar taller than the chart area gets its text centred in the chart area instead of
            // in the bar.
            if (rect.Height > _chartArea.Height)
            {
                externalLabel.Y = _chartArea.Top + _chartArea.Height / 2 - size.Height / 2;
            }
            else
            {
                externalLabel.Y = rect.Top + rect.Height / 2 - size.Height / 2;
            }

            textColor = GetTextColorForContrast(color);
        }

        using var fillBrush2 = new SolidBrush(textColor);
        g.DrawString(valueAsString, displayFont, fillBrush2, externalLabel);
    }

    private Color GetTextColorForContrast(Color color)
    {
        // Weighted luminance of the fill. Yellow (255, 255, 0) gives about 225.6, so with
        // threshold 128 the low contrast colour is returned, and dark fills get the high contrast
        // colour.
        if (0.299 * color.R + 0.587 * color.G + 0.114 * color.B > TextColorContrastThreshold)
        {
            return LowContrastTextColor;
        }

        return HighContrastTextColor;
    }

    /// <summary>
    /// Like PaintBar but with a given caption, always centred inside the rectangle when it fits
    /// vertically.
    /// </summary>
    private void PaintColorBar(PaintEventArgs args, Color color, Rectangle rect, bool paintDataCaption, Font displayFont, string caption = "")
    {
        var g = args.Graphics;
        using var fillBrush = new SolidBrush(color);
        using var pen = new Pen(ForeColor);
        g.FillRectangle(fillBrush, rect);

        g.DrawRectangle(pen, rect);

        if (!paintDataCaption)
        {
            return;
        }

        var size = g.MeasureString(caption, displayFont);

        var externalLabel = new PointF();

        Color textColor;

        if (size.Height > rect.Height)
        {
            externalLabel.X = rect.Left + rect.Width / 2 - size.Width / 2;
            externalLabel.Y = rect.Top - (size.Height + 6);

            textColor = ForeColor;
        }
        else
        {
            externalLabel = new PointF();
            externalLabel.X = rect.Left + rect.Width / 2 - size.Width / 2;
            externalLabel.Y = rect.Top + rect.Height / 2 - size.Height / 2;

            textColor = GetTextColorForContrast(color);
        }

        using var fillBrush2 = new SolidBrush(textColor);
        g.DrawString(caption, displayFont, fillBrush2, externalLabel);
    }

    #region OnPaint - Private-Helper

    private void OnAxisValuesChanged(object sender, EventArgs args)
    {
        // grid might be null thus check
        if (_grid != null)
        {
            _grid.Horizontal.Clear();
            // Grid lines follow the ticks of the axis that raised the event, or of the accel axis
            // when the sender is no Axis.
            _grid.Horizontal.AddRange((sender as Axis ?? AccelAxisY).Values);
        }
    }

    private void OnAxisRangesChanged(object sender, EventArgs args)
    {
        // Any range change or scroll of either axis turns auto-scaling off and repaints.
        _axisRangesAutoresize = false;
        Invalidate();
    }

    /// <summary>
    /// Places every simple control and computes _chartArea. Vertically the title takes the top, the
    /// X label the bottom and the caption row sits above the X label, leaving the chart in between.
    /// Horizontally the Y label, the accel axis and the mic axis come left to right, each taking
    /// zero width when hidden, and the chart follows them.
    /// </summary>
    private void RecalculateLayout()
    {
        if (_layoutSuspended)
        {
            return;
        }

        _layoutSuspended = true;

        try
        {
            // These fields are still null while the constructor runs; layout requests raised then
            // are ignored.
            if (_labelTitle == null) return;
            if (_labelX == null) return;
            if (_labelY == null) return;
            if (_axisYAccel == null) return;
            if (_axisYMic == null) return;

            int paddingTitle;

            if (!DisplaySimpleTitles)
            {
                var padding = Padding;
                // Vertical padding is only subtracted for full titles; simple titles use the whole
                // client height.
                paddingTitle = padding.Vertical;
            }
            else
            {
                paddingTitle = 0;
            }
            var rect = new Rectangle(ClientRectangle.X + Padding.Left, ClientRectangle.Y + Padding.Top, ClientRectangle.Width - Padding.Horizontal,
                                     ClientRectangle.Height - paddingTitle);
            var rectTitle = _labelTitle.Visible ? new Rectangle(rect.X, rect.Y, rect.Width, _labelTitle.PreferredHeight) : new Rectangle(rect.X, rect.Y, rect.Width, 0);

            Rectangle rectX;

            if (_labelX.Visible)
            {
                rectX = new Rectangle(rect.X, rect.Bottom - _labelX.PreferredHeight, rect.Width, _labelX.PreferredHeight);
            }
            else
            {
                rectX = new Rectangle(rect.X, rect.Bottom, rect.Width, 0);
            }

            int h;

            // The caption row is as tall as the first label's preferred height, or one font line
            // when there are no labels.
            if (DataLabels.Length > 0 && DataLabels[0] != null)
            {
                h = DataLabels[0].PreferredHeight;
            }
            else
            {
                h = Font.Height;
            }

            var rectTextY = new Rectangle(rect.X, rectX.Top - h, rect.Width, h);

            _chartArea = new Rectangle(rect.X, rectTitle.Bottom, rect.Width, rectTextY.Top - rectTitle.Bottom);

            Rectangle rectY;

            if (_labelY.Visible)
            {
                rectY = new Rectangle(rect.Left, _chartArea.Top, _labelY.PreferredWidth, _chartArea.Height);
            }
            else
            {
                rectY = new Rectangle(rect.Left, _chartArea.Top, 0, _chartArea.Height);
            }

            Rectangle axisRect;

            if (_axisYAccel.Visible)
            {
                // Each axis gets at least MinimumAxisWidth, or more when its preferred width needs
                // it.
                axisRect = new Rectangle(rectY.Right, _chartArea.Top, Math.Max(_minimumAxisWidth, _axisYAccel.GetPreferredSize(new(0, _chartArea.Height)).Width), _chartArea.Height);
            }
            else
            {
                axisRect = new Rectangle(rectY.Right, _chartArea.Top, 0, _chartArea.Height);
            }

            _axisYAccel.Location = axisRect.Location;
            _axisYAccel.Size = axisRect.Size;

            Rectangle axisRect2;

            if (_axisYMic.Visible)
            {
                axisRect2 = new Rectangle(axisRect.Right, _chartArea.Top, Math.Max(_minimumAxisWidth, _axisYMic.GetPreferredSize(new(0, _chartArea.Height)).Width), _chartArea.Height);
            }
            else
            {
                axisRect2 = new Rectangle(axisRect.Right, _chartArea.Top, 0, _chartArea.Height);
            }

            _axisYMic.Location = axisRect2.Location;
            _axisYMic.Size = axisRect2.Size;

            var chartLeft = axisRect.Right + axisRect2.Width;
            _chartArea.X = chartLeft;
            rectTextY.X = chartLeft;
            rectX.X = chartLeft;

            // Example: rect width 600 and axes ending at x 80 give a chart and caption row 520
            // wide.
            var chartWidth = rect.Width - _chartArea.Left;
            _chartArea.Width = chartWidth;
            rectTextY.Width = chartWidth;
            rectX.Width = chartWidth;

            _labelTitle.Location = rectTitle.Location;
            _labelTitle.Size = rectTitle.Size;
            _labelX.Location = rectX.Location;
            _labelX.Size = rectX.Size;

            if (DataLabels.Length > 0)
            {
                float labelWidth;

                // Example: a 400 pixel caption row with 4 labels gives 100 per slot, 50 pixel
                // labels, and label 1 at row left + 125.
                labelWidth = rectTextY.Width / DataLabels.Length;
                var textWidth = (int)(labelWidth * 0.5);

                for (var j = 0; j < DataLabels.Length; ++j)
                {
                    var left = rectTextY.Left + (int)(j * labelWidth + (labelWidth - textWidth) / 2f);

                    // Overrides the padding and alignment set in OnDataChanged, so placement here
                    // decides the final look.
                    DataLabels[j].Padding = Padding.Empty;
                    DataLabels[j].TextAlign = ContentAlignment.TopCenter;
                    var locationTextY = rectTextY.Y;
                    DataLabels[j].Location = new(left, locationTextY);
                    DataLabels[j].Size = new(textWidth, rectTextY.Height);
                }

                _counterLegendTest.Location = new(rectTitle.Location.X, Height - 60 - 21);
                _counterLegendTest.Size = new(rectTitle.Size.Width, rectTitle.Size.Height + 2);
                _counterLegendTest.Padding = DisplaySimpleTitles ? Padding.Empty : DataLabelPadding;
            }
        }
        finally
        {
            _layoutSuspended = false;
        }
    }

    /// <summary>
    /// Paint order: background, simple controls, then, if the chart area has size and at least one
    /// axis range has length, the keys, the grid, the bars and the frame clipped to the chart area,
    /// and finally the error overlay.
    /// </summary>
    private void OnPaintOwnImplemention(PaintEventArgs e)
    {
        PaintBackground(e);
        foreach (var simpleControl in SimpleControls)
        {
            simpleControl.Paint(e);
        }

        if (_chartArea.Width > 0 && _chartArea.Height > 0 && (AccelAxisY.Range.Length > 0 || MicAxisY.Range.Length > 0))
        {
            var saveState = e.Graphics.Save();

            try
            {
                // Keys are only needed to tell the two axes apart, so they appear only when both
                // are visible.
                if (MicAxisY.Visible && AccelAxisY.Visible)
                {
                    PaintKeys(e);
                }

                // Keeps grid lines, bars and their texts inside the chart rectangle.
                e.Graphics.SetClip(_chartArea);

                PaintGrid(e, _chartArea);

                PaintBars(e, _chartArea);

                PaintOwnImplementationGraphAreas(e, _chartArea);
            }
            finally
            {
                // Restoring removes the clip before the error overlay is drawn.
                e.Graphics.Restore(saveState);
            }

            PaintErrorIfAny(e.Graphics, _chartArea);
        }

        base.OnPaint(e);
    }

    private void PaintBackground(PaintEventArgs e) => e.Graphics.FillRectangle(_brushBackground, new(0, 0, Width, Height));

    private void PaintOwnImplementationGraphAreas(PaintEventArgs e, Rectangle r)
    {
        // Frame: right and top edges in dark gray, left and bottom edges in the foreground colour.
        e.Graphics.DrawLine(System.Drawing.Pens.DarkGray, r.Right - 1, r.Top, r.Right - 1, r.Bottom - 1);
        e.Graphics.DrawLine(_penFore, r.Left, r.Top, r.Left, r.Bottom);
        e.Graphics.DrawLine(System.Drawing.Pens.DarkGray, r.Left + 1, r.Top, r.Right, r.Top);
        e.Graphics.DrawLine(_penFore, r.Left, r.Bottom - 1, r.Right, r.Bottom - 1);
    }

    /// <summary>
    /// Does nothing unless ErrorOccurred. Otherwise it draws ErrorMessage measured against the
    /// area's lower right, then covers the area with the half-transparent white brush.
    /// </summary>
    private void PaintErrorIfAny(Graphics args, Rectangle r)
    {
        if (!_errorOccurred)
        {
            return;
        }

        var s = ErrorMessage;

        Point p;

        p = new((int)(r.Width - _errorDrawable.StringWidth(args, s)) - 1,
                (int)(r.Y + r.Height - _errorDrawable.StringHeight(args, s)) - 1);

        _errorDrawable.Draw(args, p, s);

        args.FillRectangle(_errorFillBrush, r);
    }

    /// <summary>
    /// Draws a translucent box (alpha 88) in the item's BarColor over the min-max span. With the
    /// legend flag it prints High * 255 at the top edge and Low * 255 at the bottom edge, both
    /// rounded. Low 0.2 and High 0.8 give "51" and "204"; if the two labels overlap, the low one
    /// moves below the high one.
    /// </summary>
    private void PaintXValueAxis(Graphics d, BarGraphData<T> dynNumDataItem, Rectangle r, RangeD miniAccelRangeX, bool paintMinMaxVariation)
    {
        if (dynNumDataItem.MinMaxRange == null)
        {
            return;
        }

        using var pen = new Pen(ForeColor);
        using var fillBrush = new SolidBrush(Color.FromArgb(88, dynNumDataItem.BarColor));

        d.DrawRectangle(pen, r);
        d.FillRectangle(fillBrush, r);

        if (!paintMinMaxVariation)
        {
            return;
        }

        var minInt = (int)Math.Round(miniAccelRangeX.Low * 255);
        var strX = minInt.ToString(CultureInfo.CurrentCulture);
        var sizeX = d.MeasureString(strX, _legendStringFont);

        var maxInt = (int)Math.Round(miniAccelRangeX.High * 255);
        var strX2 = maxInt.ToString(CultureInfo.CurrentCulture);
        var sizeX2 = d.MeasureString(strX2, _legendStringFont);

        var rectX = new Rectangle();
        
        rectX = new(r.X + r.Width, (int)(r.Y - sizeX.Height / 2), (int)d.MeasureString(strX2, _legendStringFont).Width, (int)d.MeasureString(strX2, _legendStringFont).Height);

        var rectX2 = new Rectangle();
        
        rectX2 = new(r.X + r.Width, (int)(r.Y + r.Height - sizeX2.Height / 2), (int)d.MeasureString(strX, _legendStringFont).Width,
                     (int)d.MeasureString(strX, _legendStringFont).Height);

        if (rectX.IntersectsWith(rectX2))
        {
            rectX2 = new Rectangle(rectX.X, rectX.Y + rectX.Height, rectX2.Width, rectX2.Height);
        }

        d.DrawString(strX2, _legendStringFont, _legendStringBrush, new PointF(rectX.X, rectX.Y));

        // The low label is skipped when its rectangle lies wholly inside the high label's.
        if (!rectX.Contains(rectX2))
        {
            d.DrawString(strX, _legendStringFont, _legendStringBrush, new PointF(rectX2.X, rectX2.Y));
        }
    }

    /// <summary>
    /// Outlines the variation box and fills it with translucent blue (alpha 88); items without
    /// Variation draw nothing.
    /// </summary>
    private void PaintVariation(PaintEventArgs args, BarGraphData<T> dataItem, Rectangle rect)
    {
        var g = args.Graphics;

        if (dataItem.Variation == null)
        {
            return;
        }

        using var pen = new Pen(ForeColor);
        using var fillBrush = new SolidBrush(Color.FromArgb(88, Color.Blue));

        g.DrawRectangle(pen, rect);
        g.FillRectangle(fillBrush, rect);
    }

    /// <summary>
    /// ISimpleContainer requests are forwarded to the control's own invalidation and graphics
    /// creation.
    /// </summary>
    void ISimpleContainer.Invalidate() => Invalidate();

    void ISimpleContainer.Invalidate(Rectangle rect2) => Invalidate(rect2);

    Graphics ISimpleContainer.CreateGraphics() => CreateGraphics();

    #endregion

    #endregion
}
