/*
 * Describes one relation so that it can be checked: its name, its target, an optional base
 * relation, its occurrence bounds, its inverse name and the element type that owns it. Whether the
 * relation is based or extended is derived from BaseRelationName rather than stored. Deconstruct
 * returns the seven constructor values in constructor order.
 */
namespace AtfxTools.RelationsAndAttributes;

public record RelationToCheck
{
    public RelationToCheck(string RelationName, string RefTo, string BaseRelationName, int? MinOccurs, string MaxOccurs, string InverseRelationName, string ElementTypeToWhichThisRelationBelongs)
    {
        this.RelationName = RelationName;
        this.RefTo = RefTo;
        this.BaseRelationName = BaseRelationName;
        this.MinOccurs = MinOccurs;
        this.MaxOccurs = MaxOccurs;
        this.InverseRelationName = InverseRelationName;
        this.ElementTypeToWhichThisRelationBelongs = ElementTypeToWhichThisRelationBelongs;
    }

    public string RelationName { get; init; }
    public string RefTo { get; init; }
    public string BaseRelationName { get; init; }
    /// <summary>
    /// A null or empty base relation name makes this false and IsExtendedRelation true, so the two
    /// are always opposite.
    /// </summary>
    public bool IsBasedRelation => !string.IsNullOrEmpty(BaseRelationName);
    public bool IsExtendedRelation => !IsBasedRelation;
    /// <summary>
    /// MinOccurs may be null when no minimum is given, while MaxOccurs is kept as text rather than
    /// a number.
    /// </summary>
    public int? MinOccurs { get; init; }
    public string MaxOccurs { get; init; }
    public string InverseRelationName { get; init; }
    public string ElementTypeToWhichThisRelationBelongs { get; init; }

    public void Deconstruct(out string RelationName, out string RefTo, out string BaseRelationName, out int? MinOccurs, out string MaxOccurs, out string InverseRelationName, out string ElementTypeToWhichThisRelationBelongs)
    {
        RelationName = this.RelationName;
        RefTo = this.RefTo;
        BaseRelationName = this.BaseRelationName;
        MinOccurs = this.MinOccurs;
        MaxOccurs = this.MaxOccurs;
        InverseRelationName = this.InverseRelationName;
        ElementTypeToWhichThisRelationBelongs = this.ElementTypeToWhichThisRelationBelongs;
    }

}
