/*
 * Builds the definition and the instance XML for a channel element of an ATFX document. The static
 * GetElementDefinition returns the element's declaration: its name, an instance-name attribute,
 * three application attributes and four relations. Each ChannelElement object holds a name, an id
 * and four integer references, and GetXmlForInstance renders them as one instance element. The id
 * is taken from the shared IdTracker in the constructor, so the order in which channels are
 * created sets their numbering. The four integers start at zero and stay zero unless their setters
 * run before the XML is produced.
 */
using AtfxTools;
using AtfxTools.AtfxElements;
using AtfxTools.RelationsAndAttributes;
using System.Xml.Linq;

internal sealed class ChannelElement : ElementBase
{

    string Name;
    public const string ElementName = "Channel";
    public const string BaseType = "AoTestDevice";
    /// <summary>
    /// Set once in the constructor from the value GetNextId returns for the ElementNames.AoChannel
    /// key, and never changed afterwards.
    /// </summary>
    private readonly int _id;
    /// <summary>
    /// This field and the next three are written into the instance XML exactly as stored, and
    /// default to zero.
    /// </summary>
    private int _scope;
    private int _independent;
    private int _measurementQuantity;
    private int _unit;

    public ChannelElement(string name, IdTracker idTracker)
    {
        this.Name = name;
        this._id = idTracker.GetNextId(ElementNames.AoChannel);
    }

    public override int Id => _id;
    public int GetScope() => _scope;
    public void SetScope(int value) => _scope = value;
    public int GetIndependent() => _independent;
    public void SetIndependent(int value) => _independent = value;
    public int GetMeasurementQuantity() => _measurementQuantity;
    public void SetMeasurementQuantity(int value) => _measurementQuantity = value;
    public int GetUnit() => _unit;
    public void SetUnit(int value) => _unit = value;

    public static XElement GetElementDefinition(AtfxDeclarationsManager dm, AttributeChecker ac)
    {
        // Scope, independent and measurement quantity are declared with a minimum of 1 and the
        // unit relation with 0. Only the scope relation names a base relation; the others pass
        // null for it.
        return NewXElement(ElementName,
                NewXElement(Attributes.Name, ElementNames.AoChannel),
                NewXElement(Attributes.InstanceName, Attributes.nvalue),
                GetApplicationAttribute(ElementNames.AoChannel,dm, ac, Attributes.Independent, Attributes.r_long),
                GetApplicationAttribute(ElementNames.AoChannel,dm, ac, Attributes.Unit, Attributes.n),
                GetApplicationAttribute(ElementNames.AoChannel,dm, ac, Attributes.Scope, Attributes.r_long),
                GetRelationAttribute(Attributes.ScopeRelation, Attributes.ScopeRelation, Attributes.ScopeBaseRelation, 1, Attributes.Unlimited, Attributes.InverseRelation, ElementNames.AoChannel,ac),
                GetRelationAttribute(Attributes.IndependentRelation, Attributes.IndependentRelation, null, 1, Attributes.Unlimited, Attributes.InverseRelation, ElementNames.AoChannel, ac),
                GetRelationAttribute(Attributes.MeasurementQuantityRelation, Attributes.MeasurementQuantityRelation, null, 1, Attributes.Unlimited, Attributes.InverseRelation, ElementNames.AoChannel, ac),
                GetRelationAttribute(Attributes.UnitRelation, Attributes.UnitRelation, null, 0, Attributes.Unlimited, ElementNames.AoChannel, ElementNames.AoChannel, ac));


    }

    protected override XElement GetXmlForInstance()
    {
        // The aggregates value is built by concatenation: the prefix, the lower-cased
        // structure-component name, the ModelAccess text, and then the lower-cased channel name.
        return NewXElement(Attributes.ElementInstance,
                    NewXElement(Attributes.id, Id),
                    NewXElement(Attributes.Name, Name),
                    NewXElement(Attributes.aggregates, $"{Attributes.AggregatesPrefix}{Attributes.AoStructureComponent.ToLowerInvariant()}{Attributes.ModelAccess}{Attributes.AoChannel.ToLowerInvariant()}"),
                    NewXElement(Attributes.Scope, GetScope()),
                    NewXElement(Attributes.Independent, GetIndependent()),
                    NewXElement(Attributes.Unit, GetUnit()),
                    NewXElement(Attributes.MeasurementQuantity, GetMeasurementQuantity())
            );
    }
}
