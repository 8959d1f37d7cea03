/*
 * Finds injector pulse times in a current-clamp signal. It smooths and rectifies the signal,
 * detects peaks above a quarter of the peak value, then keeps peaks followed by long gaps.
 */
using System.Collections.Generic;

using Velbebex.Automotive;

namespace CylinderBalance
{
	/// <summary> Diesel injector current clamp. </summary>
	public class DieselInjectorCurrentClamp
	{
		/// <summary> Gets the events. </summary>
		/// <param name="signal"> The signal. </param>
		public static double[] GetEvents(BrivaVik.Signals.SignalS signal)
		{
			BrivaVik.Signals.SignalF signalF = BrivaVik.Signals.SignalF.Convert(signal);
			// Signals whose Y range is shorter than 7 are treated as having no injector pulses.
			if (signal.RangeY.Length < 7)
			{
				throw new NoTriggerFoundException(TriggerTypes.InjectorPulses);
			}
			Velbebex.Automotive.DSP.ProcessingFunctions.AverageFilterI(signalF, 11);
			BrivaVik.ArrayTools.AbsI(signalF.Data);
			// Called after the in-place filter and rectify steps, before RangeY is read for the
			// peak threshold.
			signalF.Invalidate();
			double[] peaks = SignalPeakDetector.Detect(signalF, (float)(signalF.RangeY.High * 0.25));
			List<float> intervalList = new List<float>();
			for (int i = 0; i < peaks.Length - 1; i++)
			{
				intervalList.Add((float)(peaks[i + 1] - peaks[i]));
			}
			float[] intervals = intervalList.ToArray();
			BrivaVik.Ranges.RangeD minMax = Velbebex.Automotive.DSP.StatsClass.MinMax(intervals, 0);
			List<double> list = new List<double>(intervals.Length / 2);
			// The first and last intervals are skipped, and interval j keeps peak j-1. For
			// example, with peaks 0,1,10,11,20 the intervals are 1,9,1,9 and the threshold is
			// 2.25, so only j=1 passes and the result is [0]. Fewer than three intervals give an
			// empty result.
			for (int j = 1; j < intervals.Length - 1; j++)
			{
				if (intervals[j] > minMax.High * 0.25)
				{
					list.Add(peaks[j - 1]);
				}
			}
			return list.ToArray();
		}
	}
}
