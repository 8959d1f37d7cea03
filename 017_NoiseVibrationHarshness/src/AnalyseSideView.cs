/*
 * Abstract base control for printable vibration-analysis views: it holds the axis ranges, report
 * title, page and print height, and exposes them again under the IVibrationChannel names, so
 * DisplayRange, ScaledRange, MinimumRange and MaximumRange read and write the X, Y and Z axis
 * ranges and the page range, and Label returns ReportTitle. Refresh2 raises a busy flag. Derived
 * classes supply CanRefresh, which the constructor hands to the busy form, and the section name,
 * result application, reset and request handling. The virtual channel hooks default to null or
 * false.
 */
using NoiseVibrationHarshness;
using NoiseVibrationHarshness.AnalyserUnit;
using static NoiseVibrationHarshness.VibrationAnalyser;
using Velbebex.Numerics;
using Velbebex.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

[TypeDescriptionProvider(typeof(AbstractControlDescriptionProvider<PrintableAnalysisControl, UserControl>))]
internal abstract partial class PrintableAnalysisControl : UserControl, IVibrationChannel, BrivaVik.IPrintable
{
  private FrequencyTrackerPanel context;
  protected PrintableAnalysisControl()
  {
    // Must run before the next line, because busyCalculatingForm is only created inside
    // InitializeComponent.
    InitializeComponent();
    busyCalculatingForm.SetUpTimer(CanRefresh);
  }

  /// <summary>
  /// X and Y start with both bounds NaN.
  /// </summary>
  private BrivaVik.Ranges.RangeD xAxisRange = new BrivaVik.Ranges.RangeD(double.NaN, double.NaN);
  private BrivaVik.Ranges.RangeD yAxisRange = new BrivaVik.Ranges.RangeD(double.NaN, double.NaN);
  /// <summary>
  /// Z starts with a NaN lower bound and a 0.0 upper bound.
  /// </summary>
  private BrivaVik.Ranges.RangeD zAxisRange = new BrivaVik.Ranges.RangeD(double.NaN, 0.0);
  /// <summary>
  /// Starts null, since RangeD is a reference type (the Try methods assign null to it).
  /// </summary>
  private BrivaVik.Ranges.RangeD pageRange;
  private string reportTitle = string.Empty;

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public FrequencyTrackerPanel Context
  {
    get { return context; }
    set { context = value; }
  }

  // the panel's ranges, as the IVibrationChannel names them: the displayed (acceleration) range, the scaled
  // (microphone) range, the frequency range and the page range
  public FrequencyTrackerPanel Unit { get => Context; set => Context = value; }

  /// <summary>
  /// Reads ReportTitle, so the channel label changes whenever the title is set.
  /// </summary>
  public string Label => ReportTitle;

  /// <summary>
  /// Setting this writes through the virtual XAxisRange, so any derived override runs too.
  /// </summary>
  public BrivaVik.Ranges.RangeD DisplayRange { get => XAxisRange; set => XAxisRange = value; }

  public BrivaVik.Ranges.RangeD ScaledRange { get => YAxisRange; set => YAxisRange = value; }

  public BrivaVik.Ranges.RangeD MinimumRange { get => ZAxisRange; set => ZAxisRange = value; }

  public BrivaVik.Ranges.RangeD MaximumRange { get => PageRange; set => PageRange = value; }

  #region User setting properties
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public virtual BrivaVik.Ranges.RangeD XAxisRange
  {
    get { return xAxisRange; }
    set { xAxisRange = value; }
  }

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public virtual BrivaVik.Ranges.RangeD YAxisRange
  {
    get { return yAxisRange; }
    set { yAxisRange = value; }
  }

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public virtual BrivaVik.Ranges.RangeD ZAxisRange
  {
    get { return zAxisRange; }
    set { zAxisRange = value; }
  }

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public virtual BrivaVik.Ranges.RangeD PageRange
  {
    get { return pageRange; }
    set { pageRange = value; }
  }

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public virtual string ReportTitle
  {
    get { return this.reportTitle; }
    set { reportTitle = value; }
  }

  /// <summary>
  /// Gets or sets the page.
  /// </summary>
  /// <value>The page.</value>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public int Page { get; set; }

  /// <summary>
  /// Gets or sets the height of the print.
  /// </summary>
  /// <value>The height of the print.</value>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public int PrintHeight { get; set; }

  private bool busy;

  /// <summary>
  /// Refresh2 only sets the flag to true; it is cleared only through SetBusy.
  /// </summary>
  protected bool IsBusy() { return busy; }

  protected void SetBusy(bool busy)
  {
    this.busy = busy;
  }

  #endregion User setting properties

  public void Refresh2()
  {
    SetBusy(true);
  }

  /// <summary>
  /// Returns null unless a derived class overrides it, so callers must handle a missing editor.
  /// </summary>
  public virtual ChannelEditorView CreateEditor(Control c)
  {
    return null;
  }

  public virtual ChannelSummaryView CreateSummary(Control c)
  {
    return null;
  }

  /// <summary>
  /// Returns false (0 == 1) with null limits; callers must check the result before using limits.
  /// </summary>
  public virtual bool GetDefaultLimits(out BrivaVik.Ranges.RangeD limits)
  {
    limits = null;
    return 0 == 1;
  }

  public virtual bool TryGetDisplayRange(out BrivaVik.Ranges.RangeD limits)
  {
    limits = null;
    return false;
  }

  public virtual bool TryGetScaledRange(out BrivaVik.Ranges.RangeD limits)
  {
    limits = null;
    return 0 == 1;
  }

  public virtual void Initialize()
  {
  }

  public virtual void Print(System.Drawing.Graphics g, Rectangle pageRectangle)
  {
  }

  protected void CloseBusyForm()
  {
    // Counterpart to the busy display started through Refresh2; derived classes call it once their
    // work ends.
    busyCalculatingForm.CloseForm();
  }

  protected override void Dispose(bool disposing)
  {
    // Managed components are disposed only on an explicit Dispose, not during finalization.
    if (disposing)
    {
      if (components != null)
      {
        components.Dispose();
      }
    }

    base.Dispose(disposing);
  }

  public abstract string SectionName { get; }
  /// <summary>
  /// Derived classes push corrected results for every channel into their display here.
  /// </summary>
  public abstract void ApplyResults(VibrationAnalyserAllChannelResults correctedResults, Request request);
  public abstract void Reset2();

  /// <summary>
  /// Returns whether the derived view accepted the selection, frequency limit and order flag for
  /// the request.
  /// </summary>
  public abstract bool TryApplyRequest(NumericRange<double> selection, float maxFrequency, bool psOrder, DataRequest request);

  /// <summary>
  /// The constructor passes this to the busy form's timer.
  /// </summary>
  protected abstract bool CanRefresh();
}
