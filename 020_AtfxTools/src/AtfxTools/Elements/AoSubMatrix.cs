/*
 * Models a submatrix instance made of a name, the ids of the quantities it holds, and a start
 * index and length, which are filled in through paired getters and setters after construction.
 * GetElementDefinition emits the static declaration with defaults and relations to AoQuantity and
 * AoMeasurement. GetXmlForInstance writes the AoSubmatrix record from whatever the fields hold at
 * that moment. The id is taken once from the IdTracker under the AoSubmatrix base type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AtfxTools;
using AtfxTools.AtfxElements;
using AtfxTools.RelationsAndAttributes;

/// <summary>
/// ASAM ATFX element 'SubMatrix'
/// </summary>
internal sealed class SubMatrixElement : ElementBase
{
    private string name;

    private readonly int id;
    private IEnumerable<int> quantities;

    /// <summary>
    /// startIndex and length stay 0 unless their setters are called, and the instance XML then
    /// writes 0 for both.
    /// </summary>
    private int startIndex;
    private int length;

    public const string ElementName = "SubMatrix";
    public const string BaseType = "AoSubmatrix";

    public SubMatrixElement(string name, IdTracker tracker)
    {
        this.name = name;

        id = tracker.GetNextId(BaseType);
        // Empty by default, so an unset relation yields an empty id list rather than a null
        // sequence.
        quantities = [];
    }

    public override int Id
    {
        get { return id; }
    }

    public IEnumerable<int> GetQuantityIds()
    {
        return quantities;
    }

    public void SetQuantityIds(IEnumerable<int> ids)
    {
        // Stores the reference as given, and it is enumerated only when GetXmlForInstance runs.
        quantities = ids;
    }

    public int GetStartIndex()
    {
        return startIndex;
    }

    public void SetStartIndex(int i)
    {
        startIndex = i;
    }

    public int GetLength()
    {
        return length;
    }

    public void SetLength(int l)
    {
        length = l;
    }

    public static XElement GetElementDefinition(AtfxDeclarationsManager dm, AttributeChecker ac)
    {
        return NewXElement(
            "element",
            new object[]
            {
                NewXElement("name", ElementName),
                NewXElement("type", BaseType),
                GetApplicationAttribute(ElementName, dm, ac, "Length", "0"),
                GetApplicationAttribute(ElementName, dm, ac, "Name", " "),
                GetApplicationAttribute(ElementName, dm, ac, "StartIndex", "0"),
                GetApplicationAttribute(ElementName, dm, ac, "Unique", "True"),
                GetRelationAttribute("Quantity", "AoQuantity", null, 0, ElementName, ElementName, ElementName, ac),
                GetRelationAttribute("Measurement", "AoMeasurement", null, 0, ElementName, " ", ElementName, ac)
            });
    }

    protected override XElement GetXmlForInstance()
    {
        // The local literal equals BaseType, so the MimeType comes out as
        // "application/x-asam.submatrix.aosubmatrix".
        const string submatrix = "AoSubmatrix";
        return NewXElement(submatrix,
            new object[]
            {
                NewXElement(submatrix, id),
                NewXElement("Name", name),
                NewXElement("MimeType", string.Concat("application/x-asam.", ElementName.ToLowerInvariant(), ".", submatrix.ToLowerInvariant())),
                NewXElement("StartIndex", startIndex),
                NewXElement("i_AoSubmatrix_r_Quantity", GetSpaceDelimitedIdList(GetQuantityIds())),
                NewXElement("Length", length)
            });
    }
}
