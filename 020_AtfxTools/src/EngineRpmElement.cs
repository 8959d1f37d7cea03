/*
 * Describes an engine RPM test device for ATFX output. The constructor draws an id from the
 * IdTracker under the AoTestDevice base type. The static definition method emits the application
 * element declaration with its attributes and a test run relation. GetXmlForInstance writes one
 * instance with its event type, the ATFX name of its tach input type, a test device reference and
 * the test run reference. directTestRunRef is 0 until SetDirectTestRunRef is called, and whatever
 * value it holds at build time is written.
 */
using System;
using System.Xml.Linq;
using AtfxTools;
using AtfxTools.AtfxElements;
using AtfxTools.AtfxEnums;
using AtfxTools.RelationsAndAttributes;

internal sealed class EngineRpmElement : ElementBase
{
    private string eventType;
    private AtfxTachInputType tachInputType;

    public const string ElementName = "EngineRpm";
    public const string BaseType = "AoTestDevice";

    private readonly int testDeviceElementId;
    private int directTestRunRef;

    public EngineRpmElement(string eventType, AtfxTachInputType tachInputType, IdTracker idTracker)
    {
        this.eventType = eventType;
        this.tachInputType = tachInputType;
        // The id is requested under the base type name, not under ElementName.
        this.testDeviceElementId = idTracker.GetNextId(BaseType);
    }

    public override int Id => testDeviceElementId;

    public int GetDirectTestRunRef() => directTestRunRef;

    public void SetDirectTestRunRef(int value) => directTestRunRef = value;

    public static XElement GetElementDefinition(AtfxDeclarationsManager dm, AttributeChecker ac)
    {
        // tachInputType is the only attribute here declared Mandatory and as an enumeration, so
        // GetApplicationAttribute also declares the AtfxTachInputType enum. The relation takes
        // minOccurs 1, CardinalityStrings.Unlimited as its maximum, and ElementName as its inverse
        // name.
        XElement engineRpmElementDef = NewXElement("AtfxElementDef",
                                                    NewXElement("name", ElementName),
                                                    NewXElement("baseName", BaseType),
                                                    GetApplicationAttribute(ElementName, dm, ac, "id", "id"),
                                                    GetApplicationAttribute(ElementName, dm, ac, "Name", "name"),
                                                    GetApplicationAttribute(ElementName, dm, ac, "eventType", AoTestDeviceElement.Attributes.EventType),
                                                    GetApplicationAttribute(ElementName, dm, ac, "tachInputType", null, ObligatoryStatus.Mandatory, null, OdsDataType.Enumeration, typeof(AtfxTachInputType)),
                                                    GetRelationAttribute(AtfxStrings.DirectTestRunRef, AtfxStrings.DirectTestRunRef, null, 1, CardinalityStrings.Unlimited, ElementName, ElementName, ac));

        return engineRpmElementDef;
    }

    protected override XElement GetXmlForInstance()
    {
        // The test device reference is "#" followed by the lowercased base element name, "_" and
        // "ao_testdevice". The tach input is written by its ATFX name, not by its numeric value.
        XElement engineRpm = NewXElement(ElementName,
                                          NewXElement("id", testDeviceElementId),
                                          NewXElement("eventType", eventType),
                                          NewXElement("ao_testdevice_ref", $"#{AoTestDeviceElement.RelationAndElementBaseName.ToLowerInvariant()}_{"ao_testdevice".ToLowerInvariant()}"),
                                          NewXElement("tachInputType", AtfxHelper.GetAtfxName(tachInputType)),
                                          NewXElement("directTestRunRef", GetDirectTestRunRef()));

        return engineRpm;
    }
}
