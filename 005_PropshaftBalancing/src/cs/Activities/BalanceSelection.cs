/*
 * Loads an IBalanceConfig into a settings dialog, lets the user edit it, and on OK builds a new
 * config object in its place. The class of that object comes from two radio groups: strobe or
 * lag-phase, and one of four placement methods. Settings shared by all the classes are then copied
 * onto it. The constructor fills the controls first and then reruns the visibility handlers. OK
 * validates the input and returns silently on bad input. Cancel leaves Config as the object that
 * was passed in.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using PropshaftBalancing.Config;
using PropshaftBalancing.Config.Interfaces;

namespace PropshaftBalancing;

public partial class BalanceSelection : Form, BalanceSelectionStrategy
{
    /// <summary>
    /// Delimiters for the available-weights text. Commas and spaces both split, so with
    /// RemoveEmptyEntries "5, 10,,2.5" yields three entries, and "2,5" becomes 2 and 5 rather than
    /// two and a half.
    /// </summary>
    private static readonly char[] separator = [',', ' '];
    /// <summary>
    /// Maps a cbUnit index back to its enum when saving. The constructor goes the other way by
    /// casting MagUnit straight to an index, so the enum values, this array and the three dropdown
    /// items must stay in the same order for a load followed by OK to keep the unit.
    /// </summary>
    private readonly ImbalanceMagUnit[] unitLookup = [ImbalanceMagUnit.Grams, ImbalanceMagUnit.GramMillimeters, ImbalanceMagUnit.GramCentimeters]; // order accourdint to dropdown

    /// <summary>
    /// No control edits this flag; it is copied from the loaded config and written unchanged onto
    /// whichever new config OK builds.
    /// </summary>
    private readonly bool showDirectionOfRotation;

    public BalanceSelection(IBalanceConfig original)
    {
        InitializeComponent();
        ArgumentNullException.ThrowIfNull(original);
        // Any strobe config selects strobe mode; every other config type falls to lag-phase.
        if (original is IStrobeBalanceConfig)
        {
            rbStrobeBalancing.Checked = true;
        }
        else
        {
            rbLagPhaseBalancing.Checked = true;
        }

        // Only Degrees maps to index 0; any other angle unit shows as the second entry, which OK
        // saves as Millimeters.
        cbDisplayMode.SelectedIndex = original.AngleUnit == ImbalanceAngleUnit.Degrees ? 0 : 1;
        // NumericUpDown.Value throws ArgumentOutOfRangeException outside Minimum..Maximum, so the
        // circumference is first raised to the minimum of 300; a stored 0 shows as 300. The values
        // set below get no such raising and must already fit their controls' ranges.
        nupdLinearCircumference.Value = (decimal)Math.Max(original.Circumference, (int)nupdLinearCircumference.Minimum);
        cbUnit.SelectedIndex = (int)original.MagUnit;
        cbNumberingDirection.SelectedIndex = original.NumberingDirection == NumberingDirection.Clockwise ? 0 : 1;
        // Default for configs loaded as jubilee clip, which carry no stack limit; every other
        // switch case overwrites it.
        nupdMaxNuts.Value = 1;

        switch (original)
        {
            // The concrete dual-nut type is tested before the nut-placement interface. A switch
            // takes the first matching case, so if this type also matched that interface, moving
            // this case down would load it as single-nut.
            case DualNutStrobeBalancingConfig dualNutCfg:
                rbDualNut.Checked = true;
                nupdNumberOfLocations.Value = dualNutCfg.NumberOfPositions;
                chbSplityWeights.Checked = dualNutCfg.SplitWeights;
                nupdMaxNuts.Value = dualNutCfg.MaxNumberOfNutsToStack;
                nupdNumberOfLocations2.Value = dualNutCfg.NumberOfPositions2;
                cbNumberingDirection2.SelectedIndex = dualNutCfg.NumberingDirection2 == NumberingDirection.Clockwise ? 0 : 1;
                break;
            case INutPlacementBalanceConfig nutPlacementCfg:
                rbStartingPointNut.Checked = true;
                nupdNumberOfLocations.Value = nutPlacementCfg.NumberOfPositions;
                chbSplityWeights.Checked = nutPlacementCfg.SplitWeights;
                nupdMaxNuts.Value = nutPlacementCfg.MaxNumberOfNutsToStack;
                break;
            case IFreeWeightBalanceConfig freeWeightCfg:
                rbFreeStartingPoint.Checked = true;
                nupdMaxNuts.Value = freeWeightCfg.MaxNumberOfNutsToStack;
                break;
            default:
                rbJubileClip.Checked = true;
                break;
        }

        // Builds "5, 10, 2.5, " from {5, 10, 2.5} with invariant formatting, matching the
        // invariant parse in btnOk_Click, then trims the trailing separator. An empty array leaves
        // the box empty.
        tbAvailableWeights.Text = string.Empty;
        for (int i = 0; i < original.AvailableWeights.Length; i++)
        {
            var weight = original.AvailableWeights[i];
            tbAvailableWeights.Text += FormattableString.Invariant($"{weight}, ");
        }
        tbAvailableWeights.Text = tbAvailableWeights.Text.Trim(' ', ',');

        nupdTrialweight.Value = (decimal)original.TrialWeight;
        nupdinbalanceLowThresh.Value = (decimal)original.InbalanceLowThresh;
        nupdInbalanceHighThresh.Value = (decimal)original.InbalanceHighThresh;
        // The two RPM boxes hold the lower and upper bound of the window: DesiredRPM 1000 with
        // range 200 shows 900 and 1100. Integer division drops an odd unit, so range 201 also
        // shows 900 and 1100 and saves back as 200.
        nupdDesiredVariance.Value = original.DesiredRPM - (original.DesiredRPMRange / 2);
        nupdDesiredRPM.Value = original.DesiredRPM + (original.DesiredRPMRange / 2);
        nupdNumberOfCaptures.Value = original.NumberOfCaptures;

        showDirectionOfRotation = original.ShowDirectionOfRotation;

        // Until OK replaces it, Config is the object that was passed in, so a cancelled dialog
        // hands it back unchanged.
        Config = original;

        // Called directly with a null sender after every value is loaded, so whatever they derive
        // from the controls reflects the loaded config rather than the designer defaults.
        cbDisplayMode_SelectedIndexChanged(null, EventArgs.Empty);
        rbStartingPointNut_CheckedChanged(null, EventArgs.Empty);
    }

    public void Cancel()
    {
        // Closes the dialog the same way the Cancel button does: DialogResult.Cancel, with Config
        // left as it was.
        btnCancel_Click(null, EventArgs.Empty);
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public IBalanceConfig Config { get; private set; }

    private void cbUnit_SelectedIndexChanged(object sender, EventArgs e)
    {
        // A unit change reruns the display-mode handler, so both dropdowns share one update path.
        cbDisplayMode_SelectedIndexChanged(sender, e);
    }

    /// <summary>
    /// Collapses a tlpnlSettings row to zero height or lets it auto-size, then toggles the control
    /// in column 1. Row indices are those assigned in InitializeComponent; for example, rows 14 and
    /// 15 hold the second location count and numbering direction. The column-0 label keeps its
    /// Visible state and is hidden only by the zero-height row. A row with no column-1 control only
    /// gets its style changed.
    /// </summary>
    private void HideShowSettingsRow(int row, bool visible)
    {
        tlpnlSettings.RowStyles[row] = new RowStyle(visible ? SizeType.AutoSize : SizeType.Absolute, 0F);
        var ctrl = this.tlpnlSettings.GetControlFromPosition(1, row);
        if (ctrl == null)
        {
            return;
        }
        ctrl.Visible = visible;
    }

    /// <summary>
    /// All four placement radios end in the same update. Jubilee, free and starting-point nut are
    /// wired in InitializeComponent to the handler below.
    /// </summary>
    private void rbDualNut_CheckedChanged(object sender, EventArgs e)
    {
        InvokeOnClickHideStartingPointNumber();
    }

    private void rbStartingPointNut_CheckedChanged(object sender, EventArgs e)
    {
        InvokeOnClickHideStartingPointNumber();
    }

    private void btnOk_Click(object sender, EventArgs e)
    {
        // Each check returns without closing or touching Config, so invalid input leaves the
        // dialog open. The lower RPM must be below the upper one, and the low threshold below the
        // high one.
        if (nupdDesiredVariance.Value >= nupdDesiredRPM.Value)
        {
            return;
        }

        if (nupdinbalanceLowThresh.Value >= nupdInbalanceHighThresh.Value)
        {
            return;
        }

        string[] availableWeightsStrings = this.tbAvailableWeights.Text.Split(separator, StringSplitOptions.RemoveEmptyEntries);
        double[] availableWeights;
        try
        {
            availableWeights = Array.ConvertAll(availableWeightsStrings, s => Convert.ToDouble(s, CultureInfo.InvariantCulture));
        }
        catch (Exception)
        {
            return;
        }

        // The mode radio and the placement radio together pick a new config class; the loaded
        // object is never edited in place.
        if (rbStrobeBalancing.Checked)
        {
            if (rbStartingPointNut.Checked)
            {
                this.Config = new NutStrobeBalancingConfig
                {
                    NumberOfPositions = (int)nupdNumberOfLocations.Value,
                    SplitWeights = chbSplityWeights.Checked,
                    StartNumber = 1,
                    NumberingDirection = cbNumberingDirection.SelectedIndex == 0 ? NumberingDirection.Clockwise : NumberingDirection.CounterClockwise,
                    MaxNumberOfNutsToStack = (int)nupdMaxNuts.Value
                };
            }
            else if (rbDualNut.Checked)
            {
                this.Config = new DualNutStrobeBalancingConfig
                {
                    NumberOfPositions = (int)nupdNumberOfLocations.Value,
                    SplitWeights = chbSplityWeights.Checked,
                    StartNumber = 1,
                    NumberingDirection = cbNumberingDirection.SelectedIndex == 0 ? NumberingDirection.Clockwise : NumberingDirection.CounterClockwise,
                    MaxNumberOfNutsToStack = (int)nupdMaxNuts.Value,
                    NumberOfPositions2 = (int)nupdNumberOfLocations2.Value,
                    StartNumber2 = 1,
                    NumberingDirection2 = cbNumberingDirection2.SelectedIndex == 0 ? NumberingDirection.Clockwise : NumberingDirection.CounterClockwise
                };
            }
            else if (this.rbFreeStartingPoint.Checked)
            {
                this.Config = new FreeStrobeBalanceConfig()
                {
                    MaxNumberOfNutsToStack = (int)nupdMaxNuts.Value
                };
            }
            else if (rbJubileClip.Checked)
            {
                this.Config = new JubileeStrobeBalanceConfig();
            }
        }
        else
        {
            if (rbStartingPointNut.Checked)
            {
                this.Config = new NutNoPhaseBalanceConfig()
                {
                    NumberOfPositions = (int)nupdNumberOfLocations.Value,
                    SplitWeights = chbSplityWeights.Checked,
                    StartNumber = 1,
                    MaxNumberOfNutsToStack = (int)nupdMaxNuts.Value
                };
            }
            else if (rbDualNut.Checked)
            {
                this.Config = new DualNutStrobeBalancingConfig()
                {
                    NumberOfPositions = (int)nupdNumberOfLocations.Value,
                    SplitWeights = chbSplityWeights.Checked,
                    StartNumber = 1,
                    MaxNumberOfNutsToStack = (int)nupdMaxNuts.Value,
                    NumberOfPositions2 = (int)nupdNumberOfLocations2.Value,
                    StartNumber2 = 1,
                    NumberingDirection2 = cbNumberingDirection2.SelectedIndex == 0 ? NumberingDirection.Clockwise : NumberingDirection.CounterClockwise
                };
            }
            else if (this.rbFreeStartingPoint.Checked)
            {
                this.Config = new FreeNoPhaseBalanceConfig()
                {
                    MaxNumberOfNutsToStack = (int)nupdMaxNuts.Value
                };
            }
            else if (rbJubileClip.Checked)
            {
                this.Config = new JubileeNoPhaseBalanceConfig();
            }
        }
        // Applied after construction on every branch, including the lag-phase ones whose
        // initializers omit it.
        this.Config.NumberingDirection = this.cbNumberingDirection.SelectedIndex == 0 ? NumberingDirection.Clockwise : NumberingDirection.CounterClockwise;


        // populate the facts (thse are common to any of our objects, which is convenient.)
        this.Config.TrialWeight = (double)this.nupdTrialweight.Value;
        // These shared properties are set on whichever object was built above, so they overwrite
        // anything its constructor defaulted.
        this.Config.AvailableWeights = availableWeights;
        this.Config.ShowDirectionOfRotation = this.showDirectionOfRotation;
        this.Config.InbalanceHighThresh = (double)this.nupdInbalanceHighThresh.Value;
        // Converts the two bounds back to a width and a centre. 900 and 1150 give range 250 and
        // DesiredRPM 900 + 125 = 1025. The int cast truncates a half unit, so 900 and 1101 give
        // range 201 and DesiredRPM 1000.
        this.Config.DesiredRPMRange = (int)(this.nupdDesiredRPM.Value - this.nupdDesiredVariance.Value);
        this.Config.InbalanceLowThresh = (double)this.nupdinbalanceLowThresh.Value;
        this.Config.DesiredRPM = (int)(this.nupdDesiredVariance.Value + ((this.nupdDesiredRPM.Value - this.nupdDesiredVariance.Value) / 2));
        this.Config.MagUnit = this.unitLookup[cbUnit.SelectedIndex];
        this.Config.NumberOfCaptures = (int)this.nupdNumberOfCaptures.Value;
        this.Config.AngleUnit = this.cbDisplayMode.SelectedIndex == 0 ? ImbalanceAngleUnit.Degrees : ImbalanceAngleUnit.Millimeters;
        this.Config.Circumference = (int)this.nupdLinearCircumference.Value;

        // DialogResult is set before Close so a ShowDialog caller sees OK and can read the new
        // Config.
        this.DialogResult = DialogResult.OK;
        this.Close();
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
        // The designer also gives btnCancel DialogResult.Cancel. Setting it here matters for
        // Cancel(), which calls this handler without a click.
        this.DialogResult = DialogResult.Cancel;
        this.Close();
    }

    protected override void Dispose(bool disposing)
    {
        // Components are released only when disposing is true; the base call runs in both cases.
        if (disposing)
        {
            if (components != null)
            {
                components.Dispose();
            }
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Designer-built layout. It checks strobe and starting-point nut by default, and the
    /// constructor then overrides both from the loaded config. In the decimal arrays, 65536 in the
    /// fourth element sets one decimal place, so {1,0,0,65536} is 0.1 and {11,0,0,65536} is 1.1.
    /// The ranges are: locations 3 to 16, RPM bounds 300 to 100000 in steps of 100, thresholds 0.1
    /// to 28, circumference 300 to 2000, stacked nuts 1 to 10, and captures at least 5.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BalanceSelection));
        this.tlpnlRoot = new System.Windows.Forms.TableLayoutPanel();
        this.tlpnlBalanceMethod = new System.Windows.Forms.TableLayoutPanel();
        this.rbDualNut = new System.Windows.Forms.RadioButton();
        this.rbJubileClip = new System.Windows.Forms.RadioButton();
        this.rbFreeStartingPoint = new System.Windows.Forms.RadioButton();
        this.rbStartingPointNut = new System.Windows.Forms.RadioButton();
        this.tlpnlStrobeOrLag = new System.Windows.Forms.TableLayoutPanel();
        this.rbLagPhaseBalancing = new System.Windows.Forms.RadioButton();
        this.rbStrobeBalancing = new System.Windows.Forms.RadioButton();
        this.tlpnlSettings = new System.Windows.Forms.TableLayoutPanel();
        this.lblNumberingDirection = new System.Windows.Forms.Label();
        this.chbSplityWeights = new System.Windows.Forms.CheckBox();
        this.lblSplitWeights = new System.Windows.Forms.Label();
        this.nupdNumberOfLocations = new System.Windows.Forms.NumericUpDown();
        this.lblNumberOfLocations = new System.Windows.Forms.Label();
        this.lblPropShaftCalibrationWeight = new System.Windows.Forms.Label();
        this.lblAvailableWeights = new System.Windows.Forms.Label();
        this.tbAvailableWeights = new System.Windows.Forms.TextBox();
        this.nupdTrialweight = new System.Windows.Forms.NumericUpDown();
        this.lblDesiredRPMHigh = new System.Windows.Forms.Label();
        this.nupdDesiredRPM = new System.Windows.Forms.NumericUpDown();
        this.nupdDesiredVariance = new System.Windows.Forms.NumericUpDown();
        this.lblDesiredRPM = new System.Windows.Forms.Label();
        this.lblInbalanceThreshLow = new System.Windows.Forms.Label();
        this.nupdinbalanceLowThresh = new System.Windows.Forms.NumericUpDown();
        this.lblInbalanceThreshHigh = new System.Windows.Forms.Label();
        this.nupdInbalanceHighThresh = new System.Windows.Forms.NumericUpDown();
        this.lblNumberOfCaptures = new System.Windows.Forms.Label();
        this.nupdNumberOfCaptures = new System.Windows.Forms.NumericUpDown();
        this.cbNumberingDirection = new System.Windows.Forms.ComboBox();
        this.lblDisplayMode = new System.Windows.Forms.Label();
        this.cbDisplayMode = new System.Windows.Forms.ComboBox();
        this.lblLinearCircumference = new System.Windows.Forms.Label();
        this.nupdLinearCircumference = new System.Windows.Forms.NumericUpDown();
        this.lblUnits = new System.Windows.Forms.Label();
        this.cbUnit = new PropshaftBalancing.Controls.AdvancedComboBox();
        this.lblMaximumNumberOfWeights = new System.Windows.Forms.Label();
        this.nupdMaxNuts = new System.Windows.Forms.NumericUpDown();
        this.lblNumberingDirection2 = new System.Windows.Forms.Label();
        this.lblNumberOfLocations2 = new System.Windows.Forms.Label();
        this.tlpnlTerminatingButtons = new System.Windows.Forms.TableLayoutPanel();
        this.btnOk = new System.Windows.Forms.Button();
        this.btnCancel = new System.Windows.Forms.Button();
        this.nupdNumberOfLocations2 = new System.Windows.Forms.NumericUpDown();
        this.cbNumberingDirection2 = new System.Windows.Forms.ComboBox();
        this.tlpnlRoot.SuspendLayout();
        this.tlpnlBalanceMethod.SuspendLayout();
        this.tlpnlStrobeOrLag.SuspendLayout();
        this.tlpnlSettings.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.nupdNumberOfLocations)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.nupdTrialweight)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.nupdDesiredRPM)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.nupdDesiredVariance)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.nupdinbalanceLowThresh)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.nupdInbalanceHighThresh)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.nupdNumberOfCaptures)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.nupdLinearCircumference)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.nupdMaxNuts)).BeginInit();
        this.tlpnlTerminatingButtons.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.nupdNumberOfLocations2)).BeginInit();
        this.SuspendLayout();
        // 
        // tlpnlRoot
        // 
        resources.ApplyResources(this.tlpnlRoot, "tlpnlRoot");
        this.tlpnlRoot.Controls.Add(this.tlpnlBalanceMethod, 0, 1);
        this.tlpnlRoot.Controls.Add(this.tlpnlStrobeOrLag, 0, 0);
        this.tlpnlRoot.Controls.Add(this.tlpnlSettings, 0, 2);
        this.tlpnlRoot.Controls.Add(this.tlpnlTerminatingButtons, 0, 3);
        this.tlpnlRoot.Name = "tlpnlRoot";
        // 
        // tlpnlBalanceMethod
        // 
        resources.ApplyResources(this.tlpnlBalanceMethod, "tlpnlBalanceMethod");
        this.tlpnlBalanceMethod.Controls.Add(this.rbDualNut, 0, 0);
        this.tlpnlBalanceMethod.Controls.Add(this.rbJubileClip, 0, 0);
        this.tlpnlBalanceMethod.Controls.Add(this.rbFreeStartingPoint, 0, 0);
        this.tlpnlBalanceMethod.Controls.Add(this.rbStartingPointNut, 0, 0);
        this.tlpnlBalanceMethod.Name = "tlpnlBalanceMethod";
        // 
        // rbDualNut
        // 
        resources.ApplyResources(this.rbDualNut, "rbDualNut");
        this.rbDualNut.Name = "rbDualNut";
        this.rbDualNut.UseVisualStyleBackColor = true;
        this.rbDualNut.CheckedChanged += new System.EventHandler(this.rbDualNut_CheckedChanged);
        // 
        // rbJubileClip
        // 
        resources.ApplyResources(this.rbJubileClip, "rbJubileClip");
        this.rbJubileClip.Name = "rbJubileClip";
        this.rbJubileClip.UseVisualStyleBackColor = true;
        this.rbJubileClip.CheckedChanged += new System.EventHandler(this.rbStartingPointNut_CheckedChanged);
        // 
        // rbFreeStartingPoint
        // 
        resources.ApplyResources(this.rbFreeStartingPoint, "rbFreeStartingPoint");
        this.rbFreeStartingPoint.Name = "rbFreeStartingPoint";
        this.rbFreeStartingPoint.UseVisualStyleBackColor = true;
        this.rbFreeStartingPoint.CheckedChanged += new System.EventHandler(this.rbStartingPointNut_CheckedChanged);
        // 
        // rbStartingPointNut
        // 
        resources.ApplyResources(this.rbStartingPointNut, "rbStartingPointNut");
        this.rbStartingPointNut.Checked = true;
        this.rbStartingPointNut.Name = "rbStartingPointNut";
        this.rbStartingPointNut.UseVisualStyleBackColor = true;
        this.rbStartingPointNut.CheckedChanged += new System.EventHandler(this.rbStartingPointNut_CheckedChanged);
        // 
        // tlpnlStrobeOrLag
        // 
        resources.ApplyResources(this.tlpnlStrobeOrLag, "tlpnlStrobeOrLag");
        this.tlpnlStrobeOrLag.Controls.Add(this.rbLagPhaseBalancing, 1, 0);
        this.tlpnlStrobeOrLag.Controls.Add(this.rbStrobeBalancing, 0, 0);
        this.tlpnlStrobeOrLag.Name = "tlpnlStrobeOrLag";
        // 
        // rbLagPhaseBalancing
        // 
        resources.ApplyResources(this.rbLagPhaseBalancing, "rbLagPhaseBalancing");
        this.rbLagPhaseBalancing.Name = "rbLagPhaseBalancing";
        this.rbLagPhaseBalancing.UseVisualStyleBackColor = true;
        // 
        // rbStrobeBalancing
        // 
        resources.ApplyResources(this.rbStrobeBalancing, "rbStrobeBalancing");
        this.rbStrobeBalancing.Checked = true;
        this.rbStrobeBalancing.Name = "rbStrobeBalancing";
        this.rbStrobeBalancing.TabStop = true;
        this.rbStrobeBalancing.UseVisualStyleBackColor = true;
        // 
        // tlpnlSettings
        // 
        resources.ApplyResources(this.tlpnlSettings, "tlpnlSettings");
        this.tlpnlSettings.Controls.Add(this.lblNumberingDirection, 0, 12);
        this.tlpnlSettings.Controls.Add(this.chbSplityWeights, 1, 11);
        this.tlpnlSettings.Controls.Add(this.lblSplitWeights, 0, 11);
        this.tlpnlSettings.Controls.Add(this.nupdNumberOfLocations, 1, 10);
        this.tlpnlSettings.Controls.Add(this.lblNumberOfLocations, 0, 10);
        this.tlpnlSettings.Controls.Add(this.lblPropShaftCalibrationWeight, 0, 1);
        this.tlpnlSettings.Controls.Add(this.lblAvailableWeights, 0, 0);
        this.tlpnlSettings.Controls.Add(this.tbAvailableWeights, 1, 0);
        this.tlpnlSettings.Controls.Add(this.nupdTrialweight, 1, 1);
        this.tlpnlSettings.Controls.Add(this.lblDesiredRPMHigh, 0, 6);
        this.tlpnlSettings.Controls.Add(this.nupdDesiredRPM, 1, 6);
        this.tlpnlSettings.Controls.Add(this.nupdDesiredVariance, 1, 5);
        this.tlpnlSettings.Controls.Add(this.lblDesiredRPM, 0, 5);
        this.tlpnlSettings.Controls.Add(this.lblInbalanceThreshLow, 0, 3);
        this.tlpnlSettings.Controls.Add(this.nupdinbalanceLowThresh, 1, 3);
        this.tlpnlSettings.Controls.Add(this.lblInbalanceThreshHigh, 0, 4);
        this.tlpnlSettings.Controls.Add(this.nupdInbalanceHighThresh, 1, 4);
        this.tlpnlSettings.Controls.Add(this.lblNumberOfCaptures, 0, 7);
        this.tlpnlSettings.Controls.Add(this.nupdNumberOfCaptures, 1, 7);
        this.tlpnlSettings.Controls.Add(this.cbNumberingDirection, 1, 12);
        this.tlpnlSettings.Controls.Add(this.lblDisplayMode, 0, 9);
        this.tlpnlSettings.Controls.Add(this.cbDisplayMode, 1, 9);
        this.tlpnlSettings.Controls.Add(this.lblLinearCircumference, 0, 8);
        this.tlpnlSettings.Controls.Add(this.nupdLinearCircumference, 1, 8);
        this.tlpnlSettings.Controls.Add(this.lblUnits, 0, 2);
        this.tlpnlSettings.Controls.Add(this.cbUnit, 1, 2);
        this.tlpnlSettings.Controls.Add(this.lblMaximumNumberOfWeights, 0, 13);
        this.tlpnlSettings.Controls.Add(this.nupdMaxNuts, 1, 13);
        this.tlpnlSettings.Controls.Add(this.lblNumberingDirection2, 0, 15);
        this.tlpnlSettings.Controls.Add(this.lblNumberOfLocations2, 0, 14);
        this.tlpnlSettings.Controls.Add(this.nupdNumberOfLocations2, 1, 14);
        this.tlpnlSettings.Controls.Add(this.cbNumberingDirection2, 1, 15);
        this.tlpnlSettings.Name = "tlpnlSettings";
        // 
        // lblNumberingDirection
        // 
        resources.ApplyResources(this.lblNumberingDirection, "lblNumberingDirection");
        this.lblNumberingDirection.Name = "lblNumberingDirection";
        // 
        // chbSplityWeights
        // 
        resources.ApplyResources(this.chbSplityWeights, "chbSplityWeights");
        this.chbSplityWeights.Checked = true;
        this.chbSplityWeights.CheckState = System.Windows.Forms.CheckState.Checked;
        this.chbSplityWeights.Name = "chbSplityWeights";
        this.chbSplityWeights.UseVisualStyleBackColor = true;
        // 
        // lblSplitWeights
        // 
        resources.ApplyResources(this.lblSplitWeights, "lblSplitWeights");
        this.lblSplitWeights.Name = "lblSplitWeights";
        // 
        // nupdNumberOfLocations
        // 
        resources.ApplyResources(this.nupdNumberOfLocations, "nupdNumberOfLocations");
        this.nupdNumberOfLocations.Maximum = new decimal(new int[] {
                16,
                0,
                0,
                0});
        this.nupdNumberOfLocations.Minimum = new decimal(new int[] {
                3,
                0,
                0,
                0});
        this.nupdNumberOfLocations.Name = "nupdNumberOfLocations";
        this.nupdNumberOfLocations.Value = new decimal(new int[] {
                6,
                0,
                0,
                0});
        // 
        // lblNumberOfLocations
        // 
        resources.ApplyResources(this.lblNumberOfLocations, "lblNumberOfLocations");
        this.lblNumberOfLocations.Name = "lblNumberOfLocations";
        // 
        // lblPropShaftCalibrationWeight
        // 
        resources.ApplyResources(this.lblPropShaftCalibrationWeight, "lblPropShaftCalibrationWeight");
        this.lblPropShaftCalibrationWeight.Name = "lblPropShaftCalibrationWeight";
        // 
        // lblAvailableWeights
        // 
        resources.ApplyResources(this.lblAvailableWeights, "lblAvailableWeights");
        this.lblAvailableWeights.Name = "lblAvailableWeights";
        // 
        // tbAvailableWeights
        // 
        resources.ApplyResources(this.tbAvailableWeights, "tbAvailableWeights");
        this.tbAvailableWeights.Name = "tbAvailableWeights";
        // 
        // nupdTrialweight
        // 
        this.nupdTrialweight.DecimalPlaces = 1;
        this.nupdTrialweight.Increment = new decimal(new int[] {
                1,
                0,
                0,
                65536});
        resources.ApplyResources(this.nupdTrialweight, "nupdTrialweight");
        this.nupdTrialweight.Maximum = new decimal(new int[] {
                100,
                0,
                0,
                0});
        this.nupdTrialweight.Minimum = new decimal(new int[] {
                1,
                0,
                0,
                0});
        this.nupdTrialweight.Name = "nupdTrialweight";
        this.nupdTrialweight.Value = new decimal(new int[] {
                5,
                0,
                0,
                65536});
        // 
        // lblDesiredRPMHigh
        // 
        resources.ApplyResources(this.lblDesiredRPMHigh, "lblDesiredRPMHigh");
        this.lblDesiredRPMHigh.Name = "lblDesiredRPMHigh";
        // 
        // nupdDesiredRPM
        // 
        this.nupdDesiredRPM.Increment = new decimal(new int[] {
                100,
                0,
                0,
                0});
        resources.ApplyResources(this.nupdDesiredRPM, "nupdDesiredRPM");
        this.nupdDesiredRPM.Maximum = new decimal(new int[] {
                100000,
                0,
                0,
                0});
        this.nupdDesiredRPM.Minimum = new decimal(new int[] {
                300,
                0,
                0,
                0});
        this.nupdDesiredRPM.Name = "nupdDesiredRPM";
        this.nupdDesiredRPM.Value = new decimal(new int[] {
                1100,
                0,
                0,
                0});
        // 
        // nupdDesiredVariance
        // 
        this.nupdDesiredVariance.Increment = new decimal(new int[] {
                100,
                0,
                0,
                0});
        resources.ApplyResources(this.nupdDesiredVariance, "nupdDesiredVariance");
        this.nupdDesiredVariance.Maximum = new decimal(new int[] {
                100000,
                0,
                0,
                0});
        this.nupdDesiredVariance.Minimum = new decimal(new int[] {
                300,
                0,
                0,
                0});
        this.nupdDesiredVariance.Name = "nupdDesiredVariance";
        this.nupdDesiredVariance.Value = new decimal(new int[] {
                900,
                0,
                0,
                0});
        // 
        // lblDesiredRPM
        // 
        resources.ApplyResources(this.lblDesiredRPM, "lblDesiredRPM");
        this.lblDesiredRPM.Name = "lblDesiredRPM";
        // 
        // lblInbalanceThreshLow
        // 
        resources.ApplyResources(this.lblInbalanceThreshLow, "lblInbalanceThreshLow");
        this.lblInbalanceThreshLow.Name = "lblInbalanceThreshLow";
        // 
        // nupdinbalanceLowThresh
        // 
        this.nupdinbalanceLowThresh.DecimalPlaces = 1;
        this.nupdinbalanceLowThresh.Increment = new decimal(new int[] {
                1,
                0,
                0,
                65536});
        resources.ApplyResources(this.nupdinbalanceLowThresh, "nupdinbalanceLowThresh");
        this.nupdinbalanceLowThresh.Maximum = new decimal(new int[] {
                28,
                0,
                0,
                0});
        this.nupdinbalanceLowThresh.Minimum = new decimal(new int[] {
                1,
                0,
                0,
                65536});
        this.nupdinbalanceLowThresh.Name = "nupdinbalanceLowThresh";
        this.nupdinbalanceLowThresh.Value = new decimal(new int[] {
                11,
                0,
                0,
                65536});
        // 
        // lblInbalanceThreshHigh
        // 
        resources.ApplyResources(this.lblInbalanceThreshHigh, "lblInbalanceThreshHigh");
        this.lblInbalanceThreshHigh.Name = "lblInbalanceThreshHigh";
        // 
        // nupdInbalanceHighThresh
        // 
        this.nupdInbalanceHighThresh.DecimalPlaces = 1;
        this.nupdInbalanceHighThresh.Increment = new decimal(new int[] {
                1,
                0,
                0,
                65536});
        resources.ApplyResources(this.nupdInbalanceHighThresh, "nupdInbalanceHighThresh");
        this.nupdInbalanceHighThresh.Maximum = new decimal(new int[] {
                28,
                0,
                0,
                0});
        this.nupdInbalanceHighThresh.Minimum = new decimal(new int[] {
                1,
                0,
                0,
                65536});
        this.nupdInbalanceHighThresh.Name = "nupdInbalanceHighThresh";
        this.nupdInbalanceHighThresh.Value = new decimal(new int[] {
                10,
                0,
                0,
                0});
        // 
        // lblNumberOfCaptures
        // 
        resources.ApplyResources(this.lblNumberOfCaptures, "lblNumberOfCaptures");
        this.lblNumberOfCaptures.Name = "lblNumberOfCaptures";
        // 
        // nupdNumberOfCaptures
        // 
        resources.ApplyResources(this.nupdNumberOfCaptures, "nupdNumberOfCaptures");
        this.nupdNumberOfCaptures.Minimum = new decimal(new int[] {
                5,
                0,
                0,
                0});
        this.nupdNumberOfCaptures.Name = "nupdNumberOfCaptures";
        this.nupdNumberOfCaptures.Value = new decimal(new int[] {
                16,
                0,
                0,
                0});
        // 
        // cbNumberingDirection
        // 
        this.cbNumberingDirection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cbNumberingDirection.FormattingEnabled = true;
        this.cbNumberingDirection.Items.AddRange(new object[] {
            resources.GetString("cbNumberingDirection.Items"),
            resources.GetString("cbNumberingDirection.Items1")});
        resources.ApplyResources(this.cbNumberingDirection, "cbNumberingDirection");
        this.cbNumberingDirection.Name = "cbNumberingDirection";
        // 
        // lblDisplayMode
        // 
        resources.ApplyResources(this.lblDisplayMode, "lblDisplayMode");
        this.lblDisplayMode.Name = "lblDisplayMode";
        // 
        // cbDisplayMode
        // 
        this.cbDisplayMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cbDisplayMode.FormattingEnabled = true;
        this.cbDisplayMode.Items.AddRange(new object[] {
            resources.GetString("cbDisplayMode.Items"),
            resources.GetString("cbDisplayMode.Items1")});
        resources.ApplyResources(this.cbDisplayMode, "cbDisplayMode");
        this.cbDisplayMode.Name = "cbDisplayMode";
        this.cbDisplayMode.SelectedIndexChanged += new System.EventHandler(this.cbDisplayMode_SelectedIndexChanged);
        // 
        // lblLinearCircumference
        // 
        resources.ApplyResources(this.lblLinearCircumference, "lblLinearCircumference");
        this.lblLinearCircumference.Name = "lblLinearCircumference";
        // 
        // nupdLinearCircumference
        // 
        this.nupdLinearCircumference.Increment = new decimal(new int[] {
                10,
                0,
                0,
                0});
        resources.ApplyResources(this.nupdLinearCircumference, "nupdLinearCircumference");
        this.nupdLinearCircumference.Maximum = new decimal(new int[] {
                2000,
                0,
                0,
                0});
        this.nupdLinearCircumference.Minimum = new decimal(new int[] {
                300,
                0,
                0,
                0});
        this.nupdLinearCircumference.Name = "nupdLinearCircumference";
        this.nupdLinearCircumference.Value = new decimal(new int[] {
                400,
                0,
                0,
                0});
        // 
        // lblUnits
        // 
        resources.ApplyResources(this.lblUnits, "lblUnits");
        this.lblUnits.Name = "lblUnits";
        // 
        // cbUnit
        // 
        this.cbUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cbUnit.FormattingEnabled = true;
        this.cbUnit.Items.AddRange(new object[] {
            resources.GetString("cbUnit.Items"),
            resources.GetString("cbUnit.Items1"),
            resources.GetString("cbUnit.Items2")});
        resources.ApplyResources(this.cbUnit, "cbUnit");
        this.cbUnit.Name = "cbUnit";
        this.cbUnit.SelectedIndexChanged += new System.EventHandler(this.cbUnit_SelectedIndexChanged);
        // 
        // lblMaximumNumberOfWeights
        // 
        resources.ApplyResources(this.lblMaximumNumberOfWeights, "lblMaximumNumberOfWeights");
        this.lblMaximumNumberOfWeights.Name = "lblMaximumNumberOfWeights";
        // 
        // nupdMaxNuts
        // 
        resources.ApplyResources(this.nupdMaxNuts, "nupdMaxNuts");
        this.nupdMaxNuts.Maximum = new decimal(new int[] {
                10,
                0,
                0,
                0});
        this.nupdMaxNuts.Minimum = new decimal(new int[] {
                1,
                0,
                0,
                0});
        this.nupdMaxNuts.Name = "nupdMaxNuts";
        this.nupdMaxNuts.Value = new decimal(new int[] {
                6,
                0,
                0,
                0});
        // 
        // lblNumberingDirection2
        // 
        resources.ApplyResources(this.lblNumberingDirection2, "lblNumberingDirection2");
        this.lblNumberingDirection2.Name = "lblNumberingDirection2";
        // 
        // lblNumberOfLocations2
        // 
        resources.ApplyResources(this.lblNumberOfLocations2, "lblNumberOfLocations2");
        this.lblNumberOfLocations2.Name = "lblNumberOfLocations2";
        // 
        // tlpnlTerminatingButtons
        // 
        resources.ApplyResources(this.tlpnlTerminatingButtons, "tlpnlTerminatingButtons");
        this.tlpnlTerminatingButtons.Controls.Add(this.btnOk, 2, 0);
        this.tlpnlTerminatingButtons.Controls.Add(this.btnCancel, 1, 0);
        this.tlpnlTerminatingButtons.Name = "tlpnlTerminatingButtons";
        // 
        // btnOk
        // 
        resources.ApplyResources(this.btnOk, "btnOk");
        this.btnOk.Name = "btnOk";
        this.btnOk.UseVisualStyleBackColor = true;
        this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
        // 
        // btnCancel
        // 
        resources.ApplyResources(this.btnCancel, "btnCancel");
        this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.btnCancel.Name = "btnCancel";
        this.btnCancel.UseVisualStyleBackColor = true;
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        // 
        // nupdNumberOfLocations2
        // 
        resources.ApplyResources(this.nupdNumberOfLocations2, "nupdNumberOfLocations2");
        this.nupdNumberOfLocations2.Maximum = new decimal(new int[] {
                16,
                0,
                0,
                0});
        this.nupdNumberOfLocations2.Minimum = new decimal(new int[] {
                3,
                0,
                0,
                0});
        this.nupdNumberOfLocations2.Name = "nupdNumberOfLocations2";
        this.nupdNumberOfLocations2.Value = new decimal(new int[] {
                6,
                0,
                0,
                0});
        // 
        // cbNumberingDirection2
        // 
        this.cbNumberingDirection2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cbNumberingDirection2.FormattingEnabled = true;
        this.cbNumberingDirection2.Items.AddRange(new object[] {
            resources.GetString("cbNumberingDirection2.Items"),
            resources.GetString("cbNumberingDirection2.Items1")});
        resources.ApplyResources(this.cbNumberingDirection2, "cbNumberingDirection2");
        this.cbNumberingDirection2.Name = "cbNumberingDirection2";
        // 
        // BalanceSelection
        // 
        this.AcceptButton = this.btnOk;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.btnCancel;
        this.Controls.Add(this.tlpnlRoot);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
        this.Name = "BalanceSelection";
        this.tlpnlRoot.ResumeLayout(false);
        this.tlpnlRoot.PerformLayout();
        this.tlpnlBalanceMethod.ResumeLayout(false);
        this.tlpnlBalanceMethod.PerformLayout();
        this.tlpnlStrobeOrLag.ResumeLayout(false);
        this.tlpnlStrobeOrLag.PerformLayout();
        this.tlpnlSettings.ResumeLayout(false);
        this.tlpnlSettings.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.nupdNumberOfLocations)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.nupdTrialweight)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.nupdDesiredRPM)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.nupdDesiredVariance)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.nupdinbalanceLowThresh)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.nupdInbalanceHighThresh)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.nupdNumberOfCaptures)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.nupdLinearCircumference)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.nupdMaxNuts)).EndInit();
        this.tlpnlTerminatingButtons.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.nupdNumberOfLocations2)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    /// <summary>
    /// Designer container; Dispose releases it only when it is not null.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.TableLayoutPanel tlpnlRoot;
    private System.Windows.Forms.TableLayoutPanel tlpnlBalanceMethod;
    private System.Windows.Forms.RadioButton rbJubileClip;
    private System.Windows.Forms.RadioButton rbFreeStartingPoint;
    private System.Windows.Forms.RadioButton rbStartingPointNut;
    private System.Windows.Forms.TableLayoutPanel tlpnlStrobeOrLag;
    private System.Windows.Forms.RadioButton rbLagPhaseBalancing;
    private System.Windows.Forms.RadioButton rbStrobeBalancing;
    private System.Windows.Forms.TableLayoutPanel tlpnlSettings;
    private System.Windows.Forms.NumericUpDown nupdDesiredRPM;
    private System.Windows.Forms.Label lblDesiredRPMHigh;
    private System.Windows.Forms.NumericUpDown nupdDesiredVariance;
    private System.Windows.Forms.Label lblDesiredRPM;
    private System.Windows.Forms.Label lblPropShaftCalibrationWeight;
    private System.Windows.Forms.Label lblAvailableWeights;
    private System.Windows.Forms.TextBox tbAvailableWeights;
    private System.Windows.Forms.NumericUpDown nupdTrialweight;
    private System.Windows.Forms.Label lblInbalanceThreshLow;
    private System.Windows.Forms.NumericUpDown nupdinbalanceLowThresh;
    private System.Windows.Forms.Label lblInbalanceThreshHigh;
    private System.Windows.Forms.NumericUpDown nupdInbalanceHighThresh;
    private System.Windows.Forms.Label lblNumberOfCaptures;
    private System.Windows.Forms.NumericUpDown nupdNumberOfCaptures;
    private System.Windows.Forms.Label lblNumberingDirection;
    private System.Windows.Forms.CheckBox chbSplityWeights;
    private System.Windows.Forms.Label lblSplitWeights;
    private System.Windows.Forms.NumericUpDown nupdNumberOfLocations;
    private System.Windows.Forms.Label lblNumberOfLocations;
    private System.Windows.Forms.ComboBox cbNumberingDirection;
    private System.Windows.Forms.Button btnOk;
    private System.Windows.Forms.TableLayoutPanel tlpnlTerminatingButtons;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.Label lblDisplayMode;
    private System.Windows.Forms.ComboBox cbDisplayMode;
    private System.Windows.Forms.Label lblLinearCircumference;
    private System.Windows.Forms.NumericUpDown nupdLinearCircumference;
    private System.Windows.Forms.Label lblUnits;
    private PropshaftBalancing.Controls.AdvancedComboBox cbUnit;
    private System.Windows.Forms.Label lblMaximumNumberOfWeights;
    private System.Windows.Forms.NumericUpDown nupdMaxNuts;
    private System.Windows.Forms.RadioButton rbDualNut;
    private System.Windows.Forms.Label lblNumberingDirection2;
    private System.Windows.Forms.Label lblNumberOfLocations2;
    /// <summary>
    /// Second location count and numbering direction, in rows 14 and 15. They are used only on the
    /// dual-nut paths of the constructor and btnOk_Click.
    /// </summary>
    private System.Windows.Forms.NumericUpDown nupdNumberOfLocations2;
    private System.Windows.Forms.ComboBox cbNumberingDirection2;
}
