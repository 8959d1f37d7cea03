using BrivaVik.Filters;
using BrivaVik.Measurements;
using BrivaVik.Units;
using BatteryTest.Interfaces;

namespace BatteryTest.Analyser
{
	/// <summary>
	/// Processes start and stop times of the cranking, the time during which the battery is cranking.
	/// </summary>
	public class CrankingTimesProcessor : IProcessingStep
	{
		Time start;
		/// <summary>
		/// When the cranking was started.
		/// </summary>
		public Time Start
		{
			get { return start; }
			set { start = value; }
		}

		Time stop;
		/// <summary>
		/// When the cranking was stopped.
		/// </summary>
		public Time Stop
		{
			get { return stop; }
			set { stop = value; }
		}

		public void Run(BatteryTestAnalyser analyzer)
		{
			if (analyzer.Signals.BatteryVoltage == null ||
				analyzer.Signals.BatteryCurrentLP == null)
				return;

			var diff = new DeriveFilter(.02).Run(analyzer.Signals.BatteryVoltage);

			// Start is cleared first so that, if the search throws, it reads null instead of a
			// previous run's time.
			start = null;
			start = new Time(TurningPoints.FindMaximum(analyzer.Signals.BatteryCurrentLP, analyzer.Signals.BatteryCurrentLP.RangeX.Low, analyzer.Signals.BatteryCurrentLP.RangeX.High).X);
			// At least 5 units of signal must follow Start. Otherwise there is no cranking window
			// to analyse.
			if (start.Value + 5 > diff.RangeX.High)
				throw new NoCrankingTimesException();

			// Stop is the largest voltage derivative found from 0.5 after Start onwards, so Stop
			// is always later than Start.
			stop = new Time(TurningPoints.FindMaximum(diff, start.Value + 0.5, diff.RangeX.High).X);
		}
	}
}
