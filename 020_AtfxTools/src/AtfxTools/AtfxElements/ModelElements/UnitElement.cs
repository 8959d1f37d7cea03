/*
 * Represents one unit instance in the ATFX model and writes both the shared "Unit" element
 * definition and each instance's XML. An instance holds a name, two conversion factors, a base
 * unit id and four id lists of elements that use the unit. The constructor draws the id from the
 * shared IdTracker, so creation order decides the ids. The id lists start empty and are replaced
 * wholesale through the setters before GetXmlForInstance reads them.
 */
using AtfxTools;
using AtfxTools.AtfxElements;
using AtfxTools.RelationsAndAttributes;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

internal sealed class UnitElement : ElementBase
{
    public const string ElementName = "Unit";
    public const string BaseType = "AoUnit";
    private string _name;
    private double _conversionFactorA;
    private double _conversionFactorB;
    private readonly int _id;
    private readonly UnitsDescription _unitsDescription;
    private IEnumerable<int> _engUnitsUsedInSubmatrixIds;
    private IEnumerable<int> _engUnitsUsedInXyDataIds;
    private IEnumerable<int> _engUnitsUsedInRawDataIds;
    private IEnumerable<int> _engUnitsUsedInCalcDataIds;
    /// <summary>
    /// Stays 0 unless SetBaseUnitId is called, and is written as base_unit either way.
    /// </summary>
    private int _baseUnitId;

    public UnitElement(string sName, double dbl, double dblB, UnitsDescription egUnitsDescription, IdTracker outIdTracker)
    {
        _name = sName;
        _conversionFactorA = dbl;
        _conversionFactorB = dblB;
        // Takes the id once from the tracker's counter for "Unit"; it is never changed afterwards.
        _id = outIdTracker.GetNextId(ElementName);
        _unitsDescription = egUnitsDescription;
        // Starting empty means a unit that no element references still serialises, with its
        // optional id lists simply left out.
        _engUnitsUsedInSubmatrixIds = [];
        _engUnitsUsedInXyDataIds = [];
        _engUnitsUsedInRawDataIds = [];
        _engUnitsUsedInCalcDataIds = [];
    }
    public UnitsDescription GetUnitsDescription() => _unitsDescription;

    public IEnumerable<int> GetEngUnitsUsedInSubmatrixIds() => _engUnitsUsedInSubmatrixIds;

    /// <summary>
    /// These setters keep the given sequence reference, so a lazily evaluated sequence is only
    /// enumerated when the XML is built.
    /// </summary>
    public void SetEngUnitsUsedInSubmatrixIds(IEnumerable<int> value) => _engUnitsUsedInSubmatrixIds = value;

    public IEnumerable<int> GetEngUnitsUsedInXyDataIds() => _engUnitsUsedInXyDataIds;

    public void SetEngUnitsUsedInXyDataIds(IEnumerable<int> value) => _engUnitsUsedInXyDataIds = value;

    public IEnumerable<int> GetEngUnitsUsedInRawDataIds() => _engUnitsUsedInRawDataIds;

    public void SetEngUnitsUsedInRawDataIds(IEnumerable<int> value) => _engUnitsUsedInRawDataIds = value;

    public IEnumerable<int> GetEngUnitsUsedInCalcDataIds() => _engUnitsUsedInCalcDataIds;

    public void SetEngUnitsUsedInCalcDataIds(IEnumerable<int> value) => _engUnitsUsedInCalcDataIds = value;

    public int GetBaseUnitId() => _baseUnitId;

    public void SetBaseUnitId(int value) => _baseUnitId = value;

    /// <summary>
    /// "A unique identifier for an element instance."
    /// </summary>
    public override int Id
    {
        get
        {
            return _id;
        }
    }

    /// <summary>
    /// Builds the model-level definition shared by all units: its base type, five typed application
    /// attributes and five relation attributes to other model elements.
    /// </summary>
    public static XElement GetElementDefinition(AtfxDeclarationsManager dm, AttributeChecker ac) => NewXElement(ElementName,
        NewXElement(BaseType, ElementName),
        NewXElement("GenericModelElement", BaseType),
        GetApplicationAttribute(ElementName, dm, ac, "Name", "String"),
        GetApplicationAttribute(ElementName, dm, ac, "LongName", "String"),
        GetApplicationAttribute(ElementName, dm, ac, "is_si", "Boolean"),
        GetApplicationAttribute(ElementName, dm, ac, "conversion_factor_a", "Float64"),
        GetApplicationAttribute(ElementName, dm, ac, "conversion_factor_b", "Float64"),
        GetRelationAttribute("unit", "AoUnitGroup", null, 0, "R1:n", ElementName, ElementName, ac),
        GetRelationAttribute("measQuantities", "AoMeasQuantity", null, 0, "R1:n", ElementName, ElementName, ac),
        GetRelationAttribute("base_unit", "base_unit", null, 1, "1", ElementName, ElementName, ac),
        GetRelationAttribute("eng_units_used_in_rawdata", "eng_units_used_in_rawdata", null, 0, "R0:n", ElementName, ElementName, ac),
        GetRelationAttribute("eng_units_used_in_submatrix", "AoSubmatrix", null, 0, "R1:n", ElementName, ElementName, ac)
    );
    protected override XElement GetXmlForInstance() => NewXElement(ElementName,

        NewXElement("Id", Id),
        NewXElement("Name", _name),
        NewXElement("LongNameId", $"{ElementName}_" + ElementName.ToLowerInvariant()),
        NewXElement("conversion_factor_a", _conversionFactorA),
        NewXElement("conversion_factor_b", _conversionFactorB),
        GetEngUnitsUsedInXyDataIds() != null && GetEngUnitsUsedInXyDataIds().Any() ? NewXElement("engUnitsUsedInXydataIids", GetSpaceDelimitedIdList(GetEngUnitsUsedInXyDataIds())) : null,
        GetEngUnitsUsedInRawDataIds() != null && GetEngUnitsUsedInRawDataIds().Any() ? NewXElement("engUnitsUsedInRawdataIids", GetSpaceDelimitedIdList(GetEngUnitsUsedInRawDataIds())) : null,
        NewXElement("engUnitsUsedInSubmatrixIids", GetSpaceDelimitedIdList(GetEngUnitsUsedInSubmatrixIds())),
        NewXElement("base_unit", GetBaseUnitId()),
        GetEngUnitsUsedInCalcDataIds() != null && GetEngUnitsUsedInCalcDataIds().Any() ? NewXElement("engUnitsUsedInCalcdataIids", GetSpaceDelimitedIdList(GetEngUnitsUsedInCalcDataIds())) : null
    );

}
