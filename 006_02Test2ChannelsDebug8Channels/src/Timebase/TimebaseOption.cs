/// <summary>
/// Immutable pair of a timebase index and the frequency the driver reported for it.
/// TimebaseResolver creates one only after the query status for that index was Ok. GetInterval
/// derives the interval through FrequencyToInterval, so it throws if the stored frequency is at or
/// below that method's threshold.
/// </summary>
internal sealed class TimebaseOption {
    private readonly uint _timebaseIndex;
    private readonly double _frequency;

    public TimebaseOption(uint timebaseIndex, double frequency) {
        _timebaseIndex = timebaseIndex;
        _frequency = frequency;
    }

    public uint GetTimebaseIndex() => _timebaseIndex;

    public double GetFrequency() => _frequency;

    public double GetInterval() => TimebaseResolver.FrequencyToInterval(GetFrequency());

    public override string ToString() =>
        $"{LocalizedStrings.GetString(38388)}{GetTimebaseIndex()}{LocalizedStrings.GetString(38041)}{GetFrequency()}{LocalizedStrings.GetString(38197)}{GetInterval()}";
}
