/*
 * Measures how far the battery voltage fell, as the initial reading minus the lowest reading,
 * reported in the battery section.
 */
using System;
using BatteryTest.Interfaces;
using Velbebex.Common;

namespace BatteryTest.Analyser.Battery;

public class VoltageDropProcessor : IValueStep, IStepDetails, IProcessingStep
{
    public VoltageDropProcessor()
    {
        Error = true;
    }

    #region IProcessingStep Members

    public string Description => BatteryTest.Properties.Resources.ResourceText063();

    public double Value { get; private set; }

    /// <summary>
    /// Formatted from Value on every read, in volts to two decimals.
    /// </summary>
    public string StringValue => new EngineeringNumber(Convert.ToSingle(Value), EngineeringUnit.Volts).ToString(2);

    public ResultSection Section => ResultSection.Battery;

    public bool Error { get; private set; }

    #endregion

    public void Run(BatteryTestAnalyser analyzer)
    {
        // If either reading failed, Error stays true from the constructor and Value keeps its
        // default of 0.
        if ((analyzer.InitialVoltage.Error || analyzer.LowestVoltage.Error))
            return;
        Value = analyzer.InitialVoltage.Value - analyzer.LowestVoltage.Value;
        Error = false;
    }
}
