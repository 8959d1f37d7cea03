using System;
using System.Collections.Generic;

using BrivaVik;
using BrivaVik.Signals;
using BrivaVik.Filters;
using BrivaVik.Measurements;

using BatteryTest.Interfaces;

namespace BatteryTest.Analyser
{
	/// <summary>
	/// Processes CCA using the Capacity Pete method.
	/// </summary>
	public class CapacityPeteProcessor : IProcessingStep
	{
		/// <summary>
		/// Creates a new CapacityPeteProcessor.
		/// </summary>
		public CapacityPeteProcessor()
		{
			// Error starts true so any early return from Run leaves the result flagged as an
			// error. Only a run that reaches the end clears it.
			Error = true;
		}

		double[] tdc;
		/// <summary>
		/// Turning Dot Count, a number calculated by using the Capacity Pete method.
		/// </summary>
		public double[] TDC
		{
			get { return tdc; }
			set { tdc = value; }
		}

		int percentage;
		/// <summary>
		/// The percentage this battery is compared to the reference CCA and battery rating in
		/// general. May not be a reliable result if the rating unit is MCA or Ah.
		/// </summary>
		public int Percentage
		{
			get { return percentage; }
			private set { percentage = value; }
		}

		/// <summary>
		/// "Capacity Pete"
		/// </summary>
		public string Description
		{
			get { return Properties.Resources.ResourceText082(); }
		}

		double value;
		/// <summary>
		/// Estimated value in CCA.
		/// </summary>
		public double Value
		{
			get { return value; }
			private set { this.value = value; }
		}

		bool error;
		/// <summary>
		/// Is true if the estimated value is estimated to be a likely measurement error.
		/// </summary>
		public bool Error
		{
			get { return error; }
			private set { error = value; }
		}

		/// <summary>
		/// EstimatedCCA + " CCA"
		/// </summary>
		public string StringValue
		{
			get { return (int)Value + " CCA"; }
		}

		/// <summary>
		/// ResultSection.Status
		/// </summary>
		public ResultSection Section
		{
			get { return ResultSection.Status; }
		}

		string comment;
		/// <summary>
		/// A comment that helps legacy users calculate their appropriate CCA using a number
		/// that was WAG CCA (Wild-Ass-Guessing).
		/// </summary>
		public string Comment
		{
			get { return comment; }
			private set { comment = value; }
		}

		public void Run(BatteryTestAnalyser analyzer)
		{
			// If a prerequisite signal or cranking time is missing, nothing is computed, and TDC,
			// Value and Percentage keep their previous values.
			if (analyzer.Signals.BatteryVoltageLP == null ||
				analyzer.CrankingTimes.Start == null ||
				analyzer.CrankingTimes.Stop == null ||
				analyzer.Signals.BatteryCurrentLP == null)
				return;

			List<double> turningPoints = new List<double>();

			// Voltage and current during the cranking, differentiated and low pass filtered.
			SignalF voltage = new SignalF(analyzer.Signals.BatteryVoltageLP,
				analyzer.CrankingTimes.Start.Value + ConstantData.GetDouble(46),
				analyzer.CrankingTimes.Stop.Value);
			DiffProduct voltageDiffProduct = new DiffProduct(ConstantData.GetDouble(47));
			SignalF voltageFiltered = FilterF.LowPass(ConstantData.GetDouble(22), ConstantData.GetDouble(14) / voltage.ScaleX)
				.Run(voltageDiffProduct.Run(voltage));

			SignalF current = new SignalF(analyzer.Signals.BatteryCurrentLP,
				analyzer.CrankingTimes.Start.Value + ConstantData.GetDouble(46),
				analyzer.CrankingTimes.Stop.Value);
			DiffProduct currentDiffProduct = new DiffProduct(ConstantData.GetDouble(47));
			SignalF currentFiltered = FilterF.LowPass(ConstantData.GetDouble(22), ConstantData.GetDouble(14) / current.ScaleX)
				.Run(currentDiffProduct.Run(current));

			turningPoints.AddRange(TurningPoints.FindMaximaX(voltageFiltered, ConstantData.GetDouble(48)));
			turningPoints.AddRange(TurningPoints.FindMaximaX(currentFiltered, ConstantData.GetDouble(48)));
			// Maxima from both derivatives are merged and sorted by x, so adjacent entries are
			// neighbouring turning points in time. The pairwise loop below depends on this order.
			// Duplicate x values are kept.
			turningPoints.Sort();
			TDC = turningPoints.ToArray();

			List<float> voltages = new List<float>();
			List<float> currents = new List<float>();
			for (int i = 0; i < turningPoints.Count; i++)
			{
				// Samples come from the windowed raw signals, not the derivatives, so each pair
				// holds the actual voltage and current at that turning point.
				voltages.Add(voltage.Data[voltageFiltered.ConvertX(turningPoints[i])]);
				currents.Add(current.Data[currentFiltered.ConvertX(turningPoints[i])]);
			}

			List<float> estimates = new List<float>();
			// Each adjacent pair defines a line V = V[i] + slope * (I - I[i]). The estimate is
			// minus the current where that line reaches the GetDouble(49) voltage. Example with 10
			// V at 100 A, 9 V at 200 A and a level of 5: slope = -0.01, estimate = -600, Value =
			// 600.
			for (int i = 0; i < voltages.Count - 1; i++)
			{
				float currentDelta = currents[i] - currents[i + 1];
				// A zero currentDelta makes the float division yield Infinity or NaN rather than
				// throw. A NaN estimate fails the comparison below and is dropped.
				float slope = (voltages[i] - voltages[i + 1]) / currentDelta;
				float estimate = (float)((voltages[i] + slope * -currents[i] - ConstantData.GetDouble(49)) / slope);
				if (estimate < ConstantData.GetFloat(6))
					estimates.Add(estimate);
			}

			float average = ArrayTools.Average(estimates.ToArray());
			Value = (int)Math.Round((double)(-average));
			// Below this threshold, Value holds the estimate but Error stays true and Percentage
			// and Comment are not updated.
			if (Value < ConstantData.GetDouble(8))
				return;

			// Percentage is Value over ReferenceCCA scaled by GetDouble(19), truncated toward
			// zero, then capped at GetInt(9).
			Percentage = Math.Min((int)(Value / analyzer.Args.ReferenceCCA * ConstantData.GetDouble(19)), ConstantData.GetInt(9));
			Error = false;
			Comment = string.Format(Properties.Resources.ResourceText094(),
				Percentage + EmbeddedStrings.GetString(6314),
				analyzer.Args.ReferenceCCA,
				analyzer.Args.BatteryRatingUnit);
		}

		/// <summary>
		/// Scales a CCA value from a reference TDC to another TDC.
		/// </summary>
		/// <param name="cca">CCA at the reference TDC.</param>
		/// <param name="referenceTdc">Turning Dot Count the CCA belongs to.</param>
		/// <param name="tdc">Turning Dot Count</param>
		/// <returns>Estimated value.</returns>
		private static int CCAFromTDC(double cca, double referenceTdc, double tdc)
		{
			// y = -2.0125x2 + 10.391x - 0.3275
			double uppperLimit = -0.3275 + 10.391 * tdc - 2.0125 * tdc * tdc;

			double lowerLimit = -0.3275 + 10.391 * referenceTdc - 2.0125 * referenceTdc * referenceTdc;

			return (int)(uppperLimit * (cca / lowerLimit));
		}
	}
}
