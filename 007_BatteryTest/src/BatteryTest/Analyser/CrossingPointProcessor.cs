using BrivaVik.Measurements;
using BrivaVik.Ranges;
using BrivaVik.Units;
using BatteryTest.Interfaces;

namespace BatteryTest.Analyser
{
	/// <summary>
	/// Calculates interesting cross-sections based on on the initial and charging
	/// battery voltages.
	/// </summary>
	public class CrossingPointProcessor : IProcessingStep
	{
		double[] chargingVoltageCrossings;
		/// <summary>
		/// Crossings where the battery is indicated to be fully charged.
		/// </summary>
		public double[] ChargingVoltageCrossings
		{
			get { return chargingVoltageCrossings; }
			set { chargingVoltageCrossings = value; }
		}

		Time fullyCharging;
		/// <summary>
		/// Time when the battery is known to be fully charged.
		/// </summary>
		public Time FullyCharging
		{
			get { return fullyCharging; }
			set { fullyCharging = value; }
		}

		double[] initialVoltageCrossings;
		/// <summary>
		/// Crossings where the battery initial voltage is indicate to have reached.
		/// </summary>
		public double[] InitialVoltageCrossings
		{
			get { return initialVoltageCrossings; }
			set { initialVoltageCrossings = value; }
		}

		public void Run(BatteryTestAnalyser analyzer)
		{
			// When either voltage step reports an error, nothing is computed, and the crossing
			// arrays and FullyCharging keep their previous values.
			if (analyzer.CrankingTimes.Start == null ||
				analyzer.Signals.BatteryVoltageLP == null ||
				(analyzer.InitialVoltage.Error == true || analyzer.ChargingVoltage.Error == true))
				return;

			// Both searches run from cranking start to the end of the LP signal and look only for
			// descending crossings through the given voltage.
			if (analyzer.Signals.BatteryVoltageLP != null && analyzer.CrankingTimes.Start != null)
			{
				// Find all the crossings between the LP-signal and initial voltage.
				InitialVoltageCrossings = Crossings.Find(
					analyzer.Signals.BatteryVoltageLP,
					new RangeD(analyzer.CrankingTimes.Start.Value, analyzer.Signals.BatteryVoltageLP.RangeX.High),
					analyzer.InitialVoltage.Value,
					CrossingTypes.Descending);

				// If the initial voltage was first found then set InitialVoltage to that value,
				// if not, set it to empty.
				if (InitialVoltageCrossings.Length > 1)
				{
					// Only the earliest crossing is kept, so each array ends up with zero or one
					// element.
					InitialVoltageCrossings = new double[] { InitialVoltageCrossings[0] };
				}

				// Find all the crossings between the LP-signal and the charging voltage.
				ChargingVoltageCrossings = Crossings.Find(
					analyzer.Signals.BatteryVoltageLP,
					new RangeD(analyzer.CrankingTimes.Start.Value, analyzer.Signals.BatteryVoltageLP.RangeX.High),
					analyzer.ChargingVoltage.Value,
					CrossingTypes.Descending);

				// If the charging voltage was first found then set InitialVoltage to that value,
				// if not, set it to empty.
				if (ChargingVoltageCrossings.Length > 1)
				{
					ChargingVoltageCrossings = new double[] { ChargingVoltageCrossings[0] };
				}
			}

			// If there was no cross-sections then the battery was fully charged at ChargingVoltage
			// volt or higher.
			if (ChargingVoltageCrossings.Length != 0)
			{
				// FullyCharging is only set when a charging voltage crossing exists. Otherwise it
				// is left unchanged.
				FullyCharging = new Time(ChargingVoltageCrossings[0]);
			}
		}
	}
}
