/*
 * Keeps the beam diameter and dial height inputs linked so the dial height is half the diameter,
 * and writes diameter changes to the config scaled by 0.001. It copies the position count straight
 * through. While the checkbox is ticked it disables both inputs and replaces the magnitude unit
 * and thresholds with fixed values, restoring the saved ones when the box is cleared.
 */
using System;
using System.Windows.Forms;
using PropshaftBalancing.Config.Interfaces;
using BrivaVik.Units;
using TSWizards;

namespace PropshaftBalancing.Wizard.Stages;

public partial class NutPlacementConfigStage : MelnoZa.Common.WizardSteps.BaseStepNoHelp {


    private readonly INutPlacementBalanceConfig config;
    /// <summary>
    /// Saved when the box is ticked and restored when it is cleared.
    /// </summary>
    private ImbalanceMagUnit originalMagUnit;
    private double originalLowThresh;
    private double originalHighThresh;

    public NutPlacementConfigStage( INutPlacementBalanceConfig config ) {

        InitializeComponent();
        this.config = config;
        numBeamDiameter.Unit = StaticUnits.Length;
        numMeasurementPositionCount.Value = config.NumberOfPositions;
        numDialHeight.Unit = StaticUnits.Length;
        // These limits are half the diameter limits, so doubling any dial height stays inside the
        // diameter range.
        numDialHeight.Maximum = numBeamDiameter.Maximum * (1M / 2M);
        numDialHeight.Minimum = numBeamDiameter.Minimum * (1M / 2M);
        numDialHeight.ValueChanged += numDialHeight_ValueChanged;
        // A non-positive stored diameter keeps the designer default; for example, 0.05 loads as 50
        // with a dial height of 25.
        if (config.Diameter > 0.0) {
            numBeamDiameter.Value = (decimal) (config.Diameter * 1000.0);
            numDialHeight.Value = numBeamDiameter.Value * (1M / 2M);
            }
        // Hooked only after loading, so the initial values are not written back to the config.
        numBeamDiameter.ValueChanged += numBeamDiameter_ValueChanged;
        }

    private void numDialHeight_ValueChanged( object? sender, EventArgs e ) {
        numBeamDiameter.Value = numDialHeight.Value * 2;
        }
    private void numBeamDiameter_ValueChanged( object? sender, EventArgs e ) {
        // Unhooked so that setting the dial height here does not set the diameter again.
        numDialHeight.ValueChanged -= numDialHeight_ValueChanged;
        config.Diameter = (double) (double) numBeamDiameter.Value * 0.001;
        numDialHeight.Value = numBeamDiameter.Value * (1M / 2M);
        numDialHeight.ValueChanged += numDialHeight_ValueChanged;
        }

    private void label7_TextChanged( object sender, EventArgs e ) {
        config.NumberOfPositions = (int) numMeasurementPositionCount.Value;
        }
    private void chkEnableStrategy2_CheckedChanged( object sender, EventArgs e ) {
        numDialHeight.Enabled = chkEnableDialHeight.Checked == false;
        numBeamDiameter.Enabled = chkEnableDialHeight.Checked == false;
        if (chkEnableDialHeight.Checked) {
            originalMagUnit = config.MagUnit;
            config.MagUnit = ImbalanceMagUnit.Grams;
            originalLowThresh = config.InbalanceLowThresh;
            config.InbalanceLowThresh = (double) 5.0;
            originalHighThresh = config.InbalanceHighThresh;
            config.InbalanceHighThresh = (double) 1500.0;
            }
        else {
            config.MagUnit = originalMagUnit;
            config.InbalanceLowThresh = originalLowThresh;
            config.InbalanceHighThresh = originalHighThresh;
            }
        }
    }
