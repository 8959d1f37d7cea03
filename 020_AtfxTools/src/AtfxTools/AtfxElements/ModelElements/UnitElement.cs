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
    private IEnumerable<int> _engUnitsUsedInXyDataIds;
    private IEnumerable<int> _engUnitsUsedInRawDataIds;
    private IEnumerable<int> _engUnitUsedInCalculatedDataIds;
    private IEnumerable<int> _engUnitUsedInSubmatrixIds;
    private int _baseUnitId;

    public UnitElement(string sName, double dbl, double dblB, UnitsDescription egUnitsDescription, IdTracker outIdTracker)
    {
        _name = sName;
        _conversionFactorA = dbl;
        _conversionFactorB = dblB;
        _id = outIdTracker.GetNextId(ElementName);
        _unitsDescription = egUnitsDescription;
        _engUnitsUsedInXyDataIds = [];
        _engUnitsUsedInRawDataIds = [];
        _engUnitUsedInCalculatedDataIds = [];
        _engUnitUsedInSubmatrixIds = [];
    }
    public UnitsDescription GetUnitsDescription() => _unitsDescription;

    public IEnumerable<int> GetReferenceIds() => _engUnitsUsedInXyDataIds;

    public void SetReferenceIds(IEnumerable<int> value) => _engUnitsUsedInXyDataIds = value;

    public IEnumerable<int> GetFirstIdList() => _engUnitsUsedInRawDataIds;

    public void SetFirstIdList(IEnumerable<int> value) => _engUnitsUsedInRawDataIds = value;

    public IEnumerable<int> GetSecondIdList() => _engUnitUsedInCalculatedDataIds;

    public void SetSecondIdList(IEnumerable<int> value) => _engUnitUsedInCalculatedDataIds = value;

    public IEnumerable<int> GetThirdIdList() => _engUnitUsedInSubmatrixIds;

    public void SetThirdIdList(IEnumerable<int> value) => _engUnitUsedInSubmatrixIds = value;

    public int GetFlags() => _baseUnitId;

    public void SetFlags(int value) => _baseUnitId = value;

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
        GetFirstIdList() != null && GetFirstIdList().Any() ? NewXElement("engUnitsUsedInXydataIids", GetSpaceDelimitedIdList(GetFirstIdList())) : null,
        GetSecondIdList() != null && GetSecondIdList().Any() ? NewXElement("engUnitsUsedInRawdataIids", GetSpaceDelimitedIdList(GetSecondIdList())) : null,
        NewXElement("engUnitsUsedInSubmatrixIids", GetSpaceDelimitedIdList(GetReferenceIds())),
        NewXElement("base_unit", GetFlags()),
        GetThirdIdList() != null && GetThirdIdList().Any() ? NewXElement("engUnitsUsedInCalcdataIids", GetSpaceDelimitedIdList(GetThirdIdList())) : null
    );

}
