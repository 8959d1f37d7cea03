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
    private System.Collections.Generic.IEnumerable<int> idListOne, idListTwo, idListThree;
    private int ordinal, sequenceNumber, revision;

    public MeasurementElement(string name, AtfxTools.IdTracker idTracker)
    {
        this.name = name;
        id = idTracker.GetNextId(StringTable.acb(7625));
        idListOne = System.Array.Empty<int>();
        idListTwo = System.Array.Empty<int>();
        idListThree = System.Array.Empty<int>();
    }

    public override int Id { get { return id; } }

    public System.Collections.Generic.IEnumerable<int> GetIdListOne() { return idListOne; }

    public void SetIdListOne(System.Collections.Generic.IEnumerable<int> value) { idListOne = value; }

    public System.Collections.Generic.IEnumerable<int> GetIdListTwo() { return idListTwo; }

    public void SetIdListTwo(System.Collections.Generic.IEnumerable<int> value) { idListTwo = value; }

    public System.Collections.Generic.IEnumerable<int> GetIdListThree() { return idListThree; }

    public void SetIdListThree(System.Collections.Generic.IEnumerable<int> value) { idListThree = value; }

    public int GetOrdinal() { return ordinal; }

    public void SetOrdinal(int value) { ordinal = value; }

    public int GetSequenceNumber() { return sequenceNumber; }

    public void SetSequenceNumber(int value) { sequenceNumber = value; }

    public int GetRevision() { return revision; }

    public void SetRevision(int value) { revision = value; }

    public static System.Xml.Linq.XElement GetElementDefinition(AtfxTools.AtfxDeclarationsManager dm, AtfxTools.RelationsAndAttributes.AttributeChecker ac)
    {
        string elementName = StringTable.acb(7658);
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
        return AtfxTools.AtfxElements.ElementBase.NewXElement(elementName,
            AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(4452), id),
            AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(4480), name),
            AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(4497), string.Concat(StringTable.acb(4514), StringTable.acb(4581).ToLowerInvariant(), StringTable.acb(4127))),
            AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(4136), GetSequenceNumber()),
            AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(4170), GetRevision()),
            AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(4201), AtfxTools.AtfxElements.ElementBase.GetSpaceDelimitedIdList(GetIdListOne())),
            AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(4211), AtfxTools.AtfxElements.ElementBase.GetSpaceDelimitedIdList(GetIdListTwo())),
            AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(4239), GetOrdinal()),
            AtfxTools.AtfxElements.ElementBase.NewXElement(StringTable.acb(4253), AtfxTools.AtfxElements.ElementBase.GetSpaceDelimitedIdList(GetIdListThree())));
    }
}
