using System;
using System.Collections.Generic;
using System.Xml.Linq;
using AtfxTools.RelationsAndAttributes;

internal sealed class MeasurementQuantityElement : AtfxTools.AtfxElements.ElementBase
{
    public const string ElementName = "MeasurementQuantity";
    public const string BaseType = "AoMeasurementQuantity";
    private readonly AtfxTools.OdsDataType odsDataType;
    private readonly int id;
    private readonly string name;
    private readonly bool isTimeData;
    private bool isScalar;
    private int precision, minimumValue, maximumValue, sequenceLength, revision;
    private System.Collections.Generic.IEnumerable<int> channelIds;

    public MeasurementQuantityElement(AtfxTools.IComponentData componentData, AtfxTools.IdTracker idTracker)
    {
        odsDataType = componentData.OdsDataType;
        id = idTracker.GetNextId(StringTable.acb(4317));
        name = componentData.Name;
        isTimeData = componentData.IsTimeData;
        channelIds = System.Array.Empty<int>();
    }

    public bool GetIsScalar() { return isScalar; }

    public void SetIsScalar(bool value) { isScalar = value; }

    public int GetPrecision() { return precision; }

    public void SetPrecision(int value) { precision = value; }

    public int GetMinimumValue() { return minimumValue; }

    public void SetMinimumValue(int value) { minimumValue = value; }

    public int GetMaximumValue() { return maximumValue; }

    public void SetMaximumValue(int value) { maximumValue = value; }

    public int GetSequenceLength() { return sequenceLength; }

    public void SetSequenceLength(int value) { sequenceLength = value; }

    public int GetRevision() { return revision; }

    public void SetRevision(int value) { revision = value; }

    public System.Collections.Generic.IEnumerable<int> GetChannelIds() { return channelIds; }

    public void SetChannelIds(System.Collections.Generic.IEnumerable<int> value) { channelIds = value; }

    public override int Id { get { return id; } }

    public static System.Xml.Linq.XElement GetElementDefinition(AtfxTools.AtfxDeclarationsManager dm, AtfxTools.RelationsAndAttributes.AttributeChecker ac)
    {
        string elementName = StringTable.acb(5951);
        return AtfxTools.AtfxElements.ElementBase.NewXElement(elementName,
            AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(5985), StringTable.acb(6007)),
            AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(6038), StringTable.acb(6099)),
            AtfxTools.AtfxElements.ElementBase.GetApplicationAttribute(StringTable.acb(6007), dm, ac, StringTable.acb(5673), StringTable.acb(5685), null, null, null, null),
            AtfxTools.AtfxElements.ElementBase.GetApplicationAttribute(StringTable.acb(6007), dm, ac, StringTable.acb(5716), StringTable.acb(5985), null, null, null, null),
            AtfxTools.AtfxElements.ElementBase.GetApplicationAttribute(StringTable.acb(6007), dm, ac, StringTable.acb(5773), StringTable.acb(5776), null, null, null, null),
            AtfxTools.AtfxElements.ElementBase.GetApplicationAttribute(StringTable.acb(6007), dm, ac, StringTable.acb(5812), StringTable.acb(5869), null, null, null, null),
            AtfxTools.AtfxElements.ElementBase.GetRelationAttribute(StringTable.acb(5391), StringTable.acb(5391), StringTable.acb(5382), new int?(0), StringTable.acb(5421), StringTable.acb(5427), StringTable.acb(6007), ac),
            AtfxTools.AtfxElements.ElementBase.GetRelationAttribute(StringTable.acb(5464), StringTable.acb(5464), StringTable.acb(5481), new int?(1), StringTable.acb(5421), StringTable.acb(6007), StringTable.acb(6007), ac),
            AtfxTools.AtfxElements.ElementBase.GetRelationAttribute(StringTable.acb(5490), StringTable.acb(5490), StringTable.acb(5544), new int?(1), StringTable.acb(5421), StringTable.acb(6007), StringTable.acb(6007), ac),
            AtfxTools.AtfxElements.ElementBase.GetRelationAttribute(StringTable.acb(5570), StringTable.acb(5570), StringTable.acb(5610), new int?(1), StringTable.acb(5421), StringTable.acb(5427), StringTable.acb(6007), ac),
            AtfxTools.AtfxElements.ElementBase.GetRelationAttribute(StringTable.acb(5626), StringTable.acb(5626), null, new int?(0), StringTable.acb(5421), StringTable.acb(6007), StringTable.acb(6007), ac),
            AtfxTools.AtfxElements.ElementBase.GetRelationAttribute(StringTable.acb(5131), StringTable.acb(5131), null, new int?(0), StringTable.acb(5421), StringTable.acb(6007), StringTable.acb(6007), ac),
            AtfxTools.AtfxElements.ElementBase.GetRelationAttribute(StringTable.acb(5146), StringTable.acb(5146), null, new int?(0), StringTable.acb(5155), StringTable.acb(6007), StringTable.acb(6007), ac));
    }

    protected override System.Xml.Linq.XElement GetXmlForInstance()
    {
        string elementName = StringTable.acb(5206);
        System.Xml.Linq.XElement element = AtfxTools.AtfxElements.ElementBase.NewXElement(elementName,
            AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(5242), id),
            AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(5258), name),
            AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(5288), string.Concat(StringTable.acb(5306), StringTable.acb(5317).ToLowerInvariant(), StringTable.acb(5363))),
            AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(2825), AtfxTools.AtfxTypeConversion.ConvertOdsDataTypeToString(odsDataType)),
            AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(2816), GetMinimumValue()),
            AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(2843), GetMaximumValue()),
            AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(2834), GetSequenceLength()),
            AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(2862), GetRevision()));
        if (!isTimeData)
        {
            element.Add(AtfxTools.AtfxElements.ElementBase.NewXElement(GetIsScalar() ? StringTable.acb(2882) : StringTable.acb(2874), GetPrecision()));
        }
        element.Add(AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(2911), AtfxTools.AtfxElements.ElementBase.GetSpaceDelimitedIdList(GetChannelIds())));
        return element;
    }
}
