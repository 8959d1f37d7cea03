using AtfxTools;
using AtfxTools.AtfxElements;
using AtfxTools.RelationsAndAttributes;
using System.Xml.Linq;

internal sealed class ChannelElement : ElementBase
{

    string Name;
    public const string ElementName = "Channel";
    public const string BaseType = "AoTestDevice";
    private readonly int _id;
    private int _global_flag;
    private int _independent;
    private int _maximum_quantisation;
    private int _sequence_representation;

    public ChannelElement(string name, IdTracker idTracker)
    {
        this.Name = name;
        this._id = idTracker.GetNextId(ElementNames.AoChannel);
    }

    public override int Id => _id;
    public int GetFlags() => _global_flag;
    public void SetFlags(int value) => _global_flag = value;
    public int GetStatus() => _independent;
    public void SetStatus(int value) => _independent = value;
    public int GetKind() => _maximum_quantisation;
    public void SetKind(int value) => _maximum_quantisation = value;
    public int GetVersion() => _sequence_representation;
    public void SetVersion(int value) => _sequence_representation = value;

    public static XElement GetElementDefinition(AtfxDeclarationsManager dm, AttributeChecker ac)
    {
        return NewXElement(ElementName,
                NewXElement(Attributes.Name, ElementNames.AoChannel),
                NewXElement(Attributes.InstanceName, Attributes.nvalue),
                GetApplicationAttribute(ElementNames.AoChannel,dm, ac, Attributes.Independent, Attributes.r_long),
                GetApplicationAttribute(ElementNames.AoChannel,dm, ac, Attributes.Maximum_quantisation, Attributes.n),
                GetApplicationAttribute(ElementNames.AoChannel,dm, ac, Attributes.Global_flag, Attributes.r_long),
                GetRelationAttribute(Attributes.AoSubmatrix_relation, Attributes.AoSubmatrix_relation, Attributes.AoLocal_column, 1, Attributes.AoUnit, Attributes.InverseRelation, ElementNames.AoChannel,ac),
                GetRelationAttribute(Attributes.Ao_physical_dimension_relation, Attributes.Ao_physical_dimension_relation, null, 1, Attributes.AoUnit, Attributes.InverseRelation, ElementNames.AoChannel, ac),
                GetRelationAttribute(Attributes.Ao_axis_relation, Attributes.Ao_axis_relation, null, 1, Attributes.AoUnit, Attributes.InverseRelation, ElementNames.AoChannel, ac),
                GetRelationAttribute(Attributes.Ao_unit_relation, Attributes.Ao_unit_relation, null, 0, Attributes.AoUnit, ElementNames.AoChannel, ElementNames.AoChannel, ac));


    }

    protected override XElement GetXmlForInstance()
    {
        return NewXElement(Attributes.ElementInstance,
                    NewXElement(Attributes.id, Id),
                    NewXElement(Attributes.Name, Name),
                    NewXElement(Attributes.aggregates, $"{Attributes.AggregatesPrefix}{Attributes.AoStructureComponent.ToLowerInvariant()}{Attributes.ModelAccess}{Attributes.AoChannel.ToLowerInvariant()}"),
                    NewXElement(Attributes.Global_flag, GetFlags()),
                    NewXElement(Attributes.Independent, GetStatus()),
                    NewXElement(Attributes.Maximum_quantisation, GetVersion()),
                    NewXElement(Attributes.Sequence_representation, GetKind())
            );
    }
}
