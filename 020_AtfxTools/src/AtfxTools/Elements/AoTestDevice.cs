/*
 * Models a device instance with the element name Scope and the base type AoTestDevice. It holds a
 * name plus relation targets: lists of measurement and order-sequence ids, and one
 * external-component id. Callers create it with a name and the shared IdTracker and fill the
 * relations through the setters, and GetXmlForInstance then writes them as an AoTestDevice record.
 * GetElementDefinition is static and independent of any instance. It produces the declaration with
 * defaults for Name, MTS_FileName and MTS_Path and three relations.
 */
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
    /// <summary>
    /// A single id rather than a list, which stays 0 until SetExternalComponent runs and is then
    /// written as-is.
    /// </summary>
    private int externalComponent;

    public const string ElementName = "Scope";
    public const string BaseType = "AoTestDevice";

    public ScopeElement(string name, IdTracker tracker)
    {
        this.name = name;

        id = tracker.GetNextId(BaseType);
        // Both lists start empty, so the instance XML can be produced before any setter is called.
        measurements = [];
        orderSequences = [];
    }


    public override int Id
    {
        get { return id; }
    }

    public IEnumerable<int> GetMeasurementIds()
    {
        return measurements;
    }

    public void SetMeasurementIds(IEnumerable<int> ids)
    {
        // Keeps the given sequence reference without copying, so its contents are read only when
        // the XML is produced.
        measurements = ids;
    }

    public IEnumerable<int> GetOrderSequenceIds()
    {
        return orderSequences;
    }

    public void SetOrderSequenceIds(IEnumerable<int> ids)
    {
        orderSequences = ids;
    }

    public int GetExternalComponent()
    {
        return externalComponent;
    }

    public void SetExternalComponent(int id)
    {
        externalComponent = id;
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
                NewXElement("i_AoTestDevice_r_Measurements", GetSpaceDelimitedIdList(this.GetMeasurementIds())),
                NewXElement("i_AoTestDevice_r_OrderSequences", GetSpaceDelimitedIdList(this.GetOrderSequenceIds())),
                NewXElement("i_AoTestDevice_r_ExternalComponent", GetExternalComponent())
            });
    }
}
