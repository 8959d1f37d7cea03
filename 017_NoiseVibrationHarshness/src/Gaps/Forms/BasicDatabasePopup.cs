/*
 * Dialog that edits a transmission's gearing and a vehicle's pulley values through up-down boxes,
 * a gear ratio editor and two type lists. The constructor builds the layout, and LoadValues copies
 * the objects' values into the controls, clamped to each control's range. Only then are the
 * gear-type and gear-count handlers attached. Changing the gearbox type keeps the gear count at or
 * above its allowed minimum. When the dialog closes with OK, OnFormClosing calls SaveValues, which
 * writes the controls back into the same objects it was given.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Vibrations;

namespace NoiseVibrationHarshness.Gui.NVHDatabase;

/// <summary>
/// Edits the gearing (gearbox type, gears and their ratios, final drive, transfer and differential ratios)
/// and the pulleys (crankshaft, water pump, alternator, power steering and A/C compressor, as diameters or
/// speeds) of a vehicle. The values are written to the transmission and pulley values given only when the
/// dialog closes with OK; the caller copies them to the vehicle.
/// </summary>
public sealed class BasicDatabasePopup : Form
{
    /// <summary>The fewest gear ratios a continuously variable gearbox is given (its ratio points).</summary>
    public const int MinimumCvtGearCount = 5;

    /// <summary>
    /// Both objects are edited in place when the dialog closes with OK; Cancel leaves them as they
    /// were.
    /// </summary>
    private readonly Transmission _transmission;
    private readonly PulleyValues _pulleyValues;
    private readonly ComboBox _gearTypeComboBox = new() { DropDownStyle = ComboBoxStyle.DropDownList, Width = 140 };
    /// <summary>
    /// From 1 to 20 gears; a CVT raises the lower limit to 5. Ratios in the editor range from 0 to
    /// 20.
    /// </summary>
    private readonly NumericUpDown _gearCountUpDown = new() { Minimum = 1, Maximum = 20, Width = 80 };
    private readonly GearRatioEditor _gearRatioEditor = new() { MinimumGearRatioValue = 0, MaximumGearRatioValue = 20, Dock = DockStyle.Fill };
    /// <summary>
    /// Final drive, transfer and differential ratios share one range of 0 to 50 with three
    /// decimals.
    /// </summary>
    private readonly NumericUpDown _finalDrive1to4 = RatioUpDown();
    private readonly NumericUpDown _finalDrive5to6 = RatioUpDown();
    private readonly NumericUpDown _transferRatio = RatioUpDown();
    private readonly NumericUpDown _differentialRatio = RatioUpDown();
    private readonly ComboBox _pulleyTypeComboBox = new() { DropDownStyle = ComboBoxStyle.DropDownList, Width = 140 };
    /// <summary>
    /// Pulley boxes hold 0 to 100000 with one decimal, whatever the measurement type.
    /// </summary>
    private readonly NumericUpDown _crankshaft = PulleyUpDown();
    private readonly NumericUpDown _waterPump = PulleyUpDown();
    private readonly NumericUpDown _alternator = PulleyUpDown();
    private readonly NumericUpDown _powerSteering = PulleyUpDown();
    private readonly NumericUpDown _airCompressor = PulleyUpDown();

    public BasicDatabasePopup(Transmission transmission, PulleyValues pulleyValues, IOemFeatures oemFeatures)
    {
        // Both objects are required; a null throws before any control is built.
        _transmission = transmission ?? throw new ArgumentNullException(nameof(transmission));
        _pulleyValues = pulleyValues ?? throw new ArgumentNullException(nameof(pulleyValues));

        Text = Resources.BasicDatabasePopup_Title;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        StartPosition = FormStartPosition.CenterParent;
        MinimizeBox = MaximizeBox = false;
        ShowInTaskbar = false;
        ClientSize = new Size(640, 460);

        // Enum.GetValues gives one entry per member name, so Distinct drops the repeats that
        // members sharing a value would add.
        _gearTypeComboBox.Items.AddRange(Enum.GetValues(typeof(TransmissionGearType)).Cast<object>().Distinct().ToArray());
        _pulleyTypeComboBox.Items.AddRange(Enum.GetValues(typeof(PulleyValuesMeasurementType)).Cast<object>().ToArray());
        _gearRatioEditor.GearHeadingText = Resources.BasicDatabasePopup_Gear;
        _gearRatioEditor.RatioHeadingText = Resources.BasicDatabasePopup_Ratio;

        var transmissionBox = new GroupBox { Text = Resources.BasicDatabasePopup_Transmission, Dock = DockStyle.Fill };
        var transmissionTable = Table(
            (Resources.BasicDatabasePopup_TransmissionType, _gearTypeComboBox),
            (Resources.BasicDatabasePopup_Gears, _gearCountUpDown),
            (Resources.BasicDatabasePopup_GearRatio1to4, _finalDrive1to4),
            (Resources.BasicDatabasePopup_GearRatio5to6, _finalDrive5to6),
            (Resources.BasicDatabasePopup_TransferRatio, _transferRatio),
            (Resources.BasicDatabasePopup_DifferentialRatio, _differentialRatio));
        var gearsPanel = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
        gearsPanel.Controls.Add(_gearRatioEditor);
        var transmissionLayout = new TableLayoutPanel { Dock = DockStyle.Fill, RowCount = 2 };
        transmissionLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        transmissionLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
        transmissionLayout.Controls.Add(transmissionTable, 0, 0);
        transmissionLayout.Controls.Add(gearsPanel, 0, 1);
        transmissionBox.Controls.Add(transmissionLayout);

        var pulleyBox = new GroupBox { Text = Resources.BasicDatabasePopup_PulleysMeasurements, Dock = DockStyle.Fill };
        pulleyBox.Controls.Add(Table(
            (Resources.BasicDatabasePopup_PulleyMeasurementType, _pulleyTypeComboBox),
            (Resources.BasicDatabasePopup_CrankshaftPulley, _crankshaft),
            (Resources.BasicDatabasePopup_WaterPumpPulley, _waterPump),
            (Resources.BasicDatabasePopup_AlternatorPulley, _alternator),
            (Resources.BasicDatabasePopup_PowerSteeringPulley, _powerSteering),
            (Resources.BasicDatabasePopup_AcCompressorPulley, _airCompressor)));

        var ok = new Button { Text = Resources.BasicDatabasePopup_ApplyChanges, DialogResult = DialogResult.OK, AutoSize = true };
        var cancel = new Button { Text = Resources.BasicDatabasePopup_Cancel, DialogResult = DialogResult.Cancel, AutoSize = true };
        var clear = new Button { Text = Resources.BasicDatabasePopup_ClearAll, AutoSize = true };
        // Clear All only zeroes the pulley boxes; nothing reaches the pulley values until OK.
        clear.Click += (_, _) => ClearPulleys();
        var buttons = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
        // They are added right to left, so from the left the buttons read Clear All, Apply
        // Changes, Cancel.
        buttons.Controls.AddRange([cancel, ok, clear]);
        AcceptButton = ok;
        CancelButton = cancel;

        var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 2 };
        layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 55));
        layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 45));
        layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
        layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        layout.Controls.Add(transmissionBox, 0, 0);
        layout.Controls.Add(pulleyBox, 1, 0);
        layout.Controls.Add(buttons, 0, 1);
        layout.SetColumnSpan(buttons, 2);
        Controls.Add(layout);

        // pulleys are only offered where the OEM's features edit them in this dialog
        pulleyBox.Enabled = oemFeatures is null || oemFeatures.IsUsingBasicDatabaseUserControl || oemFeatures.AllowAdvancedConfiguration;

        // Values are loaded before the handlers below are attached, so setting the gear type and
        // count here does not fire them and change the ratio list.
        LoadValues();

        _gearTypeComboBox.SelectedIndexChanged += OnGearTypeChanged;
        // Each new count is handed to the editor's ratio collection together with the editor's
        // minimum ratio, which is 0 here.
        _gearCountUpDown.ValueChanged += (_, _) => _gearRatioEditor.GearRatios.SetCount((int)_gearCountUpDown.Value, _gearRatioEditor.MinimumGearRatioValue);
    }

    /// <summary>Puts <paramref name="gearRatios"/> into the editor's collection, limited to what the editor accepts.</summary>
    public static void InitializeGearRatioEditorWithGearRatioValues(double[] gearRatios, GearRatioCollection editorGearRatios)
    {
        // The collection is replaced, not merged. ToDecimal turns NaN into 0 and limits each ratio
        // to 0 to 1000, so 3.55 stays 3.55 and -1 becomes 0.
        editorGearRatios.Clear();
        editorGearRatios.AddRange(gearRatios.Select(ToDecimal));
    }

    /// <summary>A continuously variable gearbox needs at least <see cref="MinimumCvtGearCount"/> ratio points, the others one gear.</summary>
    public static void UpdateMinimumNumberOfGearsInUiBasedOnTransmissionType(TransmissionGearType gearType, NumericUpDown gearCountUpDown)
    {
        // A CVT gets a minimum of 5 and any other type gets 1, never above the box's maximum (20
        // here).
        gearCountUpDown.Minimum = Math.Min(gearCountUpDown.Maximum, gearType == TransmissionGearType.CVT ? MinimumCvtGearCount : 1);
    }

    /// <summary>Raises the gear count to the least the gearbox type allows.</summary>
    public static void UpdateNumberOfGearsInUiBasedOnTransmissionType(TransmissionGearType gearType, NumericUpDown gearCountUpDown)
    {
        // Only a CVT is raised: a CVT at 3 gears becomes 5, while a CVT at 7 or any other type at
        // 3 is left alone.
        if (gearType == TransmissionGearType.CVT && gearCountUpDown.Value < MinimumCvtGearCount)
        {
            gearCountUpDown.Value = Math.Min(gearCountUpDown.Maximum, MinimumCvtGearCount);
        }
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        // Only OK saves; Cancel, Escape or the close box leave the objects untouched.
        if (DialogResult == DialogResult.OK)
        {
            SaveValues();
        }

        base.OnFormClosing(e);
    }

    private void LoadValues()
    {
        _gearTypeComboBox.SelectedItem = _transmission.GearType;
        // The minimum is set before the count, so Clamp uses the gearbox's limit: a CVT stored
        // with 3 gears loads as 5, and a stored count of 0 loads as 1.
        UpdateMinimumNumberOfGearsInUiBasedOnTransmissionType(_transmission.GearType, _gearCountUpDown);
        _gearCountUpDown.Value = Clamp(Math.Max(1, _transmission.GearCount), _gearCountUpDown);
        InitializeGearRatioEditorWithGearRatioValues(_transmission.GearRatios.ToArray(), _gearRatioEditor.GearRatios);
        // Each ratio is clamped into its box: a stored 60 shows as 50, and NaN or a negative ratio
        // shows as 0.
        _finalDrive1to4.Value = Clamp(_transmission.FinalDriveRatio1to4, _finalDrive1to4);
        _finalDrive5to6.Value = Clamp(_transmission.FinalDriveRatio5to6, _finalDrive5to6);
        _transferRatio.Value = Clamp(_transmission.TransferRatio, _transferRatio);
        _differentialRatio.Value = Clamp(_transmission.DifferentialRatio, _differentialRatio);

        _pulleyTypeComboBox.SelectedItem = _pulleyValues.PulleyValuesMeasurementType;
        _crankshaft.Value = Clamp(_pulleyValues.Crankshaft, _crankshaft);
        _waterPump.Value = Clamp(_pulleyValues.WaterPump, _waterPump);
        _alternator.Value = Clamp(_pulleyValues.Alternator, _alternator);
        _powerSteering.Value = Clamp(_pulleyValues.PowerSteering, _powerSteering);
        _airCompressor.Value = Clamp(_pulleyValues.AirCompressor, _airCompressor);
    }

    private void SaveValues()
    {
        // With no type selected, the stored type is kept.
        if (_gearTypeComboBox.SelectedItem is TransmissionGearType gearType)
        {
            _transmission.GearType = gearType;
        }

        // Only the first count ratios are kept, so ratios the editor holds beyond the gear count
        // are dropped. The list is refilled in place rather than replaced.
        var ratios = _gearRatioEditor.GearRatios.Take((int)_gearCountUpDown.Value).Select(r => (double)r).ToList();
        _transmission.GearRatios.Clear();
        foreach (double ratio in ratios)
        {
            _transmission.GearRatios.Add(ratio);
        }

        _transmission.FinalDriveRatio1to4 = (double)_finalDrive1to4.Value;
        _transmission.FinalDriveRatio5to6 = (double)_finalDrive5to6.Value;
        _transmission.TransferRatio = (double)_transferRatio.Value;
        _transmission.DifferentialRatio = (double)_differentialRatio.Value;

        // The pulley type, too, changes only when one is selected.
        if (_pulleyTypeComboBox.SelectedItem is PulleyValuesMeasurementType pulleyType)
        {
            _pulleyValues.PulleyValuesMeasurementType = pulleyType;
        }

        _pulleyValues.Crankshaft = (double)_crankshaft.Value;
        _pulleyValues.WaterPump = (double)_waterPump.Value;
        _pulleyValues.Alternator = (double)_alternator.Value;
        _pulleyValues.PowerSteering = (double)_powerSteering.Value;
        _pulleyValues.AirCompressor = (double)_airCompressor.Value;
    }

    private void OnGearTypeChanged(object? sender, EventArgs e)
    {
        if (_gearTypeComboBox.SelectedItem is TransmissionGearType gearType)
        {
            UpdateMinimumNumberOfGearsInUiBasedOnTransmissionType(gearType, _gearCountUpDown);
            UpdateNumberOfGearsInUiBasedOnTransmissionType(gearType, _gearCountUpDown);
        }
    }

    /// <summary>
    /// Zero is each pulley box's minimum, so this stays in range.
    /// </summary>
    private void ClearPulleys()
    {
        foreach (var upDown in new[] { _crankshaft, _waterPump, _alternator, _powerSteering, _airCompressor })
        {
            upDown.Value = 0;
        }
    }

    /// <summary>
    /// One row per label and control; labels take their own width and controls take the rest.
    /// </summary>
    private static TableLayoutPanel Table(params (string Label, Control Control)[] rows)
    {
        var table = new TableLayoutPanel { Dock = DockStyle.Top, AutoSize = true, ColumnCount = 2, RowCount = rows.Length };
        table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
        for (int i = 0; i < rows.Length; i++)
        {
            table.Controls.Add(new Label { Text = rows[i].Label, AutoSize = true, Anchor = AnchorStyles.Left }, 0, i);
            table.Controls.Add(rows[i].Control, 1, i);
        }

        return table;
    }

    private static NumericUpDown RatioUpDown() => new() { DecimalPlaces = 3, Increment = 0.01m, Minimum = 0, Maximum = 50, Width = 80 };

    private static NumericUpDown PulleyUpDown() => new() { DecimalPlaces = 1, Increment = 1, Minimum = 0, Maximum = 100000, Width = 80 };

    /// <summary>
    /// Clamping to 0 to 1000 before the cast keeps infinities and huge values from overflowing
    /// decimal; negative infinity gives 0 and positive infinity gives 1000.
    /// </summary>
    private static decimal ToDecimal(double value) => double.IsNaN(value) ? 0m : (decimal)Math.Max(0, Math.Min(1000, value));

    /// <summary>
    /// Limits first to 0 to 1000, then to the box's own range, so a ratio of 60 becomes 50 in a
    /// ratio box.
    /// </summary>
    private static decimal Clamp(double value, NumericUpDown upDown) => Math.Max(upDown.Minimum, Math.Min(upDown.Maximum, ToDecimal(value)));
}
