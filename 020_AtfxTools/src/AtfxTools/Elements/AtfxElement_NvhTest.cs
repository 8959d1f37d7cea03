/*
 * Produces the ATFX declaration and instance XML for a single NvhTest, an AoTest-based element
 * that carries a template code and the ids of its NvhBox elements. The box id list and the sor id
 * are filled in through setters after construction and are read only when GetXmlForInstance builds
 * the record.
 */
using System.Xml.Linq;
using AtfxTools;
using AtfxTools.AtfxElements;
using AtfxTools.RelationsAndAttributes;

internal sealed class NvhTestElement(string templateCode, IdTracker idTracker)
    : ElementBase
{
    public const string ElementName = "NvhTest";
    public const string BaseType = "AoTest";

    /// <summary>
    /// Drawn once from the tracker under the NvhTest key at construction.
    /// </summary>
    private readonly int _id = idTracker.GetNextId(ElementName);
    /// <summary>
    /// Empty until SetNvhBoxIds is called; the setter stores the given sequence as is.
    /// </summary>
    private IEnumerable<int> _nvhBoxIds = [];
    private int _nvhSorId;
    public IEnumerable<int> GetNvhBoxIds()
    {
        return _nvhBoxIds;
    }

    public void SetNvhBoxIds(IEnumerable<int> nvhBoxIds)
    {
        _nvhBoxIds = nvhBoxIds;
    }

    public int GetNvhSorId()
    {
        return _nvhSorId;
    }

    public void SetNvhSorId(int i)
    {
        _nvhSorId = i;
    }

    public override int Id => _id;

    public static XElement GetElementDefinition(AtfxDeclarationsManager dm, AttributeChecker ac)
    {
        return NewXElement("element",
            NewXElement("Element", ElementName),
            NewXElement("Base", BaseType),
            GetApplicationAttribute(ElementName, dm, ac, "name", "AoTest.name"),
            GetApplicationAttribute(ElementName, dm, ac, "status", "Element"),
            GetApplicationAttribute(ElementName, dm, ac, "id", "AoTest.id"),
            GetApplicationAttribute(ElementName, dm, ac, "template_code", null, ObligatoryStatus.Optional, null, OdsDataType.STRING),
            GetRelationAttribute(ElementName, "NvhBox_list", null, 1,
                ElementName, ElementName, ElementName, ac),
            GetRelationAttribute("NvhBox_list", "NvhBox_list", null, 1,
                ElementName, ElementName, ElementName, ac)
        );
    }

    protected override XElement GetXmlForInstance()
    {
        // The instance name is always the constant "NvhTest", and odf_element_id comes out as
        // "AoTest.aotest_1_nvhtest".
        var nvhTest = NewXElement(ElementName,
            NewXElement("id", Id),
            NewXElement("name", ElementName),
            NewXElement("odf_element_id",
                $"{BaseType}.{BaseType.ToLowerInvariant()}_1_{ElementName.ToLowerInvariant()}"),
            NewXElement("template_code", templateCode),
            NewXElement("NvhBox_list", GetSpaceDelimitedIdList(GetNvhBoxIds())),
            NewXElement(nameof(_nvhSorId), GetNvhSorId()));

        return nvhTest;
    }
}
