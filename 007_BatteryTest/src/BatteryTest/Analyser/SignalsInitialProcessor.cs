/*
 * Checks the raw battery voltage and current, corrects their polarity, removes the current's
 * starting offset and builds filtered copies for later steps. Run throws when either input is
 * null, when the two recordings together span too short a time, or when both signals barely vary.
 * Polarity correction inverts the signals inside analyzer.Args itself, so the caller's data
 * changes. Offset removal happens before filtering, so the filtered currents start from the
 * corrected baseline.
 */
using BatteryTest.Interfaces;
using MelnoZa.Common;
using BrivaVik;
using BrivaVik.Filters;
using BrivaVik.Signals;
using System;

namespace BatteryTest.Analyser
{
  public class SignalsInitialProcessor : IProcessingStep
  {
    private BrivaVik.Signals.SignalF batteryCurrent;
    private BrivaVik.Signals.SignalF batteryCurrentLLP;
    private BrivaVik.Signals.SignalF batteryCurrentLP;
    private BrivaVik.Signals.SignalF batteryVoltage;
    private BrivaVik.Signals.SignalF batteryVoltageLP;

    public BrivaVik.Signals.SignalF BatteryCurrent
    {
      get => batteryCurrent;
      set => batteryCurrent = value;
    }

    public BrivaVik.Signals.SignalF BatteryCurrentLLP
    {
      get => batteryCurrentLLP;
      set => batteryCurrentLLP = value;
    }

    public BrivaVik.Signals.SignalF BatteryCurrentLP
    {
      get => batteryCurrentLP;
      set => batteryCurrentLP = value;
    }

    public BrivaVik.Signals.SignalF BatteryVoltage
    {
      get => batteryVoltage;
      set => batteryVoltage = value;
    }

    public BrivaVik.Signals.SignalF BatteryVoltageLP
    {
      get => batteryVoltageLP;
      set => batteryVoltageLP = value;
    }

    public void Run(BatteryTestAnalyser analyzer)
    {
      if (analyzer.Args.BatteryVoltage == null)
        throw new VoltageNullException();
      if (analyzer.Args.BatteryCurrent == null)
        throw new CurrentNullException();
      // Inverted in place before conversion, so the converted copy and every later reader of Args
      // see the corrected polarity.
      if (analyzer.Args.BatteryVoltage.RangeY.Low < ConstantData.GetDouble(58))
        analyzer.Args.BatteryVoltage.Invert();
      // Inverts the current when its minimum plus maximum, divided by constant 9, falls below
      // constant 45.
      if ((analyzer.Args.BatteryCurrent.RangeY.Low + analyzer.Args.BatteryCurrent.RangeY.High) / ConstantData.GetDouble(9) < ConstantData.GetDouble(45))
        analyzer.Args.BatteryCurrent.Invert();
      BatteryVoltage = BrivaVik.Signals.SignalF.Convert(analyzer.Args.BatteryVoltage);
      BatteryCurrent = BrivaVik.Signals.SignalF.Convert(analyzer.Args.BatteryCurrent);
      // Uses the union of both x-ranges, so this throws only when the combined span is shorter
      // than constant 0.
      if (BatteryVoltage.RangeX.Union(BatteryCurrent.RangeX).Length < ConstantData.GetDouble(0))
        throw new NotEnoughDataException();

      // The average current over x from 0 to 1 is treated as offset and subtracted from every
      // sample. For example, a window average of 0.8 A turns a 250.8 A sample into 250.0 A.
      BrivaVik.Signals.SignalF offsetWindow = new BrivaVik.Signals.SignalF(BatteryCurrent, 0, 1);
      float offset = BrivaVik.ArrayTools.Average(offsetWindow.Data);
      for (int index = 0; index < BatteryCurrent.Data.Length; ++index)
        BatteryCurrent.Data[index] -= offset;
      // Called after Data is edited directly and before RangeY is read below.
      BatteryCurrent.Invalidate();

      // Both signals must vary too little to throw; one signal moving enough is sufficient to
      // continue.
      if (BatteryVoltage.RangeY.Length < ConstantData.GetDouble(9) && BatteryCurrent.RangeY.Length < ConstantData.GetDouble(10))
        throw new CheckConnectionsException();

      BrivaVik.Filters.FilterF lowPass = FilterF.LowPass(ConstantData.GetDouble(19), ConstantData.GetDouble(14) / analyzer.Args.BatteryVoltage.ScaleX);
      // Differs from lowPass only in using constant 59 instead of 19. Its output is
      // BatteryCurrentLLP.
      BrivaVik.Filters.FilterF slowLowPass = FilterF.LowPass(ConstantData.GetDouble(59), ConstantData.GetDouble(14) / analyzer.Args.BatteryVoltage.ScaleX);
      lowPass.ClearDelayLine(BatteryVoltage.Data[0]);
      slowLowPass.ClearDelayLine(BatteryCurrent.Data[0]);
      BatteryVoltageLP = lowPass.Run(BatteryVoltage);
      // lowPass still holds the voltage's state, so it is reset to the current's first sample
      // before filtering the current.
      lowPass.ClearDelayLine(BatteryCurrent.Data[0]);
      slowLowPass.ClearDelayLine(BatteryCurrent.Data[0]);
      BatteryCurrentLP = lowPass.Run(BatteryCurrent);
      BatteryCurrentLLP = slowLowPass.Run(BatteryCurrent);
    }
  }

  /// <summary>
  /// Thrown at the start of SignalsInitialProcessor.Run when no battery voltage is supplied.
  /// </summary>
  public class VoltageNullException : UserException
  {
  }
}
