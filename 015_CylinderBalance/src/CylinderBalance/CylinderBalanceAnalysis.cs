using System;
using System.Collections;
using CylinderBalance;
using Velbebex.Automotive;
using Velbebex.Automotive.DSP;
using Velbebex.Common;
using Velbebex.Common.Dsp;
using BrivaVik.Ranges;
using BrivaVik.Signals;

/// <summary>
/// Turns a raw cylinder balance capture into summary figures and combines them into a single score.
/// </summary>
internal static class CylinderBalanceAnalysis
{
	/// <summary>
	/// Each figure is computed in its own try block. If one calculation fails, its field keeps its
	/// default of zero while the others are still filled. Callers always get an output object and
	/// never an exception from these calculations.
	/// </summary>
	public static AnalysisOutput Analyze(CylinderBalanceAnalyzeResult rawResult)
	{
		AnalysisOutput analysisOutput = new AnalysisOutput();
		try
		{
			try
			{
				analysisOutput.SetRippleRatio(CalculateAvgRevsDifference(rawResult));
				analysisOutput.SetFilteredMean(CalculateFilteredSignalMean(rawResult));
			}
			catch (Exception ex)
			{
				Tracer.WriteInfo("[E]: Failed to calculate Standard Deviation", "", ConstantTables.GetInt(1) != 0, ConstantTables.GetInt(0) != 0, StringResources.LookupString(24990), StringResources.LookupString(24964), ConstantTables.GetInt(59));
				Tracer.WriteExceptionAsInfo(ex, ConstantTables.GetInt(1) != 0);
			}
			try
			{
				analysisOutput.SetMetrics(CalculateCylinderPurity(rawResult));
			}
			catch (Exception exception)
			{
				Tracer.WriteExceptionAsInfo(exception, ConstantTables.GetInt(1) != 0);
			}
			try
			{
				double[] cylinderCenters = CalculateCylinderRawResult(rawResult);
				// When CylinderCount is zero the centers array is empty, so the table's fallback
				// float is used instead of a mean over no elements.
				analysisOutput.SetCylinderVariation((cylinderCenters.Length != 0) ? StatsClass.CalculateMean(CommonFilteringOperations.ConvertDataToFloat(cylinderCenters), ConstantTables.GetInt(0), cylinderCenters.Length) : ConstantTables.GetFloat(4));
			}
			catch (Exception exception2)
			{
				Tracer.WriteExceptionAsInfo(exception2, ConstantTables.GetInt(1) != 0);
			}
			return analysisOutput;
		}
		catch (Exception exception3)
		{
			Tracer.WriteExceptionAsInfo(exception3, ConstantTables.GetInt(1) != 0);
		}
		return analysisOutput;
	}

	/// <summary>
	/// The score is capped at table entry 10. variationScore falls as cylinder variation moves away
	/// from that same entry in either direction: with the entry written as C, variations of C-2 and
	/// C+2 both give C-2.
	/// </summary>
	public static double ComputeBalanceScore(CylinderBalanceAnalyzeResult result)
	{
		AnalysisOutput analysisOutput = Analyze(result);
		double variationScore = ConstantTables.GetDouble(10) - Math.Abs(ConstantTables.GetDouble(10) - analysisOutput.GetCylinderVariation());
		double meanValue = analysisOutput.GetMetrics().MeanValue;
		double filteredMean = analysisOutput.GetFilteredMean();
		double score = (meanValue + filteredMean) / ConstantTables.GetDouble(13) * variationScore;
		// Entry 9 is also what the ripple and filtered-mean helpers return when their inputs are
		// null. A score equal to it falls back to the ripple ratio scaled by entry 5.
		if (score == ConstantTables.GetDouble(9))
		{
			score = analysisOutput.GetRippleRatio() * ConstantTables.GetDouble(5);
		}
		return Math.Min(score, ConstantTables.GetDouble(10));
	}

	/// <summary>
	/// Spread of the intervals between successive ripple times, relative to their mean. Null ripple
	/// times give table entry 9.
	/// </summary>
	private static double CalculateAvgRevsDifference(CylinderBalanceAnalyzeResult results)
	{
		if (results.RippleTimes == null)
		{
			return ConstantTables.GetDouble(9);
		}
		float mean = 0f;
		float standardDeviation = 0f;
		float other1 = 0f;
		float other2 = 0f;
		float other3 = 0f;
		float other4 = 0f;
		StatsClass.CalculateDistributions(SharedFunctions.ArrayDelta(results.RippleTimes), out mean, out standardDeviation, out other1, out other2, out other3, out other4);
		return standardDeviation / mean;
	}

	/// <summary>
	/// Returns one center per cylinder: Low plus Length divided by table float 10. If Cylinder is
	/// null, all CylinderCount entries stay zero. Cylinder must hold at least CylinderCount items,
	/// or indexing throws and Analyze logs it.
	/// </summary>
	private static double[] CalculateCylinderRawResult(CylinderBalanceAnalyzeResult result)
	{
		double[] centers = new double[result.CylinderCount];
		if (result.Cylinder == null)
		{
			return centers;
		}
		for (int i = ConstantTables.GetInt(0); i < result.CylinderCount; i += ConstantTables.GetInt(1))
		{
			Cylinder item = result.Cylinder[i];
			double center = item.Variation.Low + item.Variation.Length / ConstantTables.GetFloat(10);
			centers[i] = center;
		}
		return centers;
	}

	/// <summary>
	/// Null or empty Times returns an all-zero BalanceMetrics.
	/// </summary>
	private static BalanceMetrics CalculateCylinderPurity(CylinderBalanceAnalyzeResult result)
	{
		if (result.Times == null || result.Times.Length == 0)
		{
			return default(BalanceMetrics);
		}
		BalanceMetrics metrics = default(BalanceMetrics);
		float[] deltas = SharedFunctions.ArrayDelta(result.Times);
		metrics.DeltaMean = StatsClass.CalculateMean(deltas, ConstantTables.GetInt(0), deltas.Length);
		metrics.DeltaStdDev = StatsClass.CalculateSD(deltas, ConstantTables.GetInt(0), deltas.Length);
		// Standard deviation of the time intervals over their mean, scaled by table entry 8.
		metrics.VariationCoefficient = metrics.DeltaStdDev / metrics.DeltaMean * ConstantTables.GetDouble(8);
		double[] times = result.Times;
		float[] crossings = GetEngineSpeedInBetweenRippleTimes(result.EngineSpeed, result.Times);
		metrics.MeanValue = StatsClass.CalculateMean(crossings, ConstantTables.GetInt(0), crossings.Length);
		metrics.MeanValue = StatsClass.CalculateMediumValue(crossings);
		StatsClass.MinMax(deltas, out float min, out float max, ConstantTables.GetInt(0));
		RangeD range = new RangeD(min, max);
		float[] normalized = new float[deltas.Length];
		for (int i = ConstantTables.GetInt(0); i < deltas.Length; i += ConstantTables.GetInt(1))
		{
			normalized[i] = (float)(deltas[i] / range.High);
		}
		float[] swings = new float[times.Length];
		for (int j = ConstantTables.GetInt(0); j < times.Length - ConstantTables.GetInt(1); j += ConstantTables.GetInt(1))
		{
			try
			{
				SignalF engineSpeed = result.EngineSpeed;
				double start = times[j];
				double end = times[j + ConstantTables.GetInt(1)];
				RangeI samples = new RangeI(engineSpeed.ConvertX(start), engineSpeed.ConvertX(end));
				double swing = Math.Abs(engineSpeed.Data[samples.High] - engineSpeed.Data[samples.Low]);
				swings[j] = (float)swing;
			}
			catch (Exception ex)
			{
				Tracer.WriteExceptionAsInfo(ex, ConstantTables.GetInt(1) != 0);
			}
		}
		return metrics;
	}

	/// <summary>
	/// Both the filtered signal and the ripple times are required; if either is null the result is
	/// table entry 9.
	/// </summary>
	private static double CalculateFilteredSignalMean(CylinderBalanceAnalyzeResult result)
	{
		if (result.FilteredSignal is not null && result.RippleTimes != null)
		{
			float[] crossings = GetEngineSpeedInBetweenRippleTimes(result.FilteredSignal, result.RippleTimes);
			return StatsClass.CalculateMean(crossings, ConstantTables.GetInt(0), crossings.Length);
		}
		return ConstantTables.GetDouble(9);
	}

	/// <summary>
	/// Each interval between consecutive times is cut from the signal, correlated with a fixed
	/// three-element kernel, decimated, and reduced to a zero-crossing count. An interval that runs
	/// past the data is logged with its index and skipped, so the result can be shorter than the
	/// intervals. Other exception types propagate to the caller.
	/// </summary>
	private static float[] GetEngineSpeedInBetweenRippleTimes(SignalF engineSpeed, double[] times)
	{
		ArrayList arrayList = new ArrayList(times.Length);
		for (int i = ConstantTables.GetInt(0); i < times.Length - ConstantTables.GetInt(4); i += ConstantTables.GetInt(1))
		{
			try
			{
				int start = engineSpeed.ConvertX(times[i]);
				RangeI region = new RangeI(start, engineSpeed.ConvertX(times[i + ConstantTables.GetInt(1)]));
				float[] segment = new float[(int)region.Length];
				Array.Copy(engineSpeed.Data, start, segment, ConstantTables.GetInt(0), segment.Length);
				float[] vector = new float[ConstantTables.GetInt(3)];
				vector[ConstantTables.GetInt(0)] = ConstantTables.GetFloat(14);
				vector[ConstantTables.GetInt(1)] = ConstantTables.GetFloat(6);
				float[] decimated = ProcessingFunctions.Decimate(ProcessingFunctions.Correlation(segment, vector), ConstantTables.GetInt(10));
				decimated[ConstantTables.GetInt(0)] = ConstantTables.GetFloat(4);
				// A decimated vector too short for counting contributes table float 4, so it still
				// takes a slot in the result.
				arrayList.Add((decimated.Length > ConstantTables.GetInt(3)) ? ProcessingFunctions.ZeroCrossingsCounterIppZCR(decimated, ConstantTables.GetInt(3)) : ConstantTables.GetFloat(4));
			}
			catch (IndexOutOfRangeException ex)
			{
				Tracer.WriteInfo(StringResources.LookupString(24667) + i + StringResources.LookupString(24643), "", ConstantTables.GetInt(1) != 0, ConstantTables.GetInt(0) != 0, StringResources.LookupString(24641), StringResources.LookupString(24633), ConstantTables.GetInt(60));
				Tracer.WriteExceptionAsInfo(ex, ConstantTables.GetInt(1) != 0);
			}
		}
		// The ArrayList holds boxed floats, and ToArray(typeof(float)) unboxes them into a
		// float[]. If no interval was processed, the result is empty.
		return (float[])arrayList.ToArray(typeof(float));
	}

	/// <summary>
	/// Plain value type. Its default instance, all zeros, doubles as the "no data" result.
	/// </summary>
	public struct BalanceMetrics
	{
		public double DeltaMean;

		public double DeltaStdDev;

		public double VariationCoefficient;

		public double MeanValue;

		public static string GetHeaders()
		{
			return StringResources.LookupString(24739);
		}

		public override readonly string ToString()
		{
			string format = StringResources.LookupString(25392);
			object[] args = new object[4];
			args[ConstantTables.GetInt(0)] = DeltaMean;
			args[ConstantTables.GetInt(1)] = DeltaStdDev;
			args[ConstantTables.GetInt(3)] = VariationCoefficient;
			args[ConstantTables.GetInt(2)] = MeanValue;
			return string.Format(format, args);
		}
	}

	/// <summary>
	/// Mutable holder filled by Analyze. Any field whose calculation failed stays zero. ToString
	/// leaves out the metrics.
	/// </summary>
	public class AnalysisOutput
	{
		private double _filteredMean;

		private double _rippleRatio;

		private BalanceMetrics _metrics;

		private double _cylinderVariation;

		public double GetFilteredMean()
		{
			return _filteredMean;
		}

		public void SetFilteredMean(double value)
		{
			_filteredMean = value;
		}

		public double GetRippleRatio()
		{
			return _rippleRatio;
		}

		public void SetRippleRatio(double value)
		{
			_rippleRatio = value;
		}

		public BalanceMetrics GetMetrics()
		{
			return _metrics;
		}

		public void SetMetrics(BalanceMetrics value)
		{
			_metrics = value;
		}

		public double GetCylinderVariation()
		{
			return _cylinderVariation;
		}

		public void SetCylinderVariation(double value)
		{
			_cylinderVariation = value;
		}

		public static string GetLabel()
		{
			return StringResources.LookupString(24828);
		}

		public override string ToString()
		{
			return string.Format(StringResources.LookupString(25409), GetFilteredMean(), GetRippleRatio(), GetCylinderVariation());
		}
	}
}
