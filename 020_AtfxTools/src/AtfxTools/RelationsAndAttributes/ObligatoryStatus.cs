/*
 * Obligatory or Optional, with Mandatory and NotObligatory as equal-valued aliases.
 */
namespace AtfxTools.RelationsAndAttributes
{
    public enum ObligatoryStatus
    {
        Obligatory,
        Optional,
        Mandatory = Obligatory,
        NotObligatory = Optional
    }
}
