/*
 * Models one measurement record for the XML this tool writes. It holds a name, an id drawn from an
 * IdTracker at construction, lists of related element ids and three single related ids, and
 * renders them as one XML element. The static GetElementDefinition builds the matching type
 * definition from a declarations manager and an attribute checker, with no instance needed.
 * Callers create the element, fill its relations through the setters, and only then ask for
 * instance XML, because the values are read when that XML is built.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using AtfxTools.RelationsAndAttributes;

internal sealed class MeasurementElement : AtfxTools.AtfxElements.ElementBase
{
    private string name;
    public const string ElementName = "Measurement";
    public const string BaseType = "AoMeasurement";
    private readonly int id;
    /// <summary>
    /// Related id lists. Each starts as an empty array, so an element whose lists were never set
    /// still passes a sequence, not null, to GetSpaceDelimitedIdList.
    /// </summary>
    private System.Collections.Generic.IEnumerable<int> measurementQuantityIds, subMatrixIds, parameterSetIds;
    /// <summary>
    /// Single related ids. A field that is never set stays 0 and is written out as 0.
    /// </summary>
    private int unitsUnderTest, nvhTest, testEquipment;

    public MeasurementElement(string name, AtfxTools.IdTracker idTracker)
    {
        this.name = name;
        // The id is taken once, during construction, so every new instance takes an id from the
        // tracker whether or not it is ever written.
        id = idTracker.GetNextId(StringTable.acb(7625));
        measurementQuantityIds = System.Array.Empty<int>();
        subMatrixIds = System.Array.Empty<int>();
        parameterSetIds = System.Array.Empty<int>();
    }

    public override int Id { get { return id; } }

    public System.Collections.Generic.IEnumerable<int> GetMeasurementQuantityIds() { return measurementQuantityIds; }

    /// <summary>
    /// Stores the caller's sequence reference as it is. The sequence is enumerated only when
    /// instance XML is built, so later changes to that collection show up in the output.
    /// </summary>
    public void SetMeasurementQuantityIds(System.Collections.Generic.IEnumerable<int> value) { measurementQuantityIds = value; }

    public System.Collections.Generic.IEnumerable<int> GetSubMatrixIds() { return subMatrixIds; }

    public void SetSubMatrixIds(System.Collections.Generic.IEnumerable<int> value) { subMatrixIds = value; }

    public System.Collections.Generic.IEnumerable<int> GetParameterSetIds() { return parameterSetIds; }

    public void SetParameterSetIds(System.Collections.Generic.IEnumerable<int> value) { parameterSetIds = value; }

    public int GetUnitsUnderTest() { return unitsUnderTest; }

    public void SetUnitsUnderTest(int value) { unitsUnderTest = value; }

    public int GetNvhTest() { return nvhTest; }

    public void SetNvhTest(int value) { nvhTest = value; }

    public int GetTestEquipment() { return testEquipment; }

    public void SetTestEquipment(int value) { testEquipment = value; }

    public static System.Xml.Linq.XElement GetElementDefinition(AtfxTools.AtfxDeclarationsManager dm, AtfxTools.RelationsAndAttributes.AttributeChecker ac)
    {
        string elementName = StringTable.acb(7658);
        // The definition is two fixed child elements, three application attributes and six
        // relation attributes. The fourth GetRelationAttribute argument is 1 for the first three
        // relations and 0 for the last three, and the last relation passes null as its third
        // argument.
        return AtfxTools.AtfxElements.ElementBase.NewXElement(elementName,
            AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(7180), StringTable.acb(7200)),
            AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(7233), StringTable.acb(7251)),
            AtfxTools.AtfxElements.ElementBase.GetApplicationAttribute(StringTable.acb(7200), dm, ac, StringTable.acb(7282), StringTable.acb(7300), null, null, null, null),
            AtfxTools.AtfxElements.ElementBase.GetApplicationAttribute(StringTable.acb(7200), dm, ac, StringTable.acb(7341), StringTable.acb(7180), null, null, null, null),
            AtfxTools.AtfxElements.ElementBase.GetApplicationAttribute(StringTable.acb(7200), dm, ac, StringTable.acb(7356), StringTable.acb(7367), null, null, null, null),
            AtfxTools.AtfxElements.ElementBase.GetRelationAttribute(StringTable.acb(4875), StringTable.acb(4875), StringTable.acb(4906), new int?(1), StringTable.acb(4940), StringTable.acb(4956), StringTable.acb(7200), ac),
            AtfxTools.AtfxElements.ElementBase.GetRelationAttribute(StringTable.acb(4983), StringTable.acb(4983), StringTable.acb(4998), new int?(1), StringTable.acb(4940), StringTable.acb(7200), StringTable.acb(7200), ac),
            AtfxTools.AtfxElements.ElementBase.GetRelationAttribute(StringTable.acb(5014), StringTable.acb(5044), StringTable.acb(5097), new int?(1), StringTable.acb(4608), StringTable.acb(7200), StringTable.acb(7200), ac),
            AtfxTools.AtfxElements.ElementBase.GetRelationAttribute(StringTable.acb(4668), StringTable.acb(4712), StringTable.acb(4749), new int?(0), StringTable.acb(4608), StringTable.acb(7200), StringTable.acb(7200), ac),
            AtfxTools.AtfxElements.ElementBase.GetRelationAttribute(StringTable.acb(4761), StringTable.acb(4803), StringTable.acb(4366), new int?(0), StringTable.acb(4608), StringTable.acb(4956), StringTable.acb(7200), ac),
            AtfxTools.AtfxElements.ElementBase.GetRelationAttribute(StringTable.acb(4400), StringTable.acb(4400), null, new int?(0), StringTable.acb(4608), StringTable.acb(7200), StringTable.acb(7200), ac));
    }

    protected override System.Xml.Linq.XElement GetXmlForInstance()
    {
        string elementName = StringTable.acb(4446);
        // Children are emitted in a fixed order: id, name, then a composed string whose middle
        // part is lower-cased with ToLowerInvariant. After those come the two single ids, the
        // quantity and submatrix lists, units under test, and finally parameter sets. Each id list
        // goes through GetSpaceDelimitedIdList.
        return AtfxTools.AtfxElements.ElementBase.NewXElement(elementName,
            AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(4452), id),
            AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(4480), name),
            AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(4497), string.Concat(StringTable.acb(4514), StringTable.acb(4581).ToLowerInvariant(), StringTable.acb(4127))),
            AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(4136), GetNvhTest()),
            AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(4170), GetTestEquipment()),
            AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(4201), AtfxTools.AtfxElements.ElementBase.GetSpaceDelimitedIdList(GetMeasurementQuantityIds())),
            AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(4211), AtfxTools.AtfxElements.ElementBase.GetSpaceDelimitedIdList(GetSubMatrixIds())),
            AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(4239), GetUnitsUnderTest()),
            AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(4253), AtfxTools.AtfxElements.ElementBase.GetSpaceDelimitedIdList(GetParameterSetIds())));
    }
}
