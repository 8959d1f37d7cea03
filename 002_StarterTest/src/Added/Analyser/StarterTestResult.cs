using System.Globalization;

namespace StarterTest.Analyser
{
	/// <summary>The outcome of a starter test.</summary>
	public enum StarterTestVerdict
	{
		/// <summary>The voltage was restored within the window and the starter drew current.</summary>
		Passed,

		/// <summary>No starting pulse, the voltage not restored within the window, or no starter current.</summary>
		Failed,

		/// <summary>There are no signals to analyse.</summary>
		NoData
	}

	/// <summary>The verdict of a starter test with the figures it rests on; compares equal to its verdict.</summary>
	public sealed class StarterTestResult
	{
		public const StarterTestVerdict Passed = StarterTestVerdict.Passed;

		public StarterTestResult(StarterTestVerdict verdict, double startingPulseTime, double minimumVoltage, double peakCurrent, double meanCurrent, bool voltageRestored)
		{
			Verdict = verdict;
			StartingPulseTime = startingPulseTime;
			MinimumVoltage = minimumVoltage;
			PeakCurrent = peakCurrent;
			MeanCurrent = meanCurrent;
			VoltageRestored = voltageRestored;
		}

		public StarterTestVerdict Verdict { get; }

		/// <summary>How long the voltage stayed at the starting-pulse level (s); to the end of the window when it was not restored.</summary>
		public double StartingPulseTime { get; }

		/// <summary>The lowest voltage during the starting pulse (V).</summary>
		public double MinimumVoltage { get; }

		/// <summary>The highest current in the window (A).</summary>
		public double PeakCurrent { get; }

		/// <summary>The mean current during the starting pulse (A).</summary>
		public double MeanCurrent { get; }

		/// <summary>Whether the voltage at terminal 30 rose above the starting-pulse level again within the window.</summary>
		public bool VoltageRestored { get; }

		public static implicit operator StarterTestVerdict(StarterTestResult result) => result.Verdict;

		public override string ToString()
		{
			if (double.IsNaN(StartingPulseTime))
			{
				return Verdict == StarterTestVerdict.NoData ? "No data" : Verdict + ": no starting pulse";
			}

			return string.Format(CultureInfo.CurrentCulture, "{0}: pulse {1:0.000} s{2}, minimum {3:0.00} V, peak {4:0.0} A, mean {5:0.0} A",
				Verdict, StartingPulseTime, VoltageRestored ? "" : " (voltage not restored)", MinimumVoltage, PeakCurrent, MeanCurrent);
		}
	}
}
