/// <summary>
/// Immutable holder that pairs an active flag with two IndexRange values taken from the primary
/// constructor and returns them unchanged through getter methods.
/// </summary>
internal sealed class FrameInfo(bool active, IndexRange firstRange, IndexRange secondRange)
{
    private readonly bool active = active;
    private readonly IndexRange firstRange = firstRange;
    private readonly IndexRange secondRange = secondRange;

    public bool GetActive()
    {
        return this.active;
    }
    
    public IndexRange GetFirstRange()
    {
        return this.firstRange;
    }
    
    public IndexRange GetSecondRange()
    {
        return this.secondRange;
    }
}
