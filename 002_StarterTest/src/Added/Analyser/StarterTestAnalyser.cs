using System;

namespace StarterTest.Analyser
{
	/// <summary>
	/// Judges a starter capture. The capture (CaptureController) waits for a quiet second (voltage and current
	/// below 5), finds the starting pulse (the voltage at terminal 30 falling to 1 V or less), records on while
	/// the voltage is restored and hands on the window from 0.2 s before the pulse. The start passes when, in that
	/// window, the voltage rises above the pulse level again and the starter drew more than the quiet current.
	/// </summary>
	public class StarterTestAnalyser
	{
		/// <summary>The voltage at or below which the starting pulse lasts (V), as the capture finds it.</summary>
		public const double PulseVoltage = 1;

		/// <summary>The current above which the starter is drawing current (A): the capture's quiet level.</summary>
		public const double QuietCurrent = 5;

		public StarterTestResult Run(StarterTestArgs args)
		{
			ArgumentNullException.ThrowIfNull(args);

			var voltage = args.BatteryVoltage?.Data;
			var current = args.BatteryCurrent?.Data;
			if (voltage == null || current == null || voltage.Length == 0 || current.Length == 0)
			{
				return new StarterTestResult(StarterTestVerdict.NoData, double.NaN, double.NaN, double.NaN, double.NaN, false);
			}

			int start = Array.FindIndex(voltage, v => v <= PulseVoltage);
			if (start < 0)
			{
				return new StarterTestResult(StarterTestVerdict.Failed, double.NaN, double.NaN, double.NaN, double.NaN, false);
			}

			int end = start;
			double minimumVoltage = double.MaxValue;
			while (end < voltage.Length && voltage[end] <= PulseVoltage)
			{
				minimumVoltage = Math.Min(minimumVoltage, voltage[end]);
				end++;
			}

			bool restored = end < voltage.Length;
			double peakCurrent = double.MinValue;
			for (int i = 0; i < current.Length; i++)
			{
				peakCurrent = Math.Max(peakCurrent, current[i]);
			}

			double sum = 0;
			int count = 0;
			for (int i = start; i < end && i < current.Length; i++, count++)
			{
				sum += current[i];
			}

			var verdict = restored && peakCurrent > QuietCurrent ? StarterTestVerdict.Passed : StarterTestVerdict.Failed;
			return new StarterTestResult(verdict, (end - start) * args.BatteryVoltage.ScaleX, minimumVoltage, peakCurrent, count > 0 ? sum / count : double.NaN, restored);
		}
	}
}
