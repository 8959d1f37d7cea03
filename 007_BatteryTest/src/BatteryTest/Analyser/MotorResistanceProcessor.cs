/*
 * Takes the lowest battery voltage to battery current ratio in a window just after cranking starts
 * and grades it GOOD, NOTGOOD or FAIL against constant thresholds. Error and Result are set only
 * when the filtered signals and a cranking start exist.
 */
using MelnoZa.Common;
using BatteryTest.Interfaces;
using BrivaVik;
using BrivaVik.Signals;
using System;

namespace BatteryTest.Analyser
{
  public class MotorResistanceProcessor : IValueStep, IStepDetails, IProcessingStep, IResultProvider
  {
    private TestResult _result;
    private bool _error;
    private double value;

    public MotorResistanceProcessor()
    {
      Error = true;
    }

    public TestResult Result
    {
      get { return _result; }
      private set { _result = value; }
    }

    public bool Error
    {
      get { return _error; }
      private set { _error = value; }
    }

    public double Value
    {
      get { return value; }
      private set { this.value = value; }
    }

    public string Description
    {
      get { return Properties.Resources.ResourceText051(); }
    }

    public string StringValue
    {
      get { return new Velbebex.Common.EngineeringNumber(Convert.ToSingle(Value), Velbebex.Common.EngineeringUnit.Ohms).ToString(2); }
    }

    public ResultSection Section
    {
      get { return ResultSection.MOTOR; }
    }

    public void Run(BatteryTestAnalyser analyzer)
    {
      // An early return leaves Error true and Result at its default value.
      if (analyzer.Signals.BatteryVoltageLP == null || analyzer.Signals.BatteryCurrentLP == null || analyzer.CrankingTimes.Start == null)
        return;
      SignalF resistance = analyzer.Signals.BatteryVoltageLP / analyzer.Signals.BatteryCurrentLP;

      // Low is the minimum over Start to Start plus constant 54. For example, 9.0 V at 300 A gives
      // 0.03 Ω.
      Value = SignalF.Range(resistance, analyzer.CrankingTimes.Start.Value, analyzer.CrankingTimes.Start.Value + ConstantData.GetDouble(54)).Low;
      // The NOTGOOD band is tested before the FAIL limits. A value that meets both conditions is
      // therefore graded NOTGOOD.
      if (Value > ConstantData.GetDouble(48) && Value < ConstantData.GetDouble(55))
        Result = TestResult.NOTGOOD;
      else if (Value < ConstantData.GetDouble(56) || Value > ConstantData.GetDouble(57))
        Result = TestResult.FAIL;
      else
        Result = TestResult.GOOD;
      Error = false;
    }
  }
}
