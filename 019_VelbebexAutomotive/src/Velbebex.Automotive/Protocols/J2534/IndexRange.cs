/// <summary>
/// Read-only struct that keeps a start and an end integer exactly as passed and reads them back
/// through getters.
/// </summary>
internal readonly struct IndexRange
{
    private readonly int start;
    private readonly int end;

    public IndexRange(int start, int end)
    {
        this.start = start;
        this.end = end;
    }

    public int GetStart()
    {
        return this.start;
    }

    public int GetEnd()
    {
        return this.end;
    }
}
