namespace AtfxTools.RelationsAndAttributes
{
    public enum ObligatoryStatus
    {
        Obligatory,
        Optional
    }
}
