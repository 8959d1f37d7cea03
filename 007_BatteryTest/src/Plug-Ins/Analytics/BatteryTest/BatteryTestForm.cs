/*
 * Hosts a battery test as a plug-in view: it picks up voltage and current signals from a capture
 * controller or from a loaded or imported file, runs a background analyser over them, and shows
 * the results as plotted channels with markers plus a grouped pass/warn/fail table. All inputs
 * live in one BatteryTestArgs instance, `_captureArgs`, which is bound to the option controls, so
 * editing them or the ambient temperature re-runs the analysis. Analysis results come back on a
 * worker-completion callback and are marshalled to the UI thread before anything is drawn. Setting
 * ActiveScope creates or drops the capture controller, and probe, option and unit-preference
 * changes feed back into reconnecting and re-analysing.
 */
namespace BatteryTest
{
  using BatteryTest.Analyser;
  using BatteryTest.Interfaces;
  using BatteryTest.Properties;
  using QuavoRix;
  using MelnoZa.Common;
  using MelnoZa.Common.License;
  using MelnoZa.Common.Options;
  using MelnoZa.Common.Saving;
  using MelnoZa.Common.Security;
  using ICSharpCode.SharpZipLib.GZip;
  using Velbebex.Common;
  using Velbebex.Common.Dal.DeviceProbes;
  using Velbebex.Devices;
  using Velbebex.Interfaces.DalDefinitions;
  using BrivaVik.Controls;
  using BrivaVik.Ranges;
  using BrivaVik.Signals;
  using BrivaVik.Units;
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Drawing;
  using System.IO;
  using System.Text;
  using System.Threading;
  using System.Windows.Forms;

  using ICommonOptions = MelnoZa.Common.Interfaces.ICommonOptions;

  public sealed partial class BatteryTestForm
    : HellCatPlugIn, ITestView, IBatteryTestPlugin
  {
    /// <summary>
    /// Tri-state flag shared by all instances: null until RequestManipulatorLibraries first runs,
    /// then true or false depending on whether the test-data library file exists next to the
    /// executable.
    /// </summary>
    private static bool? s_didLoad;
    /// <summary>
    /// Lazily filled by GetCachedIntSetting and kept for the rest of the process, so a later edit
    /// to the stored string is not seen.
    /// </summary>
    private static int? s_cachedIntSetting;
    private readonly ICommonOptions _icommon;
    /// <summary>
    /// Built by CreateOptions in the constructor. Its options sit at fixed indexes: 0 is the
    /// extended-drop bool and 1 is the minimum-span time.
    /// </summary>
    private OptionsForm _captureOptionsForm;
    /// <summary>
    /// Exists only while a licensed converter is assigned through ActiveScope. It is null
    /// otherwise, so every use checks for null first.
    /// </summary>
    private RealtimeCaptureController _captureManager;
    /// <summary>
    /// The analyser whose results are on screen now. This can differ from `_btAnalyser`, which is
    /// the most recently started one.
    /// </summary>
    private BatteryTestAnalyser _displayedAnalyser;
    /// <summary>
    /// Counter used only through Interlocked in GetNextUniqueUploadId.
    /// </summary>
    private int _uploadId;
    private BatteryTestAnalyser _btAnalyser;
    private BatteryTestArgs _captureArgs;
    /// <summary>
    /// Reset to FlagSettingTwo on start, construction and normal file loads, and set to
    /// FlagSettingOne only when a raw test-data file is imported.
    /// </summary>
    private IEnabled _loadedArgs;
    private IConverter _converter;

    internal BatteryTestForm(BatteryTestPlugInDescriptor descriptor, Property<IConverter> activeScope)
      : base(descriptor, activeScope)
    {
      // Options come from the global IoC container. ConnectAppEvents and OnOptionsChange read them
      // through this field.
      _icommon = Velbebex.SimpleIoC.Current.Resolve<ICommonOptions>();
      _loadedArgs = new FlagSettingTwo();

      // The designer controls must exist before any of the setup below touches them.
      InitializeComponent();

      this.Menu = this.CreateOptionsMenuItem();
      // Must run before `_captureOptionsForm.Options[0]` is read further down, because that form
      // is created here.
      this.CreateOptions();
      this.SetIntelligentProbes();

      // Starts in the idle state with no device open, so the start button stays disabled until the
      // capture controller reports otherwise.
      RunningChanged(false, false);

      // The three Y axes are indexed 0, 1 and 2 in the order they are added here. The channels
      // below pick their axis by these indexes: 0 for voltage traces, 1 for current traces and 2
      // for the auto-scaled extra set.
      _signalView.AxesY.Add(true, LeftRightAlignment.Left, SystemFonts.DefaultFont, Color.Blue, (ContentAlignment)ConstantData.GetInt(13));
      _signalView.AxesY.Add(true, LeftRightAlignment.Right, SystemFonts.DefaultFont, Color.Red, (ContentAlignment)ConstantData.GetInt(14));
      _signalView.AxesY.Add(false, LeftRightAlignment.Right, SystemFonts.DefaultFont, Color.Green, (ContentAlignment)ConstantData.GetInt(14));
      // ChannelCount has to be raised before the Channel indexer is used past the single channel
      // the designer created.
      _signalView.ChannelCount = ConstantData.GetInt(15);

      // Channels 0 and 1 stay hidden. GraphViewCheckStepper hangs its horizontal voltage and
      // current markers on them, so the markers share the voltage and current axes without drawing
      // a trace.
      _signalView.Channel[0].Pen.Color = Color.LightBlue;
      _signalView.Channel[0].AxisYIndex = 0;
      _signalView.Channel[0].Visible = false;
      _signalView.Channel[2].Pen.Color = Color.DarkBlue;
      _signalView.Channel[2].AxisYIndex = 0;
      _signalView.Channel[4].Pen.Color = Color.Blue;
      _signalView.Channel[4].AxisYIndex = 0;
      _signalView.Channel[1].Pen.Color = Color.Yellow;
      _signalView.Channel[1].AxisYIndex = 1;
      _signalView.Channel[1].Visible = false;
      _signalView.Channel[3].Pen.Color = Color.DarkRed;
      _signalView.Channel[3].AxisYIndex = 1;
      _signalView.Channel[ConstantData.GetInt(11)].Pen.Color = Color.Red;
      _signalView.Channel[ConstantData.GetInt(11)].AxisYIndex = 1;
      _signalView.Channel[ConstantData.GetInt(16)].Pen.Color = Color.Green;
      _signalView.Channel[ConstantData.GetInt(16)].AxisYIndex = 0;
      _signalView.Channel[ConstantData.GetInt(17)].Pen.Color = Color.DarkGreen;
      _signalView.Channel[ConstantData.GetInt(17)].AxisYIndex = 0;
      _signalView.Channel[ConstantData.GetInt(18)].Pen.Color = Color.Yellow;
      _signalView.Channel[ConstantData.GetInt(18)].AxisYIndex = 0;
      _signalView.Channel[ConstantData.GetInt(19)].Pen.Color = Color.DarkOrange;
      _signalView.Channel[ConstantData.GetInt(19)].AxisYIndex = 0;
      _signalView.Channel[ConstantData.GetInt(20)].Pen.Color = Color.Blue;
      _signalView.Channel[ConstantData.GetInt(20)].AxisYIndex = 2;
      _signalView.Channel[ConstantData.GetInt(20)].Visible = false;
      _signalView.Channel[ConstantData.GetInt(20)].AutoScaleY = true;
      _signalView.Channel[ConstantData.GetInt(21)].Pen.Color = Color.Red;
      _signalView.Channel[ConstantData.GetInt(21)].AxisYIndex = 2;
      _signalView.Channel[ConstantData.GetInt(21)].Visible = false;
      _signalView.Channel[ConstantData.GetInt(21)].AutoScaleY = true;
      _signalView.Channel[ConstantData.GetInt(22)].Pen.Color = Color.Green;
      _signalView.Channel[ConstantData.GetInt(22)].AxisYIndex = 2;
      _signalView.Channel[ConstantData.GetInt(22)].Visible = false;
      _signalView.Channel[ConstantData.GetInt(22)].AutoScaleY = true;
      _signalView.Channel[ConstantData.GetInt(23)].Pen.Color = Color.Green;
      _signalView.Channel[ConstantData.GetInt(23)].Visible = true;
      _signalView.Channel[ConstantData.GetInt(23)].AutoScaleY = true;
      _signalView.Channel[ConstantData.GetInt(24)].Pen.Color = Color.DarkGreen;
      _signalView.Channel[ConstantData.GetInt(24)].Visible = true;
      _signalView.Channel[ConstantData.GetInt(24)].AutoScaleY = true;

      // Mouse zooming is switched on here, after all channel setup. The designer leaves it off.
      _signalView.MouseMode = MouseModes.RectAndPoint;
      _signalView.MouseZooming = ScrollBars.Both;
      ClearResult();

      _captureArgs = BatteryTestArgs.Default;
      // Copies the stored extended-drop option (default false) into the fresh default arguments.
      _captureArgs.ExtendedDrop = (bool)_captureOptionsForm.Options[0].Value;

      _batteryChemComboBox.Items.AddRange(BatteryFixtures.GetBatteries().ToArray());
      _ratingUnitComboBox.Items.AddRange(BatteryFixtures.GetRatingUnits().ToArray());

      _systemVoltageComboBox.Items.Add(SystemVoltage.TwelveVolt);
      _systemVoltageComboBox.Items.Add(SystemVoltage.TwentyFourVolt);

      // Converts the stored temperature to the user's preferred unit before the args are bound.
      // The numeric control is then filled from the converted value.
      UpdateAmbientTempLocals();
      _captureArgBindingSource.DataSource = _captureArgs;
      UpdateAmbientTempNumControlFromBatteryTestArgs();

      // Subscribed only after DataSource is set, so the initial binding does not start an
      // analysis.
      _captureArgBindingSource.CurrentItemChanged += OnBatteryArgsChanged;
      RequestManipulatorLibraries();
      ConnectAppEvents();
      // Lets OnDisposed remove the temperature-unit handler registered by ConnectAppEvents.
      Disposed += OnDisposed;
    }

    public override Control Control { get { return this; } }

    public override bool ImportSupported { get { return true; } }

    public override bool ActiveScopePropertySupported { get { return true; } }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public override IConverter ActiveScope
    {
      // Detaches from any previous converter and stops and drops its capture controller before
      // taking the new value. A null value therefore leaves the form with no controller. A
      // converter whose license state lacks the required flag is treated the same as null.
      set
      {
        if (_converter != null)
        {
          _converter.Disconnected -= this.OnDisconnected;
        }
        if (_captureManager != null)
        {
          if (_captureManager.IsRunning())
          {
            _captureManager.StopCaptureIfRunning();
          }
          _captureManager = null;
        }
        if (value != null
            && Licensing.GetLicenseStateAndPromptForKeyIfRequired(this, value,
              LicensePlugInNames.BatteryTest,
                FeaturesLookup.GetInstance()).
                  HasFlag((LicenseState)ConstantData.GetInt(26)) == false)
        {
          value = null;
        }
        _converter = value;
        if (_converter == null) { return; }

        // Disconnection routes back into this setter with null (see OnDisconnected), which tears
        // the controller down again.
        _converter.Disconnected += new EventHandler(this.OnDisconnected);

        _captureManager = new(this, _converter);
        // A fresh controller is created for each converter assignment and connected right away.
        _captureManager.ConnectCapture();
      }
    }

    public override bool PrintingSupported { get { return true; } }

    public override bool HasCapturedData
    {
      get
      {
        // True only after an analysis has been started and the args it holds carry a voltage
        // signal. The print document depends on this.
        if (_captureArgs != null && _btAnalyser != null)
        {
          return _btAnalyser.Args.BatteryVoltage != null;
        }
        return false;
      }
    }

    public override HellCatPrintDocument PrintDocument { get { return CreatePrintDocument(); } }

    public override bool HasCopyData { get { return false; } }

    public override bool LoadAndSaveSupported { get { return true; } }

    public override bool CopyToClipboardSupported { get { return true; } }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public IFileSavable FileSavable { get; set; }

    internal static int GetCachedIntSetting()
    {
      // Parses the trimmed stored string and falls back to a constant when it is missing or not an
      // integer. For example, " 5 " gives 5 and "abc" gives the fallback. The result is cached in
      // the static field.
      if (s_cachedIntSetting == null)
      {
        string s = AppResources.GetString(Strings.Reg_PreheatMaxRetries, false, false);
        if (s == null || int.TryParse(s.Trim(), out int p) == false)
        {
          p = ConstantData.GetInt(27);
        }
        s_cachedIntSetting = p;
      }
      return s_cachedIntSetting.Value;
    }

    /// <summary>
    /// Empties the plot and the result table, including every group's item list, then resets zoom
    /// and Y ranges through ClearMarkers.
    /// </summary>
    public void ClearResult()
    {
      _signalView.Clear();
      _textView.Items.Clear();
      foreach (ListViewGroup group in _textView.Groups)
        group.Items.Clear();
      ClearMarkers();
    }

    public void RunningChanged(bool running, bool deviceOpen)
    {
      // OnClickCaptureStart tells start from stop by comparing the button text with these same two
      // resource strings, so they must stay in step.
      _startStopButton.Text = running ? Resources.ResourceText057() : Resources.ResourceText053();
      _startStopButton.Enabled = deviceOpen;
      // Resend is enabled in every state. OnClickCaptureStart later narrows it to running
      // captures.
      _resendButton.Enabled = true;
    }

    /// <summary>
    /// Called when a capture finishes. It timestamps the args, copies the controller's primary,
    /// secondary and extra signals into them, and starts the background analysis on them.
    /// </summary>
    public void CaptureComplete()
    {
      _captureArgs.CaptureTime = DateTime.Now;
      _captureArgs.BatteryVoltage = _captureManager.GetPrimarySignal();
      _captureArgs.BatteryCurrent = _captureManager.GetSecondarySignal();
      _captureArgs.ExtraVoltage = _captureManager.GetExtraSignals();
      StartAnalysis();
    }

    /// <summary>
    /// Atomic increment, so concurrent callers get distinct values. The first call returns 1.
    /// </summary>
    public int GetNextUniqueUploadId() { return Interlocked.Increment(ref _uploadId); }

    public new void OnMessage(object sender, MessageEventArgs args)
    {
      base.OnMessage(sender, args);
    }

    public void SetRealtimeValues(string captionChannelA,
                                  string captionChannelB)
    {
      // A null or empty caption leaves the label's previous text in place.
      if (string.IsNullOrEmpty(captionChannelA) == false)
      {
        _voltageLabel.Text = captionChannelA;
      }
      if (string.IsNullOrEmpty(captionChannelB) == false)
      {
        _currentLabel.Text = captionChannelB;
      }
    }

    public void UpdateSignalView(Signal1 batteryVoltage,
                                 Signal1 batteryCurrent,
                                 Signal1[] extraVoltage)
    {
      // Live preview while capturing. Each non-null signal replaces its channel. A null signal
      // leaves the channel showing what it had before.
      if (batteryVoltage != null)
      {
        _signalView.Channel[2].Signal = batteryVoltage;

        // A voltage trace whose Y spread is below the threshold gets a fixed range, from a
        // constant floor up to its high value plus a margin. This keeps a nearly flat trace from
        // being stretched across the full height. Wider traces are auto-scaled.
        if (batteryVoltage.RangeY.Length < ConstantData.GetDouble(10))
        {
          _signalView.Channel[2].AutoScaleY = false;
          _signalView.Channel[2].RangeY = new RangeD(ConstantData.GetDouble(16), batteryVoltage.RangeY.High + ConstantData.GetDouble(14));
        }
        else
        {
          _signalView.Channel[2].AutoScaleY = true;
          _signalView.Channel[2].AutoScale = true;
        }

        // X auto-scaling is turned back on once the signal's length equals its data array length,
        // meaning the buffer is full.
        if (_signalView.AutoScaleX == false
            && batteryVoltage.Length == batteryVoltage.Data.Length)
        {
          _signalView.AutoScaleX = true;
        }
      }

      if (batteryCurrent != null)
      {
        _signalView.Channel[3].Signal = batteryCurrent;

        // Same rule for current. The fixed range's top is the larger of the signal's high value
        // plus a margin and the threshold itself, so a small current still gets at least the
        // threshold's height.
        if (batteryCurrent.RangeY.Length < ConstantData.GetDouble(17))
        {
          _signalView.Channel[3].AutoScaleY = false;
          _signalView.Channel[3].RangeY = new RangeD(ConstantData.GetDouble(1),
                             Math.Max(batteryCurrent.RangeY.High + ConstantData.GetDouble(2), ConstantData.GetDouble(17)));
        }
        else
        {
          _signalView.Channel[3].AutoScaleY = true;
          _signalView.Channel[3].AutoScale = true;
        }
      }

      // Extra voltages are drawn only when exactly two entries are supplied. A null entry leaves
      // its channel unchanged.
      if (extraVoltage != null && extraVoltage.Length == 2)
      {
        if (extraVoltage[0] != null)
        {
          _signalView.Channel[ConstantData.GetInt(17)].Signal = extraVoltage[0];
        }
        if (extraVoltage[1] != null)
        {
          _signalView.Channel[ConstantData.GetInt(19)].Signal = extraVoltage[1];
        }
      }
    }

    /// <summary>
    /// Clears only the raw voltage, current and extra-voltage channels. Filtered traces and markers
    /// stay as they are.
    /// </summary>
    public void ClearSignalView()
    {
      _signalView.Channel[2].Signal = null;
      _signalView.Channel[3].Signal = null;
      _signalView.Channel[ConstantData.GetInt(17)].Signal = null;
      _signalView.Channel[ConstantData.GetInt(19)].Signal = null;
    }

    public override void LoadFromBinaryReader(BinaryReader br,
      Version fileVersion, AppendedFileDataReader appendedFileDataReader, string filename,
      LoadingProgressWindowsRequirements loadingProgressWindowsRequirements)
    {
      // Resets the import flag before delegating, so a normal file load never carries the
      // raw-import flag.
      _loadedArgs = new FlagSettingTwo();

      LoadFromBinaryReader(br);
    }

    /// <summary>
    /// Minimum and Maximum are first widened to the full decimal range so that assigning Value
    /// cannot fall outside the bounds left over from the other unit. The real bounds for the chosen
    /// unit are applied afterwards. The Fahrenheit bounds are converted from the same Celsius
    /// constants used elsewhere.
    /// </summary>
    public void UpdateAmbientTempNumControlFromBatteryTestArgs()
    {
      bool isFahrenheitUnitPreferred = TemperatureUnitUserPreference.GetFahrenheitSelectedAsPreferredUnitInPreferences();
      _ambientTemperatureNumeric.Minimum = decimal.MinValue;
      _ambientTemperatureNumeric.Maximum = decimal.MaxValue;
      if (isFahrenheitUnitPreferred)
      {
        _ambientTemperatureNumeric.SetSuffix(StaticUnits.TemperatureF.Symbol);
        _ambientTemperatureNumeric.Value = (decimal)_captureArgs.CurrentTemperatureInDegreesFahrenheit;
        _ambientTemperatureNumeric.Minimum = new decimal(UnitConversion.ConvertCelsiusToFahrenheit(ConstantData.GetDouble(18)));
        _ambientTemperatureNumeric.Maximum = new decimal(UnitConversion.ConvertCelsiusToFahrenheit(ConstantData.GetDouble(19)));
      }
      else
      {
        _ambientTemperatureNumeric.SetSuffix(StaticUnits.Temperature.Symbol);
        _ambientTemperatureNumeric.Value = (decimal)_captureArgs.CurrentTemperatureInDegreesCelsius;
        _ambientTemperatureNumeric.Minimum = new decimal(ConstantData.GetInt(28));
        _ambientTemperatureNumeric.Maximum = new decimal(ConstantData.GetInt(9));
      }
    }

    /// <summary>
    /// Shared by file loading and raw import. It stops any running capture, replaces the args with
    /// the loaded ones, converts their temperature to the preferred unit, rebinds the controls and
    /// clears old results. The order matches the constructor.
    /// </summary>
    public void LoadFromBinaryReader(BinaryReader reader)
    {
      if (_captureManager != null)
      {
        _captureManager.StopCaptureIfRunning();
      }

      _captureArgs = FileSavingAndLoading.Load(reader);

      UpdateAmbientTempLocals();

      _captureArgBindingSource.DataSource = _captureArgs;

      UpdateAmbientTempNumControlFromBatteryTestArgs();

      ClearResult();

      _resendButton.Enabled = true;
    }

    /// <summary>
    /// Any running capture is stopped first so the args are not changed while being written.
    /// </summary>
    public override SavePdDataFileResult SaveToBinaryWriter(BinaryWriter writer, Dictionary<string, byte[]> filesToEmbed)
    {
      if (_captureManager != null)
      {
        _captureManager.StopCaptureIfRunning();
      }

      FileSavingAndLoading.Save(writer, _captureArgs);
      return default;
    }

    /// <summary>
    /// Produces plain text per group: the header surrounded by blank lines, then one line per row
    /// with each sub-item followed by two spaces.
    /// </summary>
    public override void CopyToClipboard()
    {
      StringBuilder sb = new StringBuilder();
      foreach (ListViewGroup p in _textView.Groups)
      {
        sb.AppendLine(Environment.NewLine + p.Header + Environment.NewLine);

        foreach (ListViewItem item in p.Items)
        {
          foreach (ListViewItem.ListViewSubItem subitem in item.SubItems)
          {
            sb.Append(subitem.Text + "  ");
          }
          sb.Append(Environment.NewLine);
        }
      }
      Clipboard.Clear();
      Clipboard.SetText(sb.ToString());
    }

    public override void LoadingComplete(CommandLineParser commandLineParser, AppendedFileDataReader appendedFileDataReader)
    {
    }

    public override RawFileSupport ImportRawFileData(string filename)
    {
      // Only an explicit false from the library check refuses the file.
      // RequestManipulatorLibraries runs in every constructor, so the flag is already set by the
      // time this is called.
      if (s_didLoad == false)
      {
        return RawFileSupport.Unsupported;
      }

      // Only files ending in the test-data extension are decompressed and loaded. The filename is
      // lower-cased for the comparison.
      if (filename.ToLowerInvariant().EndsWith(Strings.TestDataFileExt))
      {
        ImportRawFile(filename);

        return default;
      }

      return default;
    }

    public override string GetIntelligentProbeErrorMessage(IDeviceProbeStatus[] channelProbeStatuses, string descriptorTitle, IConverter converter)
    {
      string error = base.GetIntelligentProbeErrorMessage(channelProbeStatuses, descriptorTitle, converter);
      // An empty or whitespace error means the connected probes are acceptable. Collection is
      // stopped and the capture is connected again for the new probe set.
      if (string.IsNullOrWhiteSpace(error))
      {
        StopCollectingAsConnectedProbesHaveChanged();
        _captureManager?.ConnectCapture();
      }

      return error;
    }

    protected override void OnOptionsChange(EventArgs args)
    {
      ICommonOptions options = _icommon;
      if (options != null)
      {
        // Writes the combo box's system voltage into the shared options, using twelve volts when
        // nothing valid is selected, then schedules a re-analysis.
        if (options.Contains(Strings.IniFile_Voltage))
        {
          SystemVoltage systemVoltage =
            _systemVoltageComboBox.SelectedItem is SystemVoltage sv
            ? sv
            : SystemVoltage.TwelveVolt;
          options.Option(Strings.IniFile_Voltage).Value = systemVoltage;
        }
      }
      UpdateControlState();
    }

    /// <summary>
    /// These ITestView members return the control's Left, Top, Width and Height.
    /// </summary>
    int ITestView.StepIndex { get { return Left; } }

    int ITestView.StepCount { get { return Top; } }

    int ITestView.CycleIndex { get { return Width; } }

    int ITestView.CycleCount { get { return Height; } }

    #region Methods

    private static void RequestManipulatorLibraries()
    {
      // Checked once per process. A missing executable directory counts as not available.
      if (s_didLoad == null)
      {
        string installFolder = Path.GetDirectoryName(Application.ExecutablePath);
        if (installFolder == null)
        {
          s_didLoad = false;
        }
        else
        {
          string fileName = Path.Combine(installFolder, Strings.TestDataDll);
          s_didLoad = File.Exists(fileName);
        }
      }
    }

    /// <summary>
    /// Maps a result section to the index of its group in `_textView.Groups`, following the order
    /// in which the designer adds the four groups. Any other section gives -1.
    /// </summary>
    private static int Convert(ResultSection value)
    {
      switch (value)
      {
        case ResultSection.Battery: return 0;
        case ResultSection.Motor: return 1;
        case ResultSection.Charging: return 2;
        case ResultSection.ExtendedDrop: return 3;
        default: return -1;
      }
    }

    /// <summary>
    /// Maps a test result to an index in the list view's small image list. Any value other than the
    /// three listed maps to the same index as Fail.
    /// </summary>
    private static int Convert(TestResult value)
    {
      switch (value)
      {
        case TestResult.Pass: return 0;
        case TestResult.Warn: return 2;
        case TestResult.Fail: return 1;
        default: return 1;
      }
    }

    private void OnDisconnected(object? sender, EventArgs e)
    {
      // Goes through the ActiveScope setter so the event handler is removed and the capture
      // controller is dropped.
      this.ActiveScope = null;
    }

    private void UpdateAmbientTempLocals()
    {
      bool isFahrenheitSelected = TemperatureUnitUserPreference.GetFahrenheitSelectedAsPreferredUnitInPreferences();
      // Converts the args' stored current temperature to the unit chosen in the user preferences.
      _captureArgs.ChangeUnitsOfCurrentTemperature(isFahrenheitSelected);
    }

    void OnDisposed(object? sender, EventArgs e)
    {
      Disposed -= OnDisposed;
      DisconnectAppEvents();
    }

    private void ConnectAppEvents()
    {
      ICommonOptions options = _icommon;
      if (options != null)
      {
        UnitOption temperatureUO = null;
        // The handler is attached only if the temperature-unit option exists. DisconnectAppEvents
        // looks up the same option to detach it.
        if (options.TryGetOption<UnitOption>(Strings.IniFile_TemperatureUnit, out temperatureUO))
        {
          temperatureUO.Changed += new EventHandler(this.OnTemporaryUnitsPreferenceChanged);
        }
      }
    }

    private void DisconnectAppEvents()
    {
      ICommonOptions options = _icommon;
      if (options != null)
      {
        UnitOption lengthUO = null;
        if (options.TryGetOption<UnitOption>(Strings.IniFile_TemperatureUnit, out lengthUO))
        {
          lengthUO.Changed -= new EventHandler(this.OnTemporaryUnitsPreferenceChanged);
        }
      }
    }

    private void OnTemporaryUnitsPreferenceChanged(object? sender, EventArgs e)
    {
      // After a unit switch, the args are converted first and the control is refreshed second, so
      // the control shows the converted value.
      UpdateAmbientTempLocals();
      UpdateAmbientTempNumControlFromBatteryTestArgs();
    }

    private void SetIntelligentProbes()
    {
      // Limits the allowed intelligent probes to a single probe type, passed in the second slot.
      // Every other slot is null.
      AllowedIntelligentProbes = new AllowedIntelligentProbes(null,
                                                              new SingleItemList<VelbebexConnectProbe>((VelbebexConnectProbe)ConstantData.GetInt(4)),
                                                              null,
                                                              null,
                                                              null,
                                                              null,
                                                              null,
                                                              null);
    }

    private void AnalyseCurrentArgs()
    {
      // Re-runs the analysis only when both voltage and current are present. RefreshAnalysis, by
      // contrast, accepts either one.
      if (_captureArgBindingSource.Current is BatteryTestArgs args)
      {
        if (args.BatteryVoltage != null && args.BatteryCurrent != null)
        {
          StartAnalysis();
        }
      }
    }

    private void OnBatteryArgsChanged(object? sender, EventArgs e)
    {
      AnalyseCurrentArgs();
    }

    private void OnBatteryTempChanged(object? sender, EventArgs e)
    {
      // Only a real difference from the stored temperature triggers an update. Values the code
      // itself pushes into the control, which already match the args, therefore do not start
      // another analysis.
      if (_captureArgs != null && _ambientTemperatureNumeric.Value != new decimal(_captureArgs.CurrentTemperature))
      {
        _captureArgs.CurrentTemperature = (double)_ambientTemperatureNumeric.Value;
        AnalyseCurrentArgs();
      }
    }

    private void UpdateControlState()
    {
      // Queued with BeginInvoke so the refresh runs after the current event finishes. Before the
      // window handle exists nothing is scheduled.
      if (IsHandleCreated)
      {
        BeginInvoke(new MethodInvoker(RefreshAnalysis));
      }
    }

    private void RefreshAnalysis()
    {
      _captureManager?.ConnectCapture();

      // Lets pending UI messages run after reconnecting and before the analysis starts.
      Application.DoEvents();

      if (_captureArgBindingSource.Current is BatteryTestArgs args)
      {
        if (args.BatteryVoltage != null || args.BatteryCurrent != null)
        {
          StartAnalysis();
        }
      }
    }

    private void StartAnalysis()
    {
      // The form is disabled before the busy check. If an analysis is already running, the method
      // returns with the form still disabled, and that earlier run's completion handler enables it
      // again.
      Enabled = false;

      if (_btAnalyser != null && _btAnalyser.IsBusy)
      {
        return;
      }

      OnMessage(this, new MessageEventArgs(Resources.ResourceText069()));

      // Each run gets a new analyser with its own completion subscription. The analyser receives
      // `_captureArgs` itself as its argument.
      _btAnalyser = new BatteryTestAnalyser();
      _btAnalyser.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.OnAnalysisComplete);
      _btAnalyser.RunWorkerAsync(_captureArgs);
    }

    private void OnAnalysisComplete(object? sender, RunWorkerCompletedEventArgs e)
    {
      // Runs itself again on the UI thread when called from the worker, so all later steps touch
      // controls only on that thread.
      if (InvokeRequired)
      {
        Invoke(new MethodInvoker(() => OnAnalysisComplete(sender, e)));
        return;
      }

      Invoke(new MethodInvoker(() => Enabled = true));

      // The form is re-enabled before this check, so a cancelled run does not leave it disabled.
      if (e.Cancelled == true) { return; }

      string messageBoxError = String.Empty;

      // A worker exception still draws the raw voltage and current, with no filtered traces,
      // before the error box is shown.
      if (e.Error != null)
      {
        Tracer.WriteExceptionAsInfo(e.Error, true);
        OnMessage(this, new MessageEventArgs(Resources.ResourceText074()));
        messageBoxError = Resources.ResourceText019();
        GraphViewPostChecker(_captureArgs.BatterySystemVoltage, _captureArgs.BatteryVoltage, null, _captureArgs.BatteryCurrent, null);
        System.Windows.Forms.MessageBox.Show(this, messageBoxError, Resources.ResourceText074());
        return;
      }

      BatteryTestAnalyser analyser = e.Result as BatteryTestAnalyser;
      if (analyser != null && analyser.Errors.Count > 0)
      {
        Tracer.WriteExceptionAsInfo(e.Error, true);

        OnMessage(this, new MessageEventArgs(Resources.ResourceText074()));
        // Builds one message from the analyser's errors. Each user error adds a general line plus
        // lines for the specific types it matches. The first non-user error replaces the whole
        // text with a generic message and stops the loop.
        foreach (Exception x in analyser.Errors)
        {
          if (x is UserException)
          {
            messageBoxError = messageBoxError + Resources.ResourceText010() + Environment.NewLine;

            if (x is VoltageNullException)
            {
              messageBoxError = messageBoxError + Resources.ResourceText007();
            }
            if (x is CurrentNullException)
            {
              messageBoxError = messageBoxError + Resources.ResourceText006();
            }
            if (x is CheckConnectionsException)
            {
              messageBoxError = messageBoxError + Resources.ResourceText009() + Environment.NewLine;
            }
            if (x is NotEnoughDataException)
            {
              messageBoxError = messageBoxError + Resources.ResourceText008() + Environment.NewLine;
            }
            if (x is NoCrankingTimesException)
            {
              messageBoxError = messageBoxError + Resources.ResourceText005() + Environment.NewLine;
            }
          }
          else
          {
            messageBoxError = Resources.ResourceText019();
            break;
          }
        }
        System.Windows.Forms.MessageBox.Show(this, messageBoxError, Resources.ResourceText074());
      }

      Tracer.WriteInfo(EmbeddedStrings.GetString(4650), "", true, false, EmbeddedStrings.GetString(4640), EmbeddedStrings.GetString(4549), ConstantData.GetInt(29));
      OnMessage(this, new MessageEventArgs(Resources.ResourceText075()));

      // Results are shown even after reported analyser errors, provided the worker returned an
      // analyser.
      if (analyser != null)
      {
        RefreshPassFail(analyser);
      }
    }

    private void RefreshPassFail(BatteryTestAnalyser analyser)
    {
      ArgumentNullException.ThrowIfNull(analyser);
      if (InvokeRequired)
      {
        Invoke(new MethodInvoker(() => RefreshPassFail(analyser)));
        return;
      }

      // Redraws from scratch in a fixed order: clear, main and filtered traces, extra voltages,
      // markers, then one table row per step in the analyser's display order.
      ClearResult();
      _displayedAnalyser = analyser;
      GraphViewPostChecker(_displayedAnalyser.Args.BatterySystemVoltage,
                           _displayedAnalyser.Signals.BatteryVoltage,
                           _displayedAnalyser.Signals.BatteryVoltageLP,
                           _displayedAnalyser.Signals.BatteryCurrent,
                           _displayedAnalyser.Signals.BatteryCurrentLP);
      ShowExtraVoltages();
      GraphViewCheckStepper();
      foreach (IProcessingStep step in _displayedAnalyser.DisplayOrder)
      {
        GridViewerPostChecker(step);
      }
    }

    private void GridViewerPostChecker(IProcessingStep step)
    {
      IStepDetails details = step as IStepDetails;
      if (details == null)
      {
        return;
      }

      // A step that reports an error keeps the last image index and shows only its description.
      // Other steps start with no image (-1) and take their image, comment and value from
      // whichever optional interfaces they implement.
      int imageIndex = 3;
      int section = Convert(details.Section);
      string description = details.Description;
      string info = String.Empty;
      string comment = String.Empty;

      if (details.Error == false)
      {
        imageIndex = -1;
        if (step is IResultProvider resultProvider)
        {
          imageIndex = Convert(resultProvider.Result);
        }
        if (step is ICommentedStep commentedStep)
        {
          comment = commentedStep.Comment;
        }
        info = details.StringValue;
      }

      // The row is placed in the group chosen by the step's section.
      _textView.Items.Add(new ListViewItem(new string[] { description, info, comment }, imageIndex, _textView.Groups[section]));
    }

    private void ShowExtraVoltages()
    {
      // Both the raw and the filtered extra-voltage arrays must be non-empty. The first pair is
      // always drawn, and a second pair only when either array has more than one entry.
      if (_displayedAnalyser.ExtraVoltages.ExtraVoltageLP == null
          || _displayedAnalyser.ExtraVoltages.ExtraVoltage == null
          || _displayedAnalyser.ExtraVoltages.ExtraVoltage.Length == 0
          || _displayedAnalyser.ExtraVoltages.ExtraVoltageLP.Length == 0)
      {
        return;
      }

      _signalView.Channel[ConstantData.GetInt(16)].Signal = _displayedAnalyser.ExtraVoltages.ExtraVoltageLP[0];
      _signalView.Channel[ConstantData.GetInt(17)].Signal = _displayedAnalyser.ExtraVoltages.ExtraVoltage[0];
      if (_displayedAnalyser.ExtraVoltages.ExtraVoltage.Length > 1 || _displayedAnalyser.ExtraVoltages.ExtraVoltageLP.Length > 1)
      {
        _signalView.Channel[ConstantData.GetInt(18)].Signal = _displayedAnalyser.ExtraVoltages.ExtraVoltageLP[1];
        _signalView.Channel[ConstantData.GetInt(19)].Signal = _displayedAnalyser.ExtraVoltages.ExtraVoltage[1];
      }
    }

    private void GraphViewCheckStepper()
    {
      // Horizontal markers: voltage levels go on hidden channel 0 (voltage axis) and current
      // levels on hidden channel 1 (current axis). Each is added only when its value has no error.
      // The charging current is scaled by a constant, and one fixed line is always added on the
      // current axis.
      if (_displayedAnalyser.InitialVoltage.Error == false)
      {
        _signalView.Channel[0].Marker.Add(new HorizontalLine(_displayedAnalyser.InitialVoltage.Value));
      }
      if (_displayedAnalyser.LowestVoltage.Error == false)
      {
        _signalView.Channel[0].Marker.Add(new HorizontalLine(_displayedAnalyser.LowestVoltage.Value));
      }
      if (_displayedAnalyser.ChargingVoltage.Error == false)
      {
        _signalView.Channel[0].Marker.Add(new HorizontalLine(_displayedAnalyser.ChargingVoltage.Value));
      }
      if (_displayedAnalyser.ChargingCurrent.Error == false)
      {
        _signalView.Channel[1].Marker.Add(new HorizontalLine(ConstantData.GetDouble(16) * _displayedAnalyser.ChargingCurrent.Value));
      }
      if (_displayedAnalyser.MaximumCurrent.Error == false)
      {
        _signalView.Channel[1].Marker.Add(new HorizontalLine(_displayedAnalyser.MaximumCurrent.Value));
      }

      _signalView.Channel[1].Marker.Add(new HorizontalLine(ConstantData.GetDouble(8)));

      // Vertical markers span the whole view: cranking start and stop when known, plus one line
      // for each time in the TDC array.
      if (_displayedAnalyser.CrankingTimes.Start != null)
      {
        _signalView.Marker.Add(new VerticalLine(_displayedAnalyser.CrankingTimes.Start.Value));
      }
      if (_displayedAnalyser.CrankingTimes.Stop != null)
      {
        _signalView.Marker.Add(new VerticalLine(_displayedAnalyser.CrankingTimes.Stop.Value));
      }

      if (_displayedAnalyser.CapacityPete.TDC != null)
      {
        double[] markerLocalLeftOvers = _displayedAnalyser.CapacityPete.TDC;

        for (int j = 0; j < markerLocalLeftOvers.Length; j++)
        {
          double df = markerLocalLeftOvers[j];
          _signalView.Marker.Add(new VerticalLine(df));
        }
      }
    }

    private void GraphViewPostChecker(SystemVoltage systemVoltage,
                                      Signal batteryVoltage,
                                      Signal batteryVoltageLP,
                                      Signal batteryCurrent,
                                      Signal batteryCurrentLP)
    {
      // Re-invokes itself on the UI thread when called from the worker.
      if (InvokeRequired)
      {
        Invoke(new MethodInvoker(() => GraphViewPostChecker(systemVoltage, batteryVoltage, batteryCurrent, batteryVoltageLP, batteryCurrentLP)));
        return;
      }

      if (batteryVoltage != null)
      {
        _signalView.Channel[2].Signal = batteryVoltage;
      }
      if (batteryVoltageLP != null)
      {
        _signalView.Channel[4].Signal = batteryVoltageLP;
        // The voltage Y range runs from the filtered signal's low value up to whichever is larger:
        // a constant times the system-voltage enum's integer value, or the filtered high value
        // times a constant. ClearMarkers restores the same range.
        _signalView.Channel[2].RangeY = new RangeD(batteryVoltageLP.RangeY.Low, Math.Max(ConstantData.GetDouble(20) * (int)systemVoltage, batteryVoltageLP.RangeY.High * ConstantData.GetDouble(21)));
      }
      if (batteryCurrent != null)
      {
        _signalView.Channel[3].Signal = batteryCurrent;
      }
      if (batteryCurrentLP != null)
      {
        _signalView.Channel[ConstantData.GetInt(11)].Signal = batteryCurrentLP;
        // The current Y range is widened on both sides. The low end is the smaller of a
        // scaled-and-offset filtered low and a fixed floor. The high end is the larger of a fixed
        // ceiling and the scaled filtered high.
        _signalView.Channel[3].RangeY = new RangeD(Math.Min(batteryCurrentLP.RangeY.Low * ConstantData.GetDouble(21) - ConstantData.GetDouble(22), ConstantData.GetDouble(23)), Math.Max(ConstantData.GetDouble(24), batteryCurrentLP.RangeY.High * ConstantData.GetDouble(25)));
      }
    }

    private void CreateOptions()
    {
      // The order here defines the option indexes used in the constructor and OptionButtonClick: 0
      // is the extended-drop bool (default false) and 1 is the minimum span as a time bounded by
      // two constants.
      Option[] captureOptions = new Option[2];
      captureOptions[0] = new BoolOption(Resources.ResourceText041(), false, true);
      captureOptions[1] = new UnitOption(Resources.ResourceText029(), new Time(), ConstantData.GetDouble(14), ConstantData.GetDouble(26));
      _captureOptionsForm = new OptionsForm(string.Format(Resources.ResourceText101(), Descriptor.Title), captureOptions);
    }

    private BatteryReportPrintDocument CreatePrintDocument()
    {
      // Prints the most recently started analysis's steps and the plot as shown. Returns null when
      // nothing has been captured.
      if (HasCapturedData)
      {
        return new BatteryReportPrintDocument(_btAnalyser.DisplayOrder, _btAnalyser.Args.ExtendedDrop, _signalView);
      }
      return null;
    }

    private void OnMouseZoomedChanged(object? sender, EventArgs e)
    {
      // The reset item stays disabled until the user zooms. ClearMarkers disables it again.
      _clearMarkersButtonText.Enabled = true;
    }

    private void ClearMarkers()
    {
      // Resets zoom rather than removing markers. X goes back to auto-scale, and the voltage and
      // current Y ranges are recomputed with the same formulas as GraphViewPostChecker whenever
      // filtered signals are on screen.
      _signalView.AutoScaleX = true;
      _clearMarkersButtonText.Enabled = false;

      if (_displayedAnalyser != null && _displayedAnalyser.Signals.BatteryVoltageLP != null)
      {
        _signalView.Channel[2].RangeY = new RangeD(_displayedAnalyser.Signals.BatteryVoltageLP.RangeY.Low, Math.Max(ConstantData.GetDouble(20) * (int)_displayedAnalyser.Args.BatterySystemVoltage, _displayedAnalyser.Signals.BatteryVoltageLP.RangeY.High * ConstantData.GetDouble(21)));
      }
      if (_displayedAnalyser != null && _displayedAnalyser.Signals.BatteryCurrentLP != null)
      {
        _signalView.Channel[3].RangeY = new RangeD(Math.Min(_displayedAnalyser.Signals.BatteryCurrentLP.RangeY.Low * ConstantData.GetDouble(21) - ConstantData.GetDouble(22), ConstantData.GetDouble(23)), Math.Max(ConstantData.GetDouble(24), _displayedAnalyser.Signals.BatteryCurrentLP.RangeY.High * ConstantData.GetDouble(25)));
      }
    }

    private void OnResendButtonClick(object? sender, EventArgs e)
    {
      // Re-runs the analysis on the current args when a voltage signal exists, without capturing
      // again.
      if (_captureArgs.BatteryVoltage != null)
      {
        StartAnalysis();
      }
    }

    private void OnTextViewResize(object? sender, EventArgs e)
    {
      if (_textView.View == View.Details && _textView.Columns.Count > 0)
      {
        // On every resize, the last column is set back to a constant width.
        _textView.Columns[_textView.Columns.Count - 1].Width = ConstantData.GetInt(30);
      }
    }

    private ToolStripMenuItem CreateOptionsMenuItem()
    {
      return new ToolStripMenuItem(Resources.ResourceText047(), null, new EventHandler(this.OptionButtonClick));
    }

    private void OptionButtonClick(object? sender, EventArgs e)
    {
      // Capture is stopped before the dialog opens so options are not changed while it runs.
      if (_captureManager != null && _captureManager.IsRunning())
      {
        _captureManager.StopCaptureIfRunning();
      }

      int index = 0;
      // The dialog is filled and read back with a running index. The minimum-span option is
      // touched only when a capture controller exists, so without one option 1 keeps its previous
      // value.
      _captureOptionsForm.Options[index++].Value = _captureArgs.ExtendedDrop;
      if (_captureManager != null)
      {
        _captureOptionsForm.Options[index++].Value = _captureManager.GetMinimumSpan();
      }

      if (_captureOptionsForm.ShowDialog(this) == DialogResult.OK)
      {
        // Pending messages are processed before the new values are applied and a re-analysis is
        // queued.
        Application.DoEvents();
        index = 0;
        _captureArgs.ExtendedDrop = (bool)(_captureOptionsForm.Options[index++].Value);
        if (_captureManager != null)
        {
          _captureManager.SetMinimumSpan(((Time)_captureOptionsForm.Options[index++].Value).Value);
        }
        UpdateControlState();
      }
    }

    private void OnClearMarkersClick(object? sender, EventArgs e)
    {
      ClearMarkers();
    }

    private void OnClickCaptureStart(object? sender, EventArgs e)
    {
      if (_captureManager == null)
      {
        return;
      }

      // The button's current text decides the action. In the start state, the old voltage is
      // dropped, the import flag is reset, and the controller's upper limit is set to the
      // system-voltage enum's integer value times a constant. In the stop state, the samples
      // collected so far are processed.
      if (_startStopButton.Text == Resources.ResourceText053())
      {
        _captureArgs.BatteryVoltage = null;
        _loadedArgs = new FlagSettingTwo();
        _captureManager.SetUpperLimit((int)_captureArgs.BatterySystemVoltage * ConstantData.GetDouble(27));
      }
      else if (_startStopButton.Text == Resources.ResourceText057())
      {
        _captureManager.ProcessSamples();
      }

      // Resend is usable only while the controller reports a running capture.
      _resendButton.Enabled = _captureManager.IsRunning();
    }

    private void OnClickCopyToClipboard(object? sender, EventArgs e)
    {
      CopyToClipboard();
    }

    private void ImportRawFile(string filename)
    {
      // The whole gzip file is decompressed into memory and rewound to the start before parsing.
      using (FileStream fileIn = new FileStream(filename, FileMode.Open, FileAccess.Read))
      using (GZipInputStream zipFileIn = new GZipInputStream(fileIn))
      using (MemoryStream dataOut = new MemoryStream())
      {
        zipFileIn.CopyTo(dataOut);
        dataOut.Position = 0;
        ImportRawFile(dataOut);
      }
    }

    private void ImportRawFile(Stream stream)
    {
      // Disposing the reader also disposes the stream. Load failures are reported in a message box
      // and not passed to the caller.
      using (BinaryReader br = new BinaryReader(stream))
      {
        try
        {
          // Set before loading so that the raw-import flag remains after LoadFromBinaryReader.
          _loadedArgs = new FlagSettingOne();
          LoadFromBinaryReader(br);
        }
        catch (Exception ex)
        {
          System.Windows.Forms.MessageBox.Show(
              LanguageStrings.HCLangStr_026_StringValue + Environment.NewLine +
                 ex.Message);
        }
      }
    }

    #endregion
  }
}
