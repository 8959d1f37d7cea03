/*
 * Checks captured optical and vibration signals: whether the accelerometer trace has enough
 * amplitude swing, and at what frequency the trigger signal runs. Signals are converted to SignalF
 * and trimmed to their last 1.5 x-units before use. Frequency comes from the mean spacing of
 * mean-level crossings. Trimmed results are cached per instance, so repeated calls reuse the first
 * conversion.
 */
using Velbebex.Automotive.DSP;
using BrivaVik.Signals;
using System;
using System.Linq;

namespace PropshaftBalancing.Analyser
{
	public partial class BalancingValidator
	{
		private readonly Signal optical;
		private readonly Signal vibration;
		private readonly bool isIEPE;

		/// <summary>
		/// Both caches are filled on first use and never cleared, so they always reflect the
		/// signals given to the constructor.
		/// </summary>
		private SignalF? cachedConvertedOpticalForApproximation, cachedTransducerTest;

		public BalancingValidator(Signal optical, Signal vibration, bool isIEPE)
		{
			this.optical = optical;
			this.vibration = vibration;
			this.isIEPE = isIEPE;
		}

		public static double GetTriggerFrequency(SignalF optical)
		{
			return CalculateTriggerFrequency(ConvertVibrationToPhantomOptical(optical));
		}

		public bool ValidateAccelerometer()
		{
			// An absent or empty vibration capture is treated as passing, not failing.
			if (vibration is null || vibration.Data is null || vibration.Length is 0)
			{
				return true;
			}


			if (cachedTransducerTest is null)
			{
				cachedTransducerTest = ConvertAndTrimSignal(vibration);
				cachedTransducerTest.Invalidate();
			}

			if (cachedTransducerTest is not null)
			{
				// Passes when the peak-to-peak span of the trimmed trace exceeds the threshold for
				// the sensor type, which differs for IEPE sensors.
				return cachedTransducerTest.RangeY.Length > (isIEPE ? V200_IEPE_ACCEL_THRESHOLD : V200_ACCEL_THRESHOLD);
			}
			return false;

		}



		public double ApproximateTriggerFrequency()
		{
			// Unlike TriggerFrequency, this path trims the signal and adds the raised first
			// sample, and caches the result.
			cachedConvertedOpticalForApproximation ??= ConvertVibrationToPhantomOptical(SignalF.Convert(optical));
			return CalculateTriggerFrequency(cachedConvertedOpticalForApproximation);
		}

		public double TriggerFrequency()
		{

			return CalculateTriggerFrequency(SignalF.Convert(optical));
		}



		private static SignalF ConvertVibrationToPhantomOptical(SignalF signal)
		{
			SignalF converted = ConvertAndTrimSignal(signal);

			converted.Invalidate();
			// Raises the first sample to 120% of the trace maximum, for example a high of 2.0
			// becomes 2.4, so the span always includes a peak above every real sample.
			converted.Data[0] = (float)(converted.RangeY.High * 1.2);
			return converted;
		}


		private static double CalculateTriggerFrequency(SignalF sf)
		{

			// A trace spanning less than 1 unit is treated as carrying no trigger and yields 0.
			if (sf.RangeY.Length < 1)
			{
				return 0;
			}

			float mean = sf.Data.Average();

			int[] crossingPointsAbsolute = new CrossingPointCalculator(sf.Data).CrossingPointsAbsolute(mean, mean * 0.8f);

			double remainingRange = 0d;

			if (crossingPointsAbsolute.Length <= 1)
			{
				return 0;
			}

			for (int i = 1; i < crossingPointsAbsolute.Length; i++)
			{
				remainingRange += crossingPointsAbsolute[i] - crossingPointsAbsolute[i - 1];
			}

			// This gives the average gap between successive crossings, in samples.
			remainingRange /= crossingPointsAbsolute.Length - 1;

			// Each gap counts as half a period; for example, a 50-sample gap with ScaleX 0.001
			// gives 1 / (50 * 0.001 * 2) = 10.
			return 1 / (remainingRange * sf.ScaleX * 2);

		}


		private static SignalF ConvertAndTrimSignal(Signal signal)
		{
			SignalF converted = SignalF.Convert(signal);

			SignalF draw = converted.CloneEmpty();

			if (converted.RangeX.Length > 1.5)
			{
				// For example, ScaleX 0.001 gives 1500 samples, copied from the end of the data so
				// that the newest part is kept.
				int sampleCount = (int)(1.5 / converted.ScaleX);
				draw.Data = new float[sampleCount];
				System.Array.Copy(converted.Data, converted.Length - sampleCount, draw.Data, 0, sampleCount);
				converted = draw;
			}

			converted.Invalidate();
			return converted;
		}


	}
}
