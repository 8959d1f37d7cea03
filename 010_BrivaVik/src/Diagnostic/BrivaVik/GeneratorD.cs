/*
 * Builds sampled test signals: sine and cosine tones, a sinc curve over a range, and a
 * cylinder-balance waveform made of one half-sine hump per cylinder, repeated in cylinder order
 * and cut to the requested length.
 */
using System;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;

namespace BrivaVik
{
	public static class GeneratorD
	{
		public static SignalD Sin(double Amplitude, double Frequency, double Phase, double Length, double SamplingFrequency)
		{
			double k = Frequency * 2 * Math.PI;
			double Ts = 1 / SamplingFrequency;

			// The sample count truncates: 1 s at 1000 Hz gives 1000 samples, and any partial last
			// sample period is dropped.
			int N = (int)(Length / Ts);
			SignalD signal = new SignalD(N, Ts);
			
			// k * i / SamplingFrequency equals 2πf·t with t = i·Ts, so a positive Phase delays the
			// wave.
			for (int i = 0; i < N; i++)
				signal.Data[i] = Amplitude * Math.Sin(k * i / SamplingFrequency - Phase);

			return signal;
		}

		public static SignalD Cos(double Amplitude, double Frequency, double Phase, double Length, double SamplingFrequency)
		{
			double k = Frequency * 2 * Math.PI;
			double Ts = 1 / SamplingFrequency;

			int N = (int)(Length / Ts);
			SignalD signal = new SignalD(N, Ts);

			for (int i = 0; i < N; i++)
				signal.Data[i] = Amplitude * Math.Cos(k * i / SamplingFrequency - Phase);

			return signal;
		}

		/// <summary>
		/// Generate sinc function based on range
		/// </summary>
		/// <param name="r">given range</param>
		/// <param name="numSamples"># samples</param>
		/// <returns>sinc signal</returns>
		public static SignalD Sinc(RangeD r, int numSamples)
		{
			// The last sample falls at r.Low + (numSamples - 1)·delta, so the upper end of the
			// range is never sampled.
			double delta = r.Length / numSamples;
			SignalD signal = new SignalD(numSamples, delta);

			for (int i = 0; i < numSamples; i++)
				signal.Data[i] = func(r.Low + i * delta);

			return signal;
		}

		/// <summary>
		/// concrete Sinc function
		/// </summary>
		/// <param name="x">given x-coordinate</param>
		/// <returns>y = sinc(x)</returns>
		private static double func(double x)
		{
			// sin(x)/x is 0/0 at zero, so its limit 1 is returned.
			if (x == 0)
				return 1;

			return Math.Sin(x) / x;
		}

		/// <summary>
		/// create a cylinder balance function
		/// </summary>
		/// <param name="rpm">engines speed</param>
		/// <param name="cyls">amplitude for each cylinder</param>
		/// <param name="Length">total length</param>
		/// <param name="SamplingFrequency">sampling frequency</param>
		public static SignalD CylBal(int rpm, float[] cyls, double Length, double SamplingFrequency)
		{
			SignalD[] signals = new SignalD[cyls.Length];

			// Example: 4 cylinders at 3000 rpm give 100 Hz, and each hump is a 50 Hz sine over 10
			// ms, one positive half period, scaled by cyls[i]/100.
			double Frequency = cyls.Length * rpm / 2.0 / 60;
			int i;
			for (i = 0; i < signals.Length; i++)
				signals[i] = Sin(cyls[i]/100, Frequency / 2, 0, 1 / Frequency, SamplingFrequency);

			i = 0;
			SignalD result = signals[i++].Clone();
			if (i >= signals.Length)
				i = 0;
			result.ScaleX = 1 / SamplingFrequency;

			// Humps are appended cyclically until the length is reached, and the overshoot is
			// trimmed from the right.
			while (result.RangeX.Length < Length)
			{
				result.Concatenate(signals[i++]);

				if (i >= signals.Length)
					i = 0;
			}
			if (result.RangeX.Length > Length)
				result.TruncateRight(result.RangeX.Length - Length);

			return result;
		}
	}
}
