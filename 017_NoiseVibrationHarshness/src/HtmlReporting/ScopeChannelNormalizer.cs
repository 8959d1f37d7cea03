/*
 * Resamples the scope channels of one capture to a common sample spacing: the smallest ScaleX
 * among them. Normalize passes matching channels through and replaces the rest with resampled
 * copies under the same channel index. A static per-channel remainder carries each rounded
 * length's error into the next call for that channel, and SignalCaptureHasBeenReset clears it
 * between captures.
 */
using BrivaVik.Signals;

using Velbebex.Collections.Generic.SparseArrayTools;

using Signal = BrivaVik.Signals.Signal;
using global::NoiseVibrationHarshness.Settings.HardwareConfiguration;

namespace NoiseVibrationHarshness
{
	public static class CaptureControllerSampleRateNormalizer
	{
		/// <summary>
		/// Drops every stored remainder, so the next Normalize for any channel reads its initial
		/// value again.
		/// </summary>
		public static void SignalCaptureHasBeenReset() => normalizationRemainde.Clear();


		public static SparseArray<SignalS> Normalize(SparseArray<SignalS> scopeSignals)
		{
			var scopeSignalsNormalized = new SparseArray<SignalS>(default, 0) { ExpandOnWrite = true };

			// ScaleX is the sample spacing, so the smallest spacing is the highest sample rate,
			// and other channels are stretched to match it.
			var targetSampleRate = scopeSignals.SparseSelect(_ => _.ScaleX).Min();

			foreach (var indexedSignal in scopeSignals.SparseValuesWithIndexes)
			{
				var scopeChannelIndex = (MelnoZa.Common.ScopeChannelIndex)indexedSignal.Index;
				var signal = indexedSignal.Value;

				if (signal.ScaleX == targetSampleRate)
					scopeSignalsNormalized[(int)scopeChannelIndex] = signal;
				else
				{
					SignalS? resampled = null;

					if (signal.Length != 0)
					{
						// For example, ScaleX 2e-4 against a target of 1e-4 gives 2, so a
						// 1000-sample block with remainder 0 becomes 2000 samples.
						var indexScale = signal.ScaleX / targetSampleRate;

						var remainder = 0.0;

						// A negative scale leaves resampled null, so the channel is emitted empty
						// and its remainder is reset to 1.0.
						if (indexScale < 0)
							remainder = 1.0;
						else
						{
							// The previous call's rounding error for this channel is subtracted,
							// so an exact length of 1000.4 rounded to 1000 stores -0.4 and adds
							// 0.4 to the next block.
							remainder = normalizationRemainde[(int)scopeChannelIndex];
							var signalToResampleBecauseFreestandingSensorsBugLengthHereDueToHoldoverRemainderMeansIgnoreFreestandingSensorsBugNotActuallyApplicableGoddamnitWhyDidYouDoThis = (signal.Length * indexScale) - remainder;
							// Math.Max keeps the output at least as long as the input block.
							var signalToResampleBecauseFreestandingSensorsBugLengthHereDueToHoldoverRemainderMeansIgnoreFreestandingSensorsBugNotActuallyApplicableGoddamnitWhyDidYouDoThisInt = Math.Max((int)Math.Round(signalToResampleBecauseFreestandingSensorsBugLengthHereDueToHoldoverRemainderMeansIgnoreFreestandingSensorsBugNotActuallyApplicableGoddamnitWhyDidYouDoThis), signal.Length);

							resampled = (SignalS)signal.CloneEmpty(signalToResampleBecauseFreestandingSensorsBugLengthHereDueToHoldoverRemainderMeansIgnoreFreestandingSensorsBugNotActuallyApplicableGoddamnitWhyDidYouDoThisInt);
							resampled.Data = signal.Resample(signalToResampleBecauseFreestandingSensorsBugLengthHereDueToHoldoverRemainderMeansIgnoreFreestandingSensorsBugNotActuallyApplicableGoddamnitWhyDidYouDoThisInt).Data;
							remainder = signalToResampleBecauseFreestandingSensorsBugLengthHereDueToHoldoverRemainderMeansIgnoreFreestandingSensorsBugNotActuallyApplicableGoddamnitWhyDidYouDoThisInt - signalToResampleBecauseFreestandingSensorsBugLengthHereDueToHoldoverRemainderMeansIgnoreFreestandingSensorsBugNotActuallyApplicableGoddamnitWhyDidYouDoThis;
						}

						normalizationRemainde[(int)scopeChannelIndex] = remainder;
					}

					// Zero-length input reaches here with resampled still null and its remainder
					// unchanged, and gets an empty clone.
					if (resampled is null)
					{
						resampled = (SignalS)signal.CloneEmpty();
						resampled.Data = Array.Empty<short>();
					}

					resampled.ScaleX = targetSampleRate;
					resampled.Invalidate();

					scopeSignalsNormalized[(int)scopeChannelIndex] = resampled;
				}
			}

			return scopeSignalsNormalized;
		}

		/// <summary>
		/// Constructed with 1.0, the same value the negative-scale branch stores.
		/// </summary>
		private static readonly SparseArray<double> normalizationRemainde = new SparseArray<double>(1.0, 0) { ExpandOnWrite = true };
	}
}
