/*
 * Converts audio between 16-bit integer samples and floating-point samples, scales a buffer so its
 * peak reaches full scale, and changes its sample rate. A typical path takes a signal's 16-bit
 * Data to floats near [-1, 1], then through normalization or resampling, then back to clamped
 * 16-bit values. PerformBasicAudioResampling compares the two rates and then copies the input,
 * interpolates linearly or averages weighted bins. Both resamplers read through TryGetSample,
 * which treats any position outside the buffer as silence. The class keeps no state, and no method
 * writes into its input array.
 */
using System;
using BrivaVik.Signals;
using System.Runtime.CompilerServices;

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze
{
    public static class AudioTools
    {
        /// <summary>
        /// A null signal or null Data gives an empty array. Each sample is divided by 32767, so
        /// 32767 becomes 1.0 and 16384 becomes about 0.50003. The lowest value, -32768, becomes
        /// about -1.00003, just past -1.
        /// </summary>
        public static float[] ToFloatingPointSamplesArray(this SignalS signalS)
        {
            #region Method Body
            float[] result;

            if (signalS == null || signalS.Data == null)
            {
                result = [];
            }
            else
            {
                short[] signalSamples = signalS.Data;

                int signalSampleCount = signalSamples.Length;

                result = new float[signalSampleCount];

                // Dividing by a float forces floating-point division. Integer division by 32767
                // would yield only -1, 0 or 1.
                float maximumSampleValue = Math.Abs(short.MaxValue);

                for (int sampleIndex = 0; sampleIndex < signalSampleCount; sampleIndex++)
                {
                    float floatingPointSample = signalSamples[sampleIndex] / maximumSampleValue;

                    result[sampleIndex] = floatingPointSample;
                }
            }

            return result;
            #endregion
        }

        /// <summary>
        /// Values are clamped to [-1, 1], scaled by 32767 and rounded half to even, which is the
        /// Math.Round default. For example, 0.5 gives 16383.5 and rounds to 16384, and 1.2 clamps
        /// to 32767. The output stays in -32767..32767, so -32768 is never produced. A null array
        /// throws NullReferenceException when Length is read.
        /// </summary>
        public static short[] ConvertFloatingPointSamplesTo16BitSamples(float[] inputSamples)
        {
            #region Method Body
            short[] result = new short[inputSamples.Length];

            for (int sampleIndex = 0; sampleIndex < inputSamples.Length; sampleIndex++)
            {
                float workingValue = inputSamples[sampleIndex];

                if (workingValue > 1.0)
                {
                    workingValue = 1.0f;
                }

                if (workingValue < -1.0)
                {
                    workingValue = -1.0f;
                }

                result[sampleIndex] = (short)Math.Round(workingValue * 32767);
            }

            return result;
            #endregion
        }

        /// <summary>
        /// The first pass finds the largest absolute sample, and the second pass writes a new array
        /// in which that peak has magnitude 1.
        /// </summary>
        public static float[] NormalizeFloatingPointAudio(float[] input)
        {
            #region Method Body
            int inputSampleCount;

            float maximumAbsoluteSampleValue = 0.0f;

            // When this loop ends, the counter equals input.Length, and it is reused below as the
            // output length.
            for (inputSampleCount = 0; inputSampleCount < input.Length; inputSampleCount++)
            {
                float absoluteValue = Math.Abs(input[inputSampleCount]);

                if (absoluteValue > maximumAbsoluteSampleValue)
                {
                    maximumAbsoluteSampleValue = absoluteValue;
                }
            }

            float[] result = new float[inputSampleCount];

            // When the input is empty or all zero, there is no peak to divide by, so the samples
            // are copied unchanged.
            if (maximumAbsoluteSampleValue == 0.0f)
            {
                for (int sampleIndex = 0; sampleIndex < inputSampleCount; sampleIndex++)
                {
                    result[sampleIndex] = input[sampleIndex];
                }
            }
            else
            {
                // The reciprocal is computed once and then multiplied into every sample. For
                // example, a peak of 0.25 gives a factor of 4, so -0.25 becomes -1 and 0.1 becomes
                // 0.4.
                float normalizationFactor = 1.0f / maximumAbsoluteSampleValue;

                for (int sampleIndex = 0; sampleIndex < inputSampleCount; sampleIndex++)
                {
                    float amplitudeValue = input[sampleIndex] * normalizationFactor;

                    result[sampleIndex] = amplitudeValue;
                }
            }

            return result;
            #endregion
        }

        /// <summary>
        /// Returns a new array of the same length, so later changes to either array do not reach
        /// the other.
        /// </summary>
        public static float[] CloneSampleArray(float[] sourceSamples)
        {
            #region Method Body
            float[] result = new float[sourceSamples.Length];

            Array.Copy(sourceSamples, result, sourceSamples.Length);

            return result;
            #endregion
        }

        /// <summary>
        /// Argument checks run before dispatch. When the rates are equal, a copy is returned, so
        /// the caller never gets its own array back.
        /// </summary>
        public static float[] PerformBasicAudioResampling(float[] sourceSamples, double sourceSampleRateInHz, double requiredSampleRateInHz)
        {
            #region Method Body

            float[] result;

            ArgumentNullException.ThrowIfNull(sourceSamples, nameof(sourceSamples));

            ArgumentOutOfRangeException.ThrowIfNegativeOrZero(sourceSampleRateInHz, nameof(sourceSampleRateInHz));

            ArgumentOutOfRangeException.ThrowIfNegativeOrZero(requiredSampleRateInHz, nameof(requiredSampleRateInHz));

            if (sourceSampleRateInHz == requiredSampleRateInHz)
            {
                result = CloneSampleArray(sourceSamples);
            }
            else
            {
                if (requiredSampleRateInHz > sourceSampleRateInHz)
                {
                    result = PerformLinearResamplingToIncreaseSampleRate(sourceSamples, sourceSampleRateInHz, requiredSampleRateInHz);
                }
                else
                {
                    // downsampling
                    result = PerformAveragingResamplingToDecreaseSampleRate(sourceSamples, sourceSampleRateInHz, requiredSampleRateInHz);
                }
            }

            return result;
            #endregion
        }

        /// <summary>
        /// Only strict upsampling is accepted; equal or lower target rates throw.
        /// </summary>
        public static float[] PerformLinearResamplingToIncreaseSampleRate(float[] sourceSamples, double sourceSampleRateInHz, double requiredSampleRateInHz)
        {
            #region Method Body

            int outputFrameCount;

            float[] result;

            double downsamplingRatio;

            double upsamplingRatio;

            int frameIndex;

            ArgumentNullException.ThrowIfNull(sourceSamples, nameof(sourceSamples));

            ArgumentOutOfRangeException.ThrowIfNegativeOrZero(sourceSampleRateInHz, nameof(sourceSampleRateInHz));

            ArgumentOutOfRangeException.ThrowIfNegativeOrZero(requiredSampleRateInHz, nameof(requiredSampleRateInHz));

            //
            // upsampling
            //
            ArgumentOutOfRangeException.ThrowIfGreaterThanOrEqual(sourceSampleRateInHz, requiredSampleRateInHz, nameof(sourceSampleRateInHz));

            // Here the ratio is below 1. It is the step, in source frames, between consecutive
            // output frames.
            downsamplingRatio = sourceSampleRateInHz / requiredSampleRateInHz;

            upsamplingRatio = requiredSampleRateInHz / sourceSampleRateInHz;

            // Three samples going from 1 Hz to 2 Hz give ceil(2 * 2) + 1 = 5 outputs, at source
            // positions 0, 0.5, 1, 1.5 and 2. For an empty source, ceil(-2) + 1 = -1, which
            // Math.Max turns into 0.
            outputFrameCount = Math.Max(0, (int)Math.Ceiling((sourceSamples.Length - 1) * upsamplingRatio) + 1);

            result = new float[outputFrameCount];

            for (frameIndex = 0; frameIndex < outputFrameCount; frameIndex++)
            {
                double sourceFrameIndex = frameIndex * downsamplingRatio;

                double sourceFrameIndex_wholeNumberComponent = Math.Truncate(sourceFrameIndex);

                double sourceFrameIndex_fractionalNumberComponent= sourceFrameIndex - sourceFrameIndex_wholeNumberComponent;

                double leftSampleValue = sourceSamples.TryGetSample(sourceFrameIndex_wholeNumberComponent);

                // Past the last sample this neighbour reads 0. At an exact last position the
                // fraction is 0, so the zero has no effect. For two samples going from 3 Hz to 4
                // Hz, however, position 1.5 yields half of the last sample.
                double rightSampleValue = sourceSamples.TryGetSample(sourceFrameIndex_wholeNumberComponent + 1);

                // The left sample's weight shrinks as the position moves toward the right sample.
                // At fraction 0.25 the result is 0.75 * left + 0.25 * right.
                double interpolatedSourceSampleValue = (leftSampleValue * (1 - sourceFrameIndex_fractionalNumberComponent)) + (rightSampleValue * sourceFrameIndex_fractionalNumberComponent);

                result[frameIndex] = (float)interpolatedSourceSampleValue;
            }

            return result;
            #endregion
        }

        /// <summary>
        /// A position below 0 (including -0.5) or at or beyond the end returns 0. Any other
        /// position is truncated toward zero to pick a sample.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        static double TryGetSample(this float[] array, double index)
        {
            return (index < 0 || index >= array.Length) ? 0.0f : array[(int)index];
        }

        /// <summary>
        /// Each output k averages the source interval from k * ratio to (k + 1) * ratio, where
        /// ratio is source rate / target rate. Partial samples at the two edges count by the
        /// fraction of the interval they cover. Equal rates are allowed here and reproduce the
        /// input. The output count is ceil(length * target / source).
        /// </summary>
        public static float[] PerformAveragingResamplingToDecreaseSampleRate(float[] sourceSamples, double sourceSampleRateInHz, double requiredSampleRateInHz)
        {
            ArgumentNullException.ThrowIfNull(sourceSamples, nameof(sourceSamples));

            ArgumentOutOfRangeException.ThrowIfNegativeOrZero(sourceSampleRateInHz, nameof(sourceSampleRateInHz));

            ArgumentOutOfRangeException.ThrowIfNegativeOrZero(requiredSampleRateInHz, nameof(requiredSampleRateInHz));

            //
            // downsampling
            ArgumentOutOfRangeException.ThrowIfGreaterThan(requiredSampleRateInHz, sourceSampleRateInHz, nameof(requiredSampleRateInHz));

            double downsamplingRatio = sourceSampleRateInHz / requiredSampleRateInHz;

            double upsamplingRatio = requiredSampleRateInHz / sourceSampleRateInHz;

            int outputSampleCount = (int)Math.Ceiling(sourceSamples.Length * upsamplingRatio);

            var outputSamples = new float[outputSampleCount];

            for (int outputSampleIndex = 0; outputSampleIndex < outputSampleCount; outputSampleIndex++)
            {
                double accumulator = 0.0;
                double weightSum = 0.0; // Track how much of the "bin" we filled

                double nextOutputFrameIndex = (outputSampleIndex + 1) * downsamplingRatio;

                double currentSourceFrameIndex = outputSampleIndex * downsamplingRatio;

                // 1. Handle the fractional start
                double currentSourceWholeFrameIndex = Math.Floor(currentSourceFrameIndex);
                int sourceSampleIndex = (int)currentSourceWholeFrameIndex;

                double leftSampleValue = sourceSamples.TryGetSample(sourceSampleIndex);

                // Weight is the part of the first sample that lies inside the bin
                double fractionalWeight_Left = 1.0 - (currentSourceFrameIndex - currentSourceWholeFrameIndex);

                accumulator += leftSampleValue * fractionalWeight_Left;
                weightSum += fractionalWeight_Left;

                // 2. Handle the fractional end
                double nextSourceFrameIndex = Math.Floor(nextOutputFrameIndex);
                double rightSampleValue = sourceSamples.TryGetSample(nextSourceFrameIndex);
                // This is the share of the sample at the interval's end that lies inside the bin.
                // When the bin ends exactly on a whole frame, the share is 0.
                double endFraction = nextOutputFrameIndex - nextSourceFrameIndex;

                accumulator += rightSampleValue * endFraction;
                weightSum += endFraction;

                // 3. Handle the full samples in between
                int lastIndex = (int)nextSourceFrameIndex;
                
                // Going from 3 Hz to 2 Hz gives a ratio of 1.5. Output 1 spans 1.5 to 3: sample 1
                // gets weight 0.5 and sample 2 gets weight 1 from this loop. The result is (0.5 *
                // s1 + s2) / 1.5.
                for (int sampleIndex = sourceSampleIndex + 1; sampleIndex < lastIndex; sampleIndex++)
                {
                    // Reads past the end return 0 but still add a weight of 1. So five samples
                    // going from 4 Hz to 2 Hz end with an output of s4 / 2.
                    double sample = sourceSamples.TryGetSample(sampleIndex);
                    accumulator += sample; // sample * 1.0
                    weightSum += 1.0;
                }

                // Avoid division by zero
                if (weightSum <= 0.0)
                {
                    outputSamples[outputSampleIndex] = 0f;
                }
                else
                {
                    double fractionalValue_average = accumulator / weightSum;

                    outputSamples[outputSampleIndex] = (float)fractionalValue_average;
                }
            }

            return outputSamples;
        }
    }
}
