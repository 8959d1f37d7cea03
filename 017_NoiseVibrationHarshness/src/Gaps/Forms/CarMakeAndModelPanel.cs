/*
 * Builds a form for entering a new vehicle and turns its entries into a powertrain. The
 * constructor fills the make list from the database, sets starting values, lays the controls out
 * in a two-by-three grid and wires the events. The gear count drives the ratio list, and the
 * transmission type drives the gear count. Clicking add calls CreatePowertrain, which checks the
 * tyres, builds the model, engine, transmission and tyres, and lets the powertrain validate
 * itself. A valid result goes out through NewVehicleCreated; otherwise a message box shows the
 * reason.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using NoiseVibrationHarshness.DataTypes;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Vibrations;

namespace NoiseVibrationHarshness.Gui.NVHDatabase;

/// <summary>
/// Enters a new vehicle for the user database: make, model, model code and year, the engine (type, layout,
/// cylinders), the gearbox (type, gear ratios, final drive, transfer and differential ratios) and the tyre
/// sizes. <see cref="NewVehicleCreated"/> is raised with the new powertrain as sender once it is valid (the editor
/// that opened the dialog checks it is new and stores it); <see cref="Cancelled"/> when the user gives up.
/// </summary>
public sealed class CarMakeAndModelPanel : UserControl
{
    private readonly PowertrainCollection _database;
    private readonly TireCorrectionFactorsLookup _tireCorrectionFactorsLookup;
    /// <summary>
    /// Editable drop-down, so a make that is not in the list can be typed as well as picked.
    /// </summary>
    private readonly ComboBox _make = new() { DropDownStyle = ComboBoxStyle.DropDown, Width = 200 };
    private readonly TextBox _model = new() { Width = 200 };
    private readonly TextBox _modelCode = new() { Width = 200 };
    /// <summary>
    /// Starts at the current year, limited to 1900 through 2100.
    /// </summary>
    private readonly NumericUpDown _year = new() { Minimum = 1900, Maximum = 2100, Value = DateTime.Today.Year, Width = 80 };
    private readonly ComboBox _engineType = Choices<EngineType>();
    private readonly ComboBox _engineConfiguration = Choices<EngineConfiguration>();
    private readonly NumericUpDown _cylinders = new() { Minimum = 1, Maximum = 16, Value = 4, Width = 80 };
    private readonly ComboBox _transmissionType = Choices<TransmissionGearType>();
    private readonly NumericUpDown _gears = new() { Minimum = 1, Maximum = 12, Value = 5, Width = 80 };
    private readonly GearRatioEditor _gearRatios = new() { MinimumGearRatioValue = 0, MaximumGearRatioValue = 20, Dock = DockStyle.Fill };
    /// <summary>
    /// Both final drive ratios start at 3.73, and the transfer and differential ratios at 1, inside
    /// Ratio's range of 0 to 50.
    /// </summary>
    private readonly NumericUpDown _finalDrive1to4 = Ratio(3.73m);
    private readonly NumericUpDown _finalDrive5to6 = Ratio(3.73m);
    private readonly NumericUpDown _transferRatio = Ratio(1m);
    private readonly NumericUpDown _differentialRatio = Ratio(1m);
    private readonly TextBox _frontTire = new() { Text = "205/55R16", Width = 120 };
    private readonly TextBox _rearTire = new() { Text = "205/55R16", Width = 120 };
    private readonly Button _add = new() { Text = Resources.CarMakeAndModelPanel_Add, AutoSize = true };
    private readonly Button _cancel = new() { Text = Resources.CarMakeAndModelPanel_Cancel, AutoSize = true };
    /// <summary>
    /// Marks the tyre box that fails the check in CreatePowertrain.
    /// </summary>
    private readonly ErrorProvider _errors = new();

    public CarMakeAndModelPanel(PowertrainCollection vehicleDatabase, TireCorrectionFactorsLookup tireCorrectionFactorsLookup)
    {
        // The database is used only to fill the make list below.
        _database = vehicleDatabase ?? throw new ArgumentNullException(nameof(vehicleDatabase));
        _tireCorrectionFactorsLookup = tireCorrectionFactorsLookup;
        Size = new Size(720, 520);

        // Null or empty makes are dropped; Items.AddRange takes an object array, hence the Cast.
        _make.Items.AddRange(_database.GetMakes().Where(m => !string.IsNullOrEmpty(m)).Cast<object>().ToArray());
        _engineType.SelectedItem = EngineType.Petrol;
        _engineConfiguration.SelectedItem = EngineConfiguration.Inline;
        _transmissionType.SelectedItem = TransmissionGearType.Manual;
        _gearRatios.GearHeadingText = Resources.CarMakeAndModelPanel_Gear;
        _gearRatios.RatioHeadingText = Resources.CarMakeAndModelPanel_Ratio;
        // Five starting ratios match the gear count's starting value of 5, so the list and the
        // count agree before any change.
        _gearRatios.GearRatios.AddRange([3.58m, 2.02m, 1.35m, 1.0m, 0.81m]);

        var vehicle = Group(Resources.CarMakeAndModelPanel_CarMakeAndModel,
            (Resources.CarMakeAndModelPanel_Make, _make),
            (Resources.CarMakeAndModelPanel_Model, _model),
            (Resources.CarMakeAndModelPanel_ModelCode, _modelCode),
            (Resources.CarMakeAndModelPanel_Year, _year));
        var engine = Group(Resources.CarMakeAndModelPanel_Powertrain,
            (Resources.CarMakeAndModelPanel_EngineType, _engineType),
            (Resources.CarMakeAndModelPanel_EngineConfiguration, _engineConfiguration),
            (Resources.CarMakeAndModelPanel_Cylinders, _cylinders),
            (Resources.CarMakeAndModelPanel_FrontTireRearTire, TwoControls(_frontTire, _rearTire)));
        var gearbox = Group(Resources.CarMakeAndModelPanel_Transmission,
            (Resources.CarMakeAndModelPanel_Type, _transmissionType),
            (Resources.CarMakeAndModelPanel_Gears, _gears),
            (Resources.CarMakeAndModelPanel_Ratio1to4, _finalDrive1to4),
            (Resources.CarMakeAndModelPanel_Ratio5to6, _finalDrive5to6),
            (Resources.CarMakeAndModelPanel_TransferRatio, _transferRatio),
            (Resources.CarMakeAndModelPanel_DifferentialRatio, _differentialRatio));
        var ratios = new GroupBox { Text = Resources.CarMakeAndModelPanel_FinalDriveAxle, Dock = DockStyle.Fill };
        ratios.Controls.Add(_gearRatios);

        // Right-to-left flow puts Cancel, added first, at the far right with Add to its left.
        var buttons = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
        buttons.Controls.AddRange([_cancel, _add]);

        // Two equal columns; the middle row takes all the height left after the auto-sized top row
        // and button row.
        var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 3 };
        layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
        layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
        layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
        layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        layout.Controls.Add(vehicle, 0, 0);
        layout.Controls.Add(engine, 1, 0);
        layout.Controls.Add(gearbox, 0, 1);
        layout.Controls.Add(ratios, 1, 1);
        layout.Controls.Add(buttons, 0, 2);
        // The button row spans both columns.
        layout.SetColumnSpan(buttons, 2);
        Controls.Add(layout);

        // Each change of the gear count hands the new count and a ratio of 1 to the ratio list;
        // CreatePowertrain later reads only as many ratios as the count says.
        _gears.ValueChanged += (_, _) => _gearRatios.GearRatios.SetCount((int)_gears.Value, 1m);
        _transmissionType.SelectedIndexChanged += (_, _) =>
        {
            // The pattern also skips the update when nothing is selected.
            if (_transmissionType.SelectedItem is TransmissionGearType type)
            {
                BasicDatabasePopup.UpdateMinimumNumberOfGearsInUiBasedOnTransmissionType(type, _gears);
                BasicDatabasePopup.UpdateNumberOfGearsInUiBasedOnTransmissionType(type, _gears);
            }
        };
        _add.Click += OnAddClick;
        _cancel.Click += (_, _) => Cancelled?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Raised when the user cancels.</summary>
    public event EventHandler? Cancelled;

    /// <summary>Raised with the new <see cref="IPowertrain"/> as sender once it is valid.</summary>
    public event EventHandler? NewVehicleCreated;

    /// <summary>Builds the vehicle from the entries, or gives the reason it cannot be built.</summary>
    public IPowertrain? CreatePowertrain(out string? error)
    {
        // Both the out error and any earlier tyre mark are cleared, so a corrected entry loses its
        // mark on the next try.
        error = null;
        _errors.Clear();
        // Front is checked before rear; the first bad tyre is marked, the shared front/rear label
        // becomes the error, and nothing is built.
        foreach (var tire in new[] { _frontTire, _rearTire })
        {
            if (!Tire.Validate(tire.Text.Trim()))
            {
                _errors.SetError(tire, Resources.CarMakeAndModelPanel_FrontTireRearTire);
                error = Resources.CarMakeAndModelPanel_FrontTireRearTire;
                return null;
            }
        }

        var model = new Model(_make.Text.Trim(), _model.Text.Trim(), _modelCode.Text.Trim());
        // The engine name is the year and the model code: 2015 and "B47" give "2015 B47", and with
        // no code the trailing space is trimmed off, leaving "2015".
        var engine = new Engine(
            string.Format(CultureInfo.InvariantCulture, "{0} {1}", _year.Value, _modelCode.Text.Trim()).Trim(),
            (EngineType)_engineType.SelectedItem,
            (int)_cylinders.Value,
            (EngineConfiguration)_engineConfiguration.SelectedItem);
        // Only the first gear-count ratios are taken and turned to double: with 4 gears and the
        // five starting ratios, 3.58, 2.02, 1.35 and 1.0 are kept. The transmission gets an empty
        // name.
        var transmission = new Transmission(
            _gearRatios.GearRatios.Take((int)_gears.Value).Select(r => (double)r).ToArray(),
            new EndGearRatios((double)_finalDrive1to4.Value, (double)_finalDrive5to6.Value, (double)_transferRatio.Value, (double)_differentialRatio.Value),
            string.Empty,
            (TransmissionGearType)_transmissionType.SelectedItem);
        // Tire.Create runs only after both texts passed Tire.Validate above.
        var powertrain = new VehicleDetails.Powertrain(model, engine, transmission,
            Tire.Create(_frontTire.Text.Trim(), _tireCorrectionFactorsLookup),
            Tire.Create(_rearTire.Text.Trim(), _tireCorrectionFactorsLookup));

        // A null or empty message from Validate means valid; any other text is returned as the
        // error, with a null powertrain.
        error = powertrain.Validate();
        return string.IsNullOrEmpty(error) ? powertrain : null;
    }

    private void OnAddClick(object? sender, EventArgs e)
    {
        try
        {
            var powertrain = CreatePowertrain(out string? error);
            if (powertrain is null)
            {
                MessageBox.Show(this, error, Resources.CarMakeAndModelPanel_CarMakeAndModel, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The sender is the powertrain, not the panel, so handlers take the vehicle from it.
            NewVehicleCreated?.Invoke(powertrain, EventArgs.Empty);
        }
        catch (Exception exception) when (exception is InvalidOperationException or ArgumentException or System.IO.IOException or UnauthorizedAccessException)
        {
            // Only invalid-operation, argument, I/O and access errors are caught and shown with
            // their message; any other exception leaves the handler.
            MessageBox.Show(this,
                string.Format(CultureInfo.CurrentCulture, Resources.CarMakeAndModelPanel_buttonAdd_Click_Unable_to_create_new_vehicle__Details___0_, exception.Message),
                Resources.CarMakeAndModelPanel_CarMakeAndModel, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Child controls are freed by the base class; the error provider is a component rather
            // than a child control, so it is disposed here.
            _errors.Dispose();
        }

        base.Dispose(disposing);
    }

    private static ComboBox Choices<T>() where T : struct, Enum
    {
        var box = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 140 };
        // Distinct drops the repeated values that aliased enum names produce, so each value
        // appears once; DropDownList allows no free text.
        box.Items.AddRange(Enum.GetValues(typeof(T)).Cast<object>().Distinct().ToArray());
        return box;
    }

    /// <summary>
    /// Three decimals, steps of 0.01, range 0 to 50.
    /// </summary>
    private static NumericUpDown Ratio(decimal value) => new() { DecimalPlaces = 3, Increment = 0.01m, Minimum = 0, Maximum = 50, Value = value, Width = 80 };

    private static Control TwoControls(Control first, Control second)
    {
        // No wrapping keeps both tyre boxes on one row.
        var panel = new FlowLayoutPanel { AutoSize = true, WrapContents = false, Margin = Padding.Empty };
        panel.Controls.AddRange([first, second]);
        return panel;
    }

    private static GroupBox Group(string title, params (string Label, Control Control)[] rows)
    {
        // The label column is sized to the widest label and the control column takes the rest; row
        // i holds its label in column 0 and its control in column 1.
        var table = new TableLayoutPanel { Dock = DockStyle.Fill, AutoSize = true, ColumnCount = 2, RowCount = rows.Length };
        table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
        for (int i = 0; i < rows.Length; i++)
        {
            table.Controls.Add(new Label { Text = rows[i].Label, AutoSize = true, Anchor = AnchorStyles.Left }, 0, i);
            table.Controls.Add(rows[i].Control, 1, i);
        }

        var group = new GroupBox { Text = title, Dock = DockStyle.Fill, AutoSize = true };
        group.Controls.Add(table);
        return group;
    }
}
