/// <summary>
/// Tracks a drift counter that moves one step toward the observed value n only after enough net
/// calls push in the same direction. ApplyOffset then subtracts that counter from a mark position.
/// </summary>
internal sealed class ZeroOffsetTracker
{
    private readonly int maxSampleIntervalN;
    private int intervalN = 0;
    private int counter = 0;

    public ZeroOffsetTracker(uint exportSamplingRateInMs, uint samplingRateInMs)
    {
        this.maxSampleIntervalN = (int)(samplingRateInMs * (exportSamplingRateInMs / ConstantProvider.itk(7)));
    }

    public void Track(int n)
    {
        if (n > counter)
        {
            this.intervalN += 1;

            if (this.intervalN > maxSampleIntervalN)
            {
                this.intervalN = 0;
                counter += 1;
            }
        }
        else if (n < counter)
        {
            this.intervalN -= 1;

            if (this.intervalN < -this.maxSampleIntervalN)
            {
                counter -= 1;
                this.intervalN = 0;
            }
        }
    }

    public short ApplyOffset(short oldMarkPosition)
    {
        // The difference is cast to short, so results outside the short range wrap around.
        return (short)(oldMarkPosition - this.counter);
    }
}
