/*
 * Shows order-tracking spectra in an embedded FftLineGraph and overlays vibration markers on them.
 * The constructor picks the road-speed or rpm domain, and that choice decides which reference
 * vibration UpdateVibrations selects. SetController and SetSettings must supply the controller and
 * settings before DisplayResults draws anything. DisplayResults takes each channel's spectrum for
 * the active domain, fills its gaps, scales it with the box calibration and passes it to the
 * graph. It then rebuilds the markers as ratios to the reference vibration. The X and Y ranges
 * forward to the graph, while the Z and page ranges are kept only in fields here.
 */
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls.FFTLineGraph;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Vibrations;

using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;

internal sealed class OrderTrackingView : ResultsControlBase
{
    /// <summary>
    /// Order unit used as the graph's X-axis unit; DisplayResults applies it again on every update.
    /// </summary>
    private readonly UnitBase m_Order = Velbebex.Automotive.DSP.Order.OrderBase.Instance;

    public OrderTrackingView(bool CalculateTacho)
    {
        InitializeComponent();

        m_GraphicsSpectrumOrderTracking.XAxisDisplayUnit = m_Order;

        // m_SpeedDomain starts false, so passing false returns early; nothing is lost because no
        // controller is set yet.
        SpeedDomain_Set(CalculateTacho);
        // Must follow InitializeComponent because it writes to the graph that InitializeComponent
        // creates.
        UpdateTitle();
    }

    #region Properties

    /// <summary>
    /// Maps to the graph's acceleration display range.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public override RangeD XAxisRange
    {
        get
        {
            return m_GraphicsSpectrumOrderTracking.CurrentAccelDisplayRange;
        }

        set
        {
            m_GraphicsSpectrumOrderTracking.CurrentAccelDisplayRange = value;
        }
    }

    /// <summary>
    /// Maps to the graph's microphone display range.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public override RangeD YAxisRange
    {
        get
        {
            return m_GraphicsSpectrumOrderTracking.CurrentMicDisplayRange;
        }

        set
        {
            m_GraphicsSpectrumOrderTracking.CurrentMicDisplayRange = value;
        }
    }

    /// <summary>
    /// Only stored here; nothing in this class reads it, and it defaults to 0..7.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public override RangeD ZAxisRange
    {
        get
        {
            return m_DefaultFrequencyRange;
        }

        set
        {
            m_DefaultFrequencyRange = value;
        }
    }

    /// <summary>
    /// Only stored here and, unlike ZAxisRange, it has no initial value.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public override RangeD PageRange
    {
        get
        {
            return m_DefaultPressureRange;
        }

        set
        {
            m_DefaultPressureRange = value;
        }
    }

    public override string ReportTitle
    {
        get
        {
            // The speed-domain flag picks the speed label, otherwise the rpm label; SectionName
            // returns the same strings.
            if (m_SpeedDomain)
            {
                return NoiseVibrationHarshness.Properties.Resources.HarmonicHistoryChartContainer_axisVibration_UnityLabel_Speed;
            }
            else
            {
                return NoiseVibrationHarshness.Properties.Resources.HarmonicHistoryChartContainer_axisVibration_UnityLabel_Rpm;
            }
        }
    }

    public override string SectionName
    {
        get
        {
            if (m_SpeedDomain)
            {
                return NoiseVibrationHarshness.Properties.Resources.HarmonicHistoryChartContainer_axisVibration_UnityLabel_Speed;
            }
            else
            {
                return NoiseVibrationHarshness.Properties.Resources.HarmonicHistoryChartContainer_axisVibration_UnityLabel_Rpm;
            }
        }
    }

    #endregion Properties

    private void SpeedDomain_Set(bool value)
    {
        // Skipping unchanged values avoids a needless rescan of the vibrations.
        if (m_SpeedDomain == value)
            return;

        m_SpeedDomain = value;
        // The reference vibration depends on the domain, so it is chosen again.
        UpdateVibrations();
    }
    #region Implementation of ResultsControlBase

    public override void Print(Graphics g, Rectangle bounds)
    {
        m_GraphicsSpectrumOrderTracking.Print(g, bounds);
    }

    public void SetController(VibrationController vibrations)
    {
        // Reselects the reference vibration from the new controller; until then DisplayResults
        // draws nothing.
        m_Vibrations = vibrations;

        UpdateVibrations();
    }

    public override void Reset2()
    {
        // Clears the graph before the base reset runs.
        m_GraphicsSpectrumOrderTracking.Reset();
        base.Reset2();
    }

    public override bool TryGetDisplayRange(out RangeD ranges)
    {
        ranges = m_GraphicsSpectrumOrderTracking.GetMaxMinAccelRange();

        // False when the graph reports no acceleration range.
        return ranges != null;
    }

    public override bool TryGetScaledRange(out RangeD ranges)
    {
        ranges = m_GraphicsSpectrumOrderTracking.GetMaxMinMicRange();
        return ranges != null;
    }

    public void SaveXml(System.Xml.XmlWriter xmlWriter)
    {
        m_GraphicsSpectrumOrderTracking.SaveXml(xmlWriter);
    }

    public void LoadFromXml(System.Xml.XmlNode node)
    {
        m_GraphicsSpectrumOrderTracking.LoadFromXml(node);
    }

    public void SetSettings(VibrationSettings settings)
    {
        // Only stored; the new settings take effect at the next DisplayResults.
        m_Settings = settings;
    }

    protected override void DisplayResults(VibrationAnalyserAllChannelResults results)
    {
        // m_Vibration stays null when no reference vibration matched, and then this update is
        // skipped entirely.
        if (results != null && m_Vibration != null && m_Vibrations != null && 
            m_Settings != null)
        {
            // Bound boxes are active only while a vehicle is selected.
            m_GraphicsSpectrumOrderTracking.ActivateBoundBoxes = !m_Vibrations.NoVehicleSelected;

            m_GraphicsSpectrumOrderTracking.XAxisDisplayUnit = m_Order;

            // Materialised once because the list is both indexed and searched again below.
            var resultsForDisplayMode = results.FftResultsForCurrentDisplayMode.ToList();

            for (int i = 0; i < resultsForDisplayMode.Count; ++i)
            {
                var result = resultsForDisplayMode[i];

                if (result != null)
                {
                    var signal = m_SpeedDomain ? result.NormalizedRoadSpeedDisplay : result.NormalizedRpmDisplay;
                    // Fills gaps in the signal by cosine interpolation before scaling.
                    signal = Velbebex.Automotive.SignalExtensions.FillSections(signal, Velbebex.Automotive.DSP.Resample.CosineResample.InterpolatePoint);
                    // Channel index is mapped to a hardware box index so that box's calibration
                    // value applies.
                    var boxIndex = VibrationAnalyserResultsHelpers.ConvertVibrationResultsChannelIndexToBoxIndex(
                        m_Settings, result.ChannelIndex);

                    double calibrationValue = m_Settings.NvhHardwareConfiguration.NvhBoxConfigurations[boxIndex].CalibrationValue;

                    signal = Velbebex.Automotive.DSP.UnitsConverter.Scale(result.UnitBase,
                        new Velbebex.Automotive.DSP.SoundPressureWeightings(), signal, calibrationValue);

                    m_GraphicsSpectrumOrderTracking.SetData(signal, result.ChannelIndex, result.UnitBase);
                    // Runs for each non-null channel, so the last one's X range is what the graph
                    // keeps.
                    m_GraphicsSpectrumOrderTracking.RangeX = ((Signal)signal).RangeX.Clone();
                }
            }

            // Markers are cleared before the early return, so an update with only null results
            // leaves no stale markers.
            m_GraphicsSpectrumOrderTracking.ClearBoundBoxMarkers();

            var fftResult = resultsForDisplayMode.FirstOrDefault(a => a != null);

            if (fftResult == null)
                return;

            // The reference value uses fixed arguments and the gear of the first non-null result;
            // a zero result skips the markers and so avoids dividing by zero.
            var calcValue = m_Vibration.Calculate(7f, 21f, fftResult.Gear);
            if (calcValue != 0)
            {
                foreach (var vibration in m_Vibrations.EnabledVibrations())
                {
                    // Wheel and propshaft vibrations are shown only in the speed domain, and all
                    // others only in the rpm domain.
                    if (vibration is PropshaftVibration2 ||
                        vibration is WheelVibration)
                    {
                        if (!m_SpeedDomain)
                            continue;
                    }
                    else
                    {
                        if (m_SpeedDomain)
                            continue;
                    }

                    var harmonic = vibration.Calculate(7f, 21f, fftResult.Gear);
                    // Places the marker at the harmonic's ratio to the reference; for example, 60
                    // over a reference of 20 puts it at order 3.
                    m_GraphicsSpectrumOrderTracking.CreateBoundBoxMarker(harmonic / calcValue,
                        vibration.Tag, vibration);
                }
            }
        }
    }

    private void UpdateVibrations()
    {
        // Cleared first so that a failed search leaves no match from an earlier domain.
        m_Vibration = null;

        if (m_Vibrations != null)
        {
            foreach (var vibration in m_Vibrations.AllVibrations())
            {
                // Speed domain takes a WheelVibration and rpm domain takes an
                // EngineOrderVibration; the first one with order 1 becomes the reference.
                if (m_SpeedDomain ?
                    !(vibration is WheelVibration) :
                    !(vibration is EngineOrderVibration))
                {
                    continue;
                }

                if (vibration.Order != 1)
                    continue;

                m_Vibration = vibration;
                break;
            }
        }
    }

    private void UpdateTitle()
    {
        // Text and Title both get the order-tracking caption.
        m_GraphicsSpectrumOrderTracking.Text = Resources.OrderSpectrumTrace_OrderTracking;
        m_GraphicsSpectrumOrderTracking.XAxisTitle = Resources.OrderSpectrumTrace_Order;
        m_GraphicsSpectrumOrderTracking.Title = Resources.OrderSpectrumTrace_OrderTracking;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Disposes the designer container when present, then defers to the base class.
            if (components != null)
                components.Dispose();
        }

        base.Dispose(disposing);
    }

    #endregion Implementation of ResultsControlBase

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.m_GraphicsSpectrumOrderTracking = new FftLineGraph(false);
        this.SuspendLayout();
        // 
        // m_GraphicsSpectrumOrderTracking
        // 
        this.m_GraphicsSpectrumOrderTracking.ActivateBoundBoxes = false;
        this.m_GraphicsSpectrumOrderTracking.AllowVirtualChannels = false;
        this.m_GraphicsSpectrumOrderTracking.AllowZooming = false;
        this.m_GraphicsSpectrumOrderTracking.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.m_GraphicsSpectrumOrderTracking.CurrentAccelDisplayRange = new RangeD(0, 26.9957f);
        this.m_GraphicsSpectrumOrderTracking.Dock = System.Windows.Forms.DockStyle.Fill;
        this.m_GraphicsSpectrumOrderTracking.DrawLine = true;
        this.m_GraphicsSpectrumOrderTracking.HarmonicTrailActive = true;
        this.m_GraphicsSpectrumOrderTracking.Location = new System.Drawing.Point(0, 0);
        this.m_GraphicsSpectrumOrderTracking.Name = "m_GraphicsSpectrumOrderTracking";
        this.m_GraphicsSpectrumOrderTracking.RangeX = new RangeD(0, 0);
        this.m_GraphicsSpectrumOrderTracking.Size = new System.Drawing.Size(400, 300);
        this.m_GraphicsSpectrumOrderTracking.TabIndex = 5;
        this.m_GraphicsSpectrumOrderTracking.UpdateAllowed = true;
        this.m_GraphicsSpectrumOrderTracking.YAxisTitle = null;
        // 
        // SpectralHistoryTraceOrderTracking
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.m_GraphicsSpectrumOrderTracking);
        this.Name = "SpectralHistoryTraceOrderTracking";
        this.Size = new System.Drawing.Size(400, 300);
        this.ResumeLayout(false);

    }

    #endregion Component Designer generated code

    private System.ComponentModel.IContainer components;
    private FftLineGraph m_GraphicsSpectrumOrderTracking;
    /// <summary>
    /// Supplies all and enabled vibrations and the vehicle-selection state.
    /// </summary>
    private VibrationController m_Vibrations;
    /// <summary>
    /// Reference vibration that marker values are divided by; null means nothing is displayed.
    /// </summary>
    private Vibration m_Vibration;
    /// <summary>
    /// True for road-speed normalisation, false for rpm.
    /// </summary>
    private bool m_SpeedDomain;
    private VibrationSettings m_Settings;
    private RangeD m_DefaultFrequencyRange = new RangeD(0, 7);
    private RangeD m_DefaultPressureRange;
}
