/*
 * Reports the highest ground path voltage inside the cranking window, formatted in volts with two
 * digits. Error starts true and clears only once Run completes.
 */
using BatteryTest.Interfaces;
using MelnoZa.Common;
using BrivaVik.Signals;
using System;

namespace BatteryTest.Analyser.ExtendedDrop
{
  public class GroundPathMaxVoltageDropProcessor : IValueStep, IStepDetails, IProcessingStep
  {
    private bool _error;
    private double value;

    public GroundPathMaxVoltageDropProcessor()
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
      get => (BatteryTest.Properties.Resources.ResourceText107().Trim());
    }

    public ResultSection Section
    {
      get => (ResultSection.EXTENDED_DROP);
    }

    public string StringValue
    {
      get => (new Velbebex.Common.EngineeringNumber(Convert.ToSingle(Value), Velbebex.Common.EngineeringUnit.Volts).ToString(2));
    }

    public double Value
    {
      get => (value);
      private set => this.value = value;
    }

    public void Run(BatteryTestAnalyser analyzer)
    {
      // Reads the window cut by ExtraVoltagesProcessor, which sets GroundPathVoltage only when
      // there are exactly two extra voltages. Otherwise this reads whatever value the property
      // already holds.
      Value = analyzer.ExtraVoltages.GroundPathVoltage.RangeY.High;
      Error = false;
    }
  }
}
