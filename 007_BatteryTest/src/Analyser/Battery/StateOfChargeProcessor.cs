/*
 * Estimates a battery's state of charge from the analyser's initial voltage and grades it. Run
 * scales the reading to one basic battery and gets the battery type's voltage-to-charge table
 * shifted for temperature from GetBatteryTypeInfo. It interpolates a charge in that table with
 * StateOfCharge, then picks a test result and display text. Error starts true and is cleared only
 * when Run reaches its end, so a failed initial reading leaves the step errored with no result.
 */
using System;
using BatteryTest.Batteries;
using BatteryTest.Interfaces;
using Velbebex.Common;
// ReSharper disable UseObjectOrCollectionInitializer

namespace BatteryTest.Analyser.Battery;

public class StateOfChargeProcessor : IValueStep, IStepDetails, IProcessingStep, IResultProvider
{
    /// <summary>
    /// Only OverCharged's numeric value (1) is used, as the pass threshold in Run.
    /// </summary>
    public enum StateOfChargeState
    {
        Bad_Cell,
        OverCharged,
        Ok
    }

    public StateOfChargeProcessor()
    {
        Error = true;
    }

    #region IProcessingStep Members

    public string Description => Properties.Resources.ResourceText055();
    public double Value { get; private set; }
    public string StringValue { get; private set; }
    public ResultSection Section => ResultSection.Battery;
    public TestResult Result { get; private set; }
    public bool Error { get; private set; }

    #endregion

    public void Run(BatteryTestAnalyser analyzer)
    {
        var firstTimeVoltage = analyzer.InitialVoltage;
        // Returning here leaves Error true and Value, Result and StringValue unset.
        if (firstTimeVoltage.Error)
            return;

        var args = analyzer.Args;
        var sotTables =
            GetBatteryTypeInfo(args.BatteryType, args.CurrentTemperatureInDegreesCelsius);
        // The range spans the shifted table's first and last voltages; only High is used, for the
        // overcharge check below.
        var okStateOfCharge = new BrivaVik.Ranges.RangeD(sotTables[0].Voltage, sotTables[sotTables.Length - 1].Voltage);
        // Divides the reading by the ratio of the system voltage to the basic voltage, so it can
        // be compared with the per-battery table and BadCell limit.
        double batteryVoltage = firstTimeVoltage.Value /
                                  ((int)analyzer.Args.BatterySystemVoltage / BatterySystemVoltageProvider.BasicVoltage);
        // Scales the interpolated charge by 0.1 and truncates toward zero, e.g. 625.8 becomes 62.
        Value = (int)(StateOfCharge(sotTables, batteryVoltage) * 0.1);
        
        // The checks run in order, so the bad-cell limit takes precedence over the other two.
        if (batteryVoltage < args.BatteryType.BadCell)
        {
            Result = TestResult.Replace;
            StringValue = Properties.Resources.ResourceText070();
        }
        else if (batteryVoltage > okStateOfCharge.High * 1.03)
        {
            // Reached when the voltage is more than 3% above the highest shifted table voltage,
            // whatever the computed charge.
            Result = TestResult.Fail;
            StringValue = Properties.Resources.ResourceText079();
        }
        else
        {
            // Compares with OverCharged's numeric value 1, so only a truncated value of 0 fails
            // here.
            if (Value < (int)StateOfChargeState.OverCharged)
                Result = TestResult.Fail;
            else
                Result = TestResult.Pass;

            StringValue = new EngineeringNumber(Convert.ToSingle((int)(Value / (int)StateOfChargeState.OverCharged) * 10), new EngineeringUnit("%", "%", false)).ToString(1);
        }
        Error = false;
    }

    /// <summary>
    /// Piecewise-linear lookup; the table must be in ascending voltage order. Below the first or
    /// above the last entry it returns that end's charge truncated to an integer, and exact matches
    /// after the first entry are truncated too. Between entries it interpolates without truncation,
    /// e.g. between (12.0, 500) and (12.2, 750) a voltage of 12.1 gives 500 + 0.1/0.2*250 = 625.
    /// </summary>
    private static double StateOfCharge(VoltageStateOfCharge[] stateOfChargeTables, double voltage)
    {
        if (voltage < stateOfChargeTables[0].Voltage) return (int)stateOfChargeTables[0].StateOfCharge;
        for (int i = 1; i < stateOfChargeTables.Length; i++)
        {
            if (voltage == stateOfChargeTables[i].Voltage) return (int)stateOfChargeTables[i].StateOfCharge;
            if (voltage < stateOfChargeTables[i].Voltage)
            {
                return stateOfChargeTables[i - 1].StateOfCharge +
                       (voltage - stateOfChargeTables[i - 1].Voltage) /
                       (stateOfChargeTables[i].Voltage - stateOfChargeTables[i - 1].Voltage) *
                       (stateOfChargeTables[i].StateOfCharge -
                        stateOfChargeTables[i - 1].StateOfCharge);
            }
        }
        return (int)stateOfChargeTables[stateOfChargeTables.Length - 1].StateOfCharge;
    }

    /// <summary>
    /// Returns a clone of the battery type's table with a temperature-dependent offset added to its
    /// voltages. TemperatureOffset rows hold a temperature in column 0 and an offset in column 1,
    /// in ascending temperature order, and the offset is interpolated linearly between rows.
    /// </summary>
    private static VoltageStateOfCharge[] GetBatteryTypeInfo(Batteries.Battery battryType, double temperature)
    {
        double offset = 0;
        VoltageStateOfCharge[] vs = (VoltageStateOfCharge[])battryType.StateOfChargeTable.Clone();
        // Clamping to the first and last rows guarantees the loop finds an equal or larger row,
        // and that row 0 can only match by equality, so i - 1 is never negative.
        if (temperature > Batteries.Battery.TemperatureOffset[Batteries.Battery.TemperatureOffset.GetUpperBound(0), 0])
            temperature = Batteries.Battery.TemperatureOffset[Batteries.Battery.TemperatureOffset.GetUpperBound(0), 0];
        if (temperature < Batteries.Battery.TemperatureOffset[Batteries.Battery.TemperatureOffset.GetLowerBound(0), 0])
            temperature = Batteries.Battery.TemperatureOffset[Batteries.Battery.TemperatureOffset.GetLowerBound(0), 0];
        for (int i = 0; i <= Batteries.Battery.TemperatureOffset.GetUpperBound(0); i++)
            if (temperature == Batteries.Battery.TemperatureOffset[i, 0])
            {
                offset = Batteries.Battery.TemperatureOffset[i, 1];
                break;
            }
            else if (temperature < Batteries.Battery.TemperatureOffset[i, 0])
            {
                // E.g. rows (20, 0.0) and (30, -0.1) at 25 degrees give 0.0 + (-0.1)/10*5 = -0.05.
                offset = Batteries.Battery.TemperatureOffset[i - 1, 1] + (Batteries.Battery.TemperatureOffset[i, 1] - Batteries.Battery.TemperatureOffset[i - 1, 1]) / (Batteries.Battery.TemperatureOffset[i, 0] - Batteries.Battery.TemperatureOffset[i - 1, 0]) * (temperature - Batteries.Battery.TemperatureOffset[i - 1, 0]);
                break;
            }
        // Because the first entry is not shifted, the range's low end and StateOfCharge's lower
        // clamp keep the unadjusted voltage.
        for (int i = 1; i < vs.Length; i++)  // index=0 in not relevant
                vs[i].Voltage = vs[i].Voltage + offset;
        return vs;
    }
}
