/*
 * Derives the sampling interval, rate and buffer duration of a channel from the times of its first
 * two samples and its largest buffer length, then converts times back into sample indexes. The
 * sample spacing is assumed to be uniform.
 */
namespace NoiseVibrationHarshness.AtfxExport;

public class SampleTimeInformation
{
    private readonly double _timeOfFirstSampleInSeconds;
    private readonly double _timeOfSecondSampleInSeconds;
    private readonly int _largestSampleBufferLength;

    public SampleTimeInformation(double timeOfFirstSampleInSeconds, double timeOfSecondSampleInSeconds, int largestSampleBufferLength)
    {
        _timeOfFirstSampleInSeconds = timeOfFirstSampleInSeconds;
        _timeOfSecondSampleInSeconds = timeOfSecondSampleInSeconds;
        _largestSampleBufferLength = largestSampleBufferLength;
    }

    public double TimeOfFirstSampleInSeconds => _timeOfFirstSampleInSeconds;
    public double TimeOfSecondSampleInSeconds => _timeOfSecondSampleInSeconds;
    /// <summary>
    /// For example, samples at 0.0 s and 0.001 s give 0.001 s between samples.
    /// </summary>
    public double TimeBetweenSamplesInSeconds => TimeOfSecondSampleInSeconds - TimeOfFirstSampleInSeconds;
    /// <summary>
    /// An interval of 0.001 s gives 1000 samples per second. If the two sample times are equal, the
    /// interval is zero and the double division yields infinity.
    /// </summary>
    public double SamplesPerSecond => 1 / TimeBetweenSamplesInSeconds;
    public int LargestSampleBufferLength => _largestSampleBufferLength;
    /// <summary>
    /// For example, 48000 samples at 0.001 s each last 48 s.
    /// </summary>
    public double LargestSampleBufferLengthInSeconds => LargestSampleBufferLength * TimeBetweenSamplesInSeconds;

    /// <summary>
    /// The index counts from the first sample. Math.Round by default rounds halves to the nearest
    /// even number, so 0.0125 s at a 0.001 s interval gives 12.5, which rounds to 12.
    /// </summary>
    public int GetRoundedSampleIndexForTime(double timeInSeconds) =>
        (int)Math.Round((timeInSeconds - TimeOfFirstSampleInSeconds) / TimeBetweenSamplesInSeconds);
}
