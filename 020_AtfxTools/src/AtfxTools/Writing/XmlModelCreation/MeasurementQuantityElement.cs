/*
 * Describes one measured quantity in the XML output. The constructor copies the data type, name
 * and time-data flag from an IComponentData and draws an id from an IdTracker. Setters then fill
 * in the related ids, and GetXmlForInstance renders the element. The static GetElementDefinition
 * builds the type definition without needing an instance. The time-data flag decides whether a
 * channel-or-PID element appears at all, and isObdiiPid picks that element's name.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using AtfxTools.RelationsAndAttributes;

internal sealed class MeasurementQuantityElement : AtfxTools.AtfxElements.ElementBase
{
    public const string ElementName = "MeasurementQuantity";
    public const string BaseType = "AoMeasurementQuantity";
    /// <summary>
    /// This field, name and isTimeData are read from componentData once, in the constructor. Later
    /// changes to the source object are not seen in the output.
    /// </summary>
    private readonly AtfxTools.OdsDataType odsDataType;
    private readonly int id;
    private readonly string name;
    private readonly bool isTimeData;
    private bool isObdiiPid;
    /// <summary>
    /// Related ids that are never set stay 0 and are written as 0. channelOrObdiiPid is written
    /// only for data that is not time data.
    /// </summary>
    private int channelOrObdiiPid, unit, quantity, localColumns, measurement;
    private System.Collections.Generic.IEnumerable<int> parameterSetIds;

    public MeasurementQuantityElement(AtfxTools.IComponentData componentData, AtfxTools.IdTracker idTracker)
    {
        odsDataType = componentData.OdsDataType;
        // The id is drawn during construction, so each new instance takes an id from the tracker
        // whether or not it is written.
        id = idTracker.GetNextId(StringTable.acb(4317));
        name = componentData.Name;
        isTimeData = componentData.IsTimeData;
        // Starts empty so that an element with no parameter sets still hands a sequence to
        // GetSpaceDelimitedIdList.
        parameterSetIds = System.Array.Empty<int>();
    }

    public bool GetIsObdiiPid() { return isObdiiPid; }

    public void SetIsObdiiPid(bool value) { isObdiiPid = value; }

    public int GetChannelOrObdiiPid() { return channelOrObdiiPid; }

    public void SetChannelOrObdiiPid(int value) { channelOrObdiiPid = value; }

    public int GetUnit() { return unit; }

    public void SetUnit(int value) { unit = value; }

    public int GetQuantity() { return quantity; }

    public void SetQuantity(int value) { quantity = value; }

    public int GetLocalColumns() { return localColumns; }

    public void SetLocalColumns(int value) { localColumns = value; }

    public int GetMeasurement() { return measurement; }

    public void SetMeasurement(int value) { measurement = value; }

    public System.Collections.Generic.IEnumerable<int> GetParameterSetIds() { return parameterSetIds; }

    /// <summary>
    /// Keeps the caller's sequence reference, which is enumerated only when the XML is built.
    /// </summary>
    public void SetParameterSetIds(System.Collections.Generic.IEnumerable<int> value) { parameterSetIds = value; }

    public override int Id { get { return id; } }

    public static System.Xml.Linq.XElement GetElementDefinition(AtfxTools.AtfxDeclarationsManager dm, AtfxTools.RelationsAndAttributes.AttributeChecker ac)
    {
        string elementName = StringTable.acb(5951);
        // The definition is two fixed child elements, four application attributes and seven
        // relation attributes. The last three relations pass null as their third argument, and the
        // very last one also uses a different fifth argument from the others.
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
        // The data type is written through AtfxTypeConversion.ConvertOdsDataTypeToString. The
        // middle part of the composed third child is lower-cased with ToLowerInvariant.
        System.Xml.Linq.XElement element = AtfxTools.AtfxElements.ElementBase.NewXElement(elementName,
            AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(5242), id),
            AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(5258), name),
            AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(5288), string.Concat(StringTable.acb(5306), StringTable.acb(5317).ToLowerInvariant(), StringTable.acb(5363))),
            AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(2825), AtfxTools.AtfxTypeConversion.ConvertOdsDataTypeToString(odsDataType)),
            AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(2816), GetUnit()),
            AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(2843), GetQuantity()),
            AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(2834), GetLocalColumns()),
            AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(2862), GetMeasurement()));
        // Time data gets no channel-or-PID element, so isObdiiPid and channelOrObdiiPid have no
        // effect on its output.
        if (!isTimeData)
        {
            // The flag picks the element name, while the value always comes from the same field.
            // With isObdiiPid false and channelOrObdiiPid 12, the element named by acb(2874) holds
            // 12; with the flag true, the one named by acb(2882) holds 12.
            element.Add(AtfxTools.AtfxElements.ElementBase.NewXElement(GetIsObdiiPid() ? StringTable.acb(2882) : StringTable.acb(2874), GetChannelOrObdiiPid()));
        }
        // Parameter sets are added after the optional element, so they stay the last child whether
        // or not that element is present.
        element.Add(AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(2911), AtfxTools.AtfxElements.ElementBase.GetSpaceDelimitedIdList(GetParameterSetIds())));
        return element;
    }
}
