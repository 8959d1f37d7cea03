/*
 * Reports the largest voltage drop between the battery and the starter motor positive during
 * cranking, shown in volts. Error starts true and clears when Run completes.
 */
using BatteryTest.Interfaces;
using MelnoZa.Common;
using BrivaVik.Signals;
using System;

namespace BatteryTest.Analyser.ExtendedDrop
{
  public class PositivePathMaxVoltageDropProcessor : IValueStep, IStepDetails, IProcessingStep
  {
    /// <summary>
    /// This initialiser does the same job as the constructors in the sibling steps, so Error reads
    /// true until Run succeeds.
    /// </summary>
    private bool _error = true;
    private double value;

    public bool Error
    {
      get => (_error);
      private set => _error = value;
    }

    public string Description
    {
      get => (BatteryTest.Properties.Resources.ResourceText108().Trim());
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
      // Gives the drop along the positive path at each sample. For example, a battery voltage of
      // 12.0 V against 11.4 V at the starter gives 0.6 V.
      SignalF signalF = analyzer.ExtraVoltages.BatteryVoltageDuringCrankingLP - analyzer.ExtraVoltages.StarterMotorPositiveDuringCranking;
      // The maximum over the whole cranking window, not an average.
      Value = signalF.RangeY.High;
      Error = false;
    }
  }
}
