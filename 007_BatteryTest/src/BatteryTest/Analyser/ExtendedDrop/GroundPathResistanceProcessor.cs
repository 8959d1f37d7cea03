/*
 * Estimates ground path resistance by averaging, over a window after cranking start, the ground
 * path voltage divided by the battery current. The result is shown in ohms. Error stays true until
 * Run completes.
 */
using BatteryTest.Interfaces;
using MelnoZa.Common;
using BrivaVik;
using BrivaVik.Signals;
using System;

namespace BatteryTest.Analyser.ExtendedDrop
{
  public class GroundPathResistanceProcessor : IValueStep, IStepDetails, IProcessingStep
  {
    private bool _error;
    private double value;

    public GroundPathResistanceProcessor()
    {
      Error = true;
    }

    public bool Error
    {
      get => (_error);
      private set => _error = value;
    }

    public string Description
    {
      get => (BatteryTest.Properties.Resources.ResourceText103().Trim());
    }

    public ResultSection Section
    {
      get => (ResultSection.EXTENDED_DROP);
    }

    public string StringValue
    {
      get => (new Velbebex.Common.EngineeringNumber(Convert.ToSingle(Value), Velbebex.Common.EngineeringUnit.Ohms).ToString(2));
    }

    public double Value
    {
      get => (value);
      private set => this.value = value;
    }

    public void Run(BatteryTestAnalyser analyser)
    {
      // Divides sample by sample, with both signals cut to the same cranking window. For example,
      // 0.2 V at 400 A gives 0.0005 Ω.
      SignalF grResistance = analyser.ExtraVoltages.GroundPathVoltage / analyser.ExtraVoltages.BatteryCurrentDuringCrankingLP;
      // The window runs from Start plus constant 60 to Start plus constant 61.
      // PositivePathResistanceProcessor uses the same window, so the two resistances cover the
      // same interval.
      Value = SignalF.Average(grResistance, analyser.CrankingTimes.Start.Value + ConstantData.GetDouble(60), analyser.CrankingTimes.Start.Value + ConstantData.GetDouble(61));
      Error = false;
    }
  }
}
