using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AtfxTools;
using AtfxTools.AtfxElements;
using AtfxTools.RelationsAndAttributes;

/// <summary>
/// ASAM ATFX element 'Scope'
/// </summary>
internal sealed class ScopeElement : ElementBase
{
    private string name;
    private readonly int id;

    private IEnumerable<int> measurements;
    private IEnumerable<int> orderSequences;
    private int mtsId;

    public const string ElementName = "Scope";
    public const string BaseType = "AoTestDevice";

    public ScopeElement(string name, IdTracker tracker)
    {
        this.name = name;

        id = tracker.GetNextId(BaseType);
        measurements = [];
        orderSequences = [];
    }


    public override int Id
    {
        get { return id; }
    }

    public IEnumerable<int> GetChannelIds()
    {
        return measurements;
    }

    public void SetChannelIds(IEnumerable<int> ids)
    {
        measurements = ids;
    }

    public IEnumerable<int> GetSensorIds()
    {
        return orderSequences;
    }

    public void SetSensorIds(IEnumerable<int> ids)
    {
        orderSequences = ids;
    }

    public int GetOrder()
    {
        return mtsId;
    }

    public void SetOrder(int id)
    {
        mtsId = id;
    }

    public static XElement GetElementDefinition(AtfxDeclarationsManager dm, AttributeChecker ac)
    {
        return NewXElement(
            "element",
            new object[]
            {
                NewXElement("name", "Scope"),
                NewXElement("type", "AoTestDevice"),
                GetApplicationAttribute("Scope", dm, ac, "Name", "TestEquipment"),
                GetApplicationAttribute("Scope", dm, ac, "MTS_FileName",  "Scope"),
                GetApplicationAttribute("Scope", dm, ac, "MTS_Path", "Scope"),
                GetRelationAttribute("Measurements", "AoMeasurement", null, 0, "Scope", "Scope", "Scope", ac),
                GetRelationAttribute("OrderSequences", "AoOrderSequence", null, 0, "Scope", "Scope", "Scope", ac),
                GetRelationAttribute("ExternalComponent", "AoExternalComponent", null, 0, "Scope", "Scope", "Scope", ac)
            });
    }

    protected override XElement GetXmlForInstance()
    {
        return NewXElement("AoTestDevice",
            new object[]
            {
                NewXElement("AoTestDevice", id),
                NewXElement("Name", name),
                NewXElement("MimeType", string.Concat("application/x-asam.", ElementName.ToLowerInvariant(), ".", BaseType.ToLowerInvariant())),
                NewXElement("i_AoTestDevice_r_Measurements", GetSpaceDelimitedIdList(this.GetChannelIds())),
                NewXElement("i_AoTestDevice_r_OrderSequences", GetSpaceDelimitedIdList(this.GetSensorIds())),
                NewXElement("i_AoTestDevice_r_ExternalComponent", GetOrder())
            });
    }
}
