/*
 * Low-pass filters the optional extra voltage recordings. When there are exactly two, it cuts
 * them, together with the filtered battery voltage and current, to the cranking window for the
 * extended drop steps. Run reads analyzer.Args, analyzer.Signals and analyzer.CrankingTimes, so
 * the filtered battery signals and both cranking times must exist before it runs. Other steps read
 * the cranking-window properties by these names through analyzer.ExtraVoltages.
 */
using BrivaVik.Signals;
using System;
using BatteryTest.Interfaces;
using BrivaVik.Filters;

namespace BatteryTest.Analyser.ExtendedDrop
{
  public class ExtraVoltagesProcessor : IProcessingStep
  {
    private BrivaVik.Signals.SignalF[] extraVoltage;
    private BrivaVik.Signals.SignalF[] extraVoltageLP;
    private BrivaVik.Signals.SignalF batteryVoltageDuringCrankingLP;
    private BrivaVik.Signals.SignalF batteryCurrentDuringCrankingLP;
    private BrivaVik.Signals.SignalF starterMotorPositiveDuringCranking;
    private BrivaVik.Signals.SignalF groundPathVoltage;

    public BrivaVik.Signals.SignalF[] ExtraVoltage
    {
      get => extraVoltage;
      set => extraVoltage = value;
    }

    public BrivaVik.Signals.SignalF[] ExtraVoltageLP
    {
      get => extraVoltageLP;
      set => extraVoltageLP = value;
    }

    public BrivaVik.Signals.SignalF BatteryVoltageDuringCrankingLP
    {
      get => batteryVoltageDuringCrankingLP;
      set => batteryVoltageDuringCrankingLP = value;
    }

    public BrivaVik.Signals.SignalF BatteryCurrentDuringCrankingLP
    {
      get => batteryCurrentDuringCrankingLP;
      set => batteryCurrentDuringCrankingLP = value;
    }

    public BrivaVik.Signals.SignalF StarterMotorPositiveDuringCranking
    {
      get => starterMotorPositiveDuringCranking;
      set => starterMotorPositiveDuringCranking = value;
    }

    public BrivaVik.Signals.SignalF GroundPathVoltage
    {
      get => groundPathVoltage;
      set => groundPathVoltage = value;
    }

    public void Run(BatteryTestAnalyser analyzer)
    {
      BrivaVik.Signals.SignalF groundPath = default;
      // Built with the same constants and the same battery voltage ScaleX as the battery voltage
      // low-pass in SignalsInitialProcessor.
      BrivaVik.Filters.FilterF filterF = FilterF.LowPass(ConstantData.GetDouble(19), ConstantData.GetDouble(14) / analyzer.Args.BatteryVoltage.ScaleX);
      ExtraVoltage = Array.Empty<BrivaVik.Signals.SignalF>();
      // The extra voltages are all-or-nothing: a single null entry discards every one of them.
      if (analyzer.Args.ExtraVoltage != null)
      {
        bool allPresent = true;
        for (int index = 0; index < analyzer.Args.ExtraVoltage.Length; ++index)
        {
          if (analyzer.Args.ExtraVoltage[index] == null)
          {
            allPresent = false;
            break;
          }
        }
        if (allPresent)
          ExtraVoltage = new BrivaVik.Signals.SignalF[analyzer.Args.ExtraVoltage.Length];
        else
        {
          ExtraVoltage = Array.Empty<BrivaVik.Signals.SignalF>();
          // Also empties the shared analyzer.Args.ExtraVoltage, so later readers of Args see no
          // extra voltages either.
          analyzer.Args.ExtraVoltage = Array.Empty<BrivaVik.Signals.Signal>();
        }
      }
      for (int index = 0; index < ExtraVoltage.Length; ++index)
        ExtraVoltage[index] = BrivaVik.Signals.SignalF.Convert(analyzer.Args.ExtraVoltage[index]);
      ExtraVoltageLP = new BrivaVik.Signals.SignalF[ExtraVoltage.Length];
      for (int index = 0; index < ExtraVoltage.Length; ++index)
      {
        if (ExtraVoltage[index] != null)
        {
          // The one filter is reset to each signal's first sample before it runs, so each output
          // starts from its own level and not from the previous signal's state.
          filterF.ClearDelayLine(ExtraVoltage[index].Data[0]);
          ExtraVoltageLP[index] = filterF.Run(ExtraVoltage[index]);
        }
      }
      // Index 0 is used as the starter motor positive and index 1 as the ground path. With any
      // other count, or a null filtered entry, the step returns and the cranking-window properties
      // keep their earlier values, which are null if never set.
      if (ExtraVoltageLP.Length != 2)
        return;
      BrivaVik.Signals.SignalF starterMotorPositive;
      if (ExtraVoltageLP[0] != null && ExtraVoltageLP[1] != null)
        starterMotorPositive = ExtraVoltageLP[0];
      else
        return;
      groundPath = ExtraVoltageLP[1];
      // Start and Stop are read with .Value and are not checked first, so both must be set.
      BatteryVoltageDuringCrankingLP = new BrivaVik.Signals.SignalF(analyzer.Signals.BatteryVoltageLP, analyzer.CrankingTimes.Start.Value, analyzer.CrankingTimes.Stop.Value);
      BatteryCurrentDuringCrankingLP = new BrivaVik.Signals.SignalF(analyzer.Signals.BatteryCurrentLP, analyzer.CrankingTimes.Start.Value, analyzer.CrankingTimes.Stop.Value);
      StarterMotorPositiveDuringCranking = new BrivaVik.Signals.SignalF(starterMotorPositive, analyzer.CrankingTimes.Start.Value, analyzer.CrankingTimes.Stop.Value);
      GroundPathVoltage = new BrivaVik.Signals.SignalF(groundPath, analyzer.CrankingTimes.Start.Value, analyzer.CrankingTimes.Stop.Value);
    }
  }
}
