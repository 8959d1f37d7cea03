/*
 * Converts audio between 16-bit integer and floating-point samples, scales float audio to a peak
 * of 1, and changes sample rate. PerformBasicAudioResampling checks its arguments, then copies for
 * equal rates, interpolates linearly when raising the rate, or averages weighted source spans when
 * lowering it. Both resamplers read the source through GetSampleIfInBounds, which treats positions
 * outside the array as silence. Every public method returns a new array and leaves its input
 * unchanged.
 */
using System.Runtime.CompilerServices;
using BrivaVik.Signals;

namespace NoiseVibrationHarshness.Gui.FrequencyTrackerBasic;

public static class AudioTools
{
    public static float[] ToFloatingPointSamplesArray( this SignalS signalS )
    {
        if( signalS is null || signalS.Data == null )
        {
            return [];
        }

        short[] shortSamples = signalS.Data;
        int N = shortSamples.Length;
        // Dividing by 32768, the magnitude of short.MinValue, maps -32768 to exactly -1.0 and
        // 32767 to about 0.99997; a null signal or null Data gives an empty array.
        float nF = Math.Abs( (float) short.MinValue );
        var floatingPointSamples = new float[N];

        for( int i = 0; i < N; i++ )
        {
            floatingPointSamples[i] = shortSamples[i] / nF;
        }

        return floatingPointSamples;
    }

    public static short[] ConvertFloatingPointSamplesTo16BitSamples( float[] inputSamples )
    {
        short[] outputSamples = new short[inputSamples.Length];

        for( int i = 0; i < inputSamples.Length; i++ )
        {
            float currentSample = inputSamples[i];

            // Values outside [-1, 1] are clamped first so the scaled result fits in a short.
            if( currentSample > 1.0f )
            {
                currentSample = 1.0f;
            }
            else if( currentSample < -1.0f )
            {
                currentSample = -1.0f;
            }

            // Scaling by 32767 rather than 32768 maps 1.0 to 32767 and -1.0 to -32767; for example
            // 0.5 gives 16383.5, which Math.Round's default round-to-even takes to 16384.
            outputSamples[i] = (short) ( Math.Round( currentSample * 32767.0f ) );
        }

        return outputSamples;
    }

    public static float[] NormalizeFloatingPointAudio( float[] input )
    {
        // The peak starts at zero, so an empty array leaves it at zero.
        float inputMaximum = 0.0f;

        for( int i = 0; i < input.Length; i++ )
        {
            // get absolute sample value
            float absoluteSampleValue = Math.Abs( input[i] );

            // do we have a new maximum?
            if( absoluteSampleValue > inputMaximum )
            {
                // yes, remember it
                inputMaximum = absoluteSampleValue;
            }
        }

        // Create new array to output normalized samples
        var outputSignal = new float[input.Length];

        // All-zero or empty input has no peak to scale by, so it is copied unchanged, which also
        // avoids dividing by zero.
        if( inputMaximum ==  0.0f)
        {
            // just copy input to output
            for( int i = 0; i < input.Length; i++ )
            {
                outputSignal[i] = input[i];
            }

            return outputSignal;
        }

        // calculate gain
        float gain = 1.0f / inputMaximum;

        // apply gain to input samples and write it to the output sample
        for( int i = 0; i < input.Length; i++ )
        {
            // The gain is the reciprocal of the peak, so the loudest sample ends at magnitude 1; a
            // peak of 0.25 gives a gain of 4 and turns 0.1 into 0.4.
            float inputSampleValue = input[i];
            float outputSampleValue = inputSampleValue * gain;
            outputSignal[i] = outputSampleValue;
        }

        return outputSignal;
    }

    public static float[] CloneSampleArray( float[] sourceSamples )
    {
        float[] clonedSamples = new float[sourceSamples.Length];
        Array.Copy( sourceSamples, clonedSamples, sourceSamples.Length );

        return clonedSamples;
    }

    public static float[] PerformBasicAudioResampling(
        float[] sourceSamples,
        double sourceSampleRateInHz,
        double requiredSampleRateInHz )
    {
        // The resamplers repeat these checks, so they can also be called directly.
        ArgumentNullException.ThrowIfNull( sourceSamples );
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero( sourceSampleRateInHz );
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero( requiredSampleRateInHz );

        // Equal rates return a copy rather than the input array, so callers may change the result
        // freely.
        if( sourceSampleRateInHz == requiredSampleRateInHz )
        {
            return CloneSampleArray( sourceSamples );
        }

        if( requiredSampleRateInHz > sourceSampleRateInHz )
        {
            return PerformLinearResamplingToIncreaseSampleRate( sourceSamples, sourceSampleRateInHz, requiredSampleRateInHz );
        }
        else
        {
            return PerformAveragingResamplingToDecreaseSampleRate( sourceSamples, sourceSampleRateInHz, requiredSampleRateInHz );
        }
    }

    public static float[] PerformLinearResamplingToIncreaseSampleRate(
        float[] sourceSamples,
        double sourceSampleRateInHz,
        double requiredSampleRateInHz )
    {
        ArgumentNullException.ThrowIfNull( sourceSamples );
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero( sourceSampleRateInHz );
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero( requiredSampleRateInHz );
        // The required rate must be strictly higher; equal rates throw here, whereas the averaging
        // resampler accepts them.
        ArgumentOutOfRangeException.ThrowIfGreaterThanOrEqual( sourceSampleRateInHz, requiredSampleRateInHz );

        double resamplingRatio = requiredSampleRateInHz / sourceSampleRateInHz;
        double reciprocalOfResamplingRatio = sourceSampleRateInHz / requiredSampleRateInHz;

        // The output spans the input from its first to its last sample: 3 samples taken from 1000
        // Hz to 2000 Hz give (3 - 1) * 2 = 4, plus 1, so 5 outputs.
        int outputSamplesCount = (int) ( Math.Ceiling( (sourceSamples.Length - 1) * resamplingRatio ) ) + 1;
        float[] outputSamples = new float[outputSamplesCount];

        for( int i = 0; i < outputSamplesCount; i++ )
        {
            // This is the output's position in source-sample units; in that example outputs 0 to 4
            // land at 0, 0.5, 1, 1.5 and 2.
            double original_i = i * reciprocalOfResamplingRatio;
            double original_i_fractionless = Math.Truncate( original_i );
            double difference = original_i - original_i_fractionless;

            int firstOriginalIndex = (int) original_i_fractionless;
            int secondOriginalIndex = firstOriginalIndex + 1;

            double firstSampleValue = GetSampleIfInBounds(sourceSamples, firstOriginalIndex);
            double secondSampleValue = GetSampleIfInBounds(sourceSamples, secondOriginalIndex);

            // The lower neighbour is weighted by 1 - difference and the upper by difference, so
            // position 0.5 yields the mean of samples 0 and 1; at position 2 the upper index 3
            // lies past the end, but its weight is 0.
            double firstSampleValueMultiplied = firstSampleValue * (1 - difference);
            secondSampleValue *= difference;

            double resampledSampleValue = firstSampleValueMultiplied + secondSampleValue;

            outputSamples[i] = (float) resampledSampleValue;
        }

        return outputSamples;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static double GetSampleIfInBounds( float[] samples, int index, double fallbackValue = 0.0 )
    {
        // Indices outside the array return the fallback, 0 unless one is given, so the resamplers
        // need no edge handling and see the signal as zero beyond both ends.
        if( index >= 0 && index < samples.Length )
        {
            return samples[index];
        }

        return fallbackValue;
    }

    public static float[] PerformAveragingResamplingToDecreaseSampleRate(
        float[] sourceSamples,
        double sourceSampleRateInHz,
        double requiredSampleRateInHz )
    {
        ArgumentNullException.ThrowIfNull( sourceSamples );
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero( sourceSampleRateInHz );
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero( requiredSampleRateInHz );
        // The rates may be equal; then each output window covers exactly one source sample and the
        // input is reproduced.
        ArgumentOutOfRangeException.ThrowIfGreaterThan( requiredSampleRateInHz, sourceSampleRateInHz );

        double resamplingRatio = requiredSampleRateInHz / sourceSampleRateInHz;
        double reciprocalOfResamplingRatio = sourceSampleRateInHz / requiredSampleRateInHz;

        // The count is the input length scaled by the ratio and rounded up: 5 samples taken from
        // 2000 Hz to 1000 Hz give ceil(2.5) = 3 outputs.
        int outputSamplesCount = (int) ( Math.Ceiling( sourceSamples.Length * resamplingRatio ) );
        float[] outputSamples = new float[outputSamplesCount];

        for( int i = 0; i < outputSamplesCount; i++ )
        {
            double accumulatedSamples = 0.0;
            double totalWeight = 0.0;

            // Output i averages the source interval from i * r to (i + 1) * r, with r the
            // source-to-required ratio; samples cut by either edge are weighted by the share of
            // them inside the window.
            double original_i = i * reciprocalOfResamplingRatio;

            double nextI = ( i + 1 ) * reciprocalOfResamplingRatio;
            double iFractionless = Math.Floor( original_i );
            int iFractionlessAsInt = (int) iFractionless;

            double fractionalPart = original_i - iFractionless;
            double fractionalPartOfNextI;

            double currentSample = GetSampleIfInBounds(sourceSamples, iFractionlessAsInt);

            // The first sample adds only its part from original_i onward: from 3000 Hz to 2000 Hz,
            // output 1 starts at 1.5, so sample 1 gets weight 0.5.
            double firstValue = currentSample * ( 1.0 - fractionalPart );
            accumulatedSamples += firstValue;
            totalWeight += ( 1.0 - fractionalPart );

            double nextIFractionless = Math.Floor( nextI );
            int nextIFractionlessAsInt = (int) nextIFractionless;
            double nextSample = GetSampleIfInBounds(sourceSamples, nextIFractionlessAsInt);
            // The sample holding the window's end adds the part before nextI; when nextI is whole,
            // as 3.0 is in that example, its weight is 0.
            fractionalPartOfNextI = nextI - nextIFractionless;

            nextSample *= fractionalPartOfNextI;
            accumulatedSamples += nextSample;
            totalWeight += fractionalPartOfNextI;

            // Samples strictly between the two edge samples count fully; output 1 in the example
            // adds sample 2 with weight 1, giving (0.5 * s1 + s2) / 1.5.
            for( int sampleWholeIndex = iFractionlessAsInt + 1; sampleWholeIndex < nextIFractionlessAsInt; sampleWholeIndex++ )
            {
                // Indices past the end read as 0 but still add weight 1, so with 5 samples taken
                // from 2000 Hz to 1000 Hz the last output is s4 / 2.
                var wholeSample = GetSampleIfInBounds(sourceSamples, sampleWholeIndex);
                accumulatedSamples += wholeSample;

                totalWeight += 1.0;
            }

            if( totalWeight <= 0.0 )
            {
                // It is silence
                outputSamples[i] = 0.0f;
                continue;
            }

            // Dividing by the summed weights means a stretch of constant value c inside the input
            // yields c.
            double averageSampleWeight = accumulatedSamples / totalWeight;
            outputSamples[i] = (float) averageSampleWeight;
        }
        return outputSamples;
    }
}
