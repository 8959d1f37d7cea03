/*
 * Defines four ATFX element kinds on ElementBase: a scan tool, a parameter, a parameter set and a
 * physical dimension. Each has a static GetElementDefinition that builds the application-element
 * declaration from application and relation attributes, using the declarations manager and
 * attribute checker. Each also has a GetXmlForInstance override that writes one instance's values.
 * An element takes its id from the shared IdTracker when it is constructed. Links to other
 * elements are plain integer ids set afterwards through the Set methods, and any that are left
 * unset are written as 0 or an empty list.
 */
using AtfxTools;
using AtfxTools.AtfxElements;
using AtfxTools.RelationsAndAttributes;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

/// <summary>
/// Test equipment on the AoTestEquipment base that refers to a list of PIDs by id and to one valid
/// PID by a single id; the caller fills in both after construction.
/// </summary>
internal sealed class ScanToolElement(string name, IdTracker idTracker) : ElementBase
{
    private                    string _name = name;
    public new const           string     ElementName     = @"ObdiiScanTool";
    public const               string PidsElementName = @"ObdiiPids";
    public const               string BaseType       = @"AoTestEquipment";
    /// <summary>
    /// Assigned once at construction from the IdTracker, keyed by the class name through nameof, so
    /// renaming the class changes the key passed to the tracker.
    /// </summary>
    private readonly           int _id   = idTracker.GetNextId(nameof(ScanToolElement));
    /// <summary>
    /// Starts as an empty list rather than null, so an instance with no PIDs set still passes a
    /// list to GetSpaceDelimitedIdList.
    /// </summary>
    private                    IEnumerable<int> obdiiPidIds = [];
    /// <summary>
    /// Defaults to 0 and is written as VLD_PID unchanged; nothing checks that it is one of the ids
    /// in the PID list.
    /// </summary>
    private                    int _validPidId;
    public override            int          Id => _id;
    public                     IEnumerable<int> GetPidIds() => obdiiPidIds;
    public void SetPidIds(IEnumerable<int> value) => obdiiPidIds = value;
    public int GetValidPidId() => _validPidId;
    public void SetValidPidId(int value) => _validPidId = value;

    /// <summary>
    /// Builds the declaration: the ID and column name, the NAME, IDENTIFIER and GUID attributes, a
    /// relation to the PID container passing 1, and a relation to a single ObdiiPid element passing
    /// 0.
    /// </summary>
    public static XElement GetElementDefinition(AtfxDeclarationsManager dm, AttributeChecker ac)
    {
        return NewXElement(ElementName, [ NewXElement("ID", ElementName),
            NewXElement("col", "NAME"),
            GetApplicationAttribute(ElementName, dm, ac, "NAME", "AIFNAM"),
            GetApplicationAttribute(ElementName, dm, ac, "IDENTIFIER", "ID", null, null, null, null),
            GetApplicationAttribute(ElementName, dm, ac, "GUID", "GID", null, null, null, null),
            GetRelationAttribute(nameof(obdiiPidIds), nameof(obdiiPidIds), null, 1, PidsElementName, ElementName, ElementName, ac),
            GetRelationAttribute("ValidiPidID", "ValidiPidID", null, 0, ObdiiPidElement.ElementName, ElementName, ElementName, ac)
        ]);
    }

    protected override XElement GetXmlForInstance()
    {
        const string instanceTag = "aoscantool";
        return NewXElement(instanceTag,
        [
            NewXElement("IDENTIFIER", _id),
            NewXElement("NAME", _name),
            NewXElement("ssl", BaseType.ToLowerInvariant() + "." + instanceTag.ToLowerInvariant()),
            NewXElement("VLD_PID", GetValidPidId()),
            NewXElement("OBD_II_PIDS", GetSpaceDelimitedIdList(GetPidIds()))
        ]);
    }
}

/// <summary>
/// One named parameter with an ODS data type and a unit text, linked by id to its owning parameter
/// set and optionally to a physical dimension.
/// </summary>
internal sealed class ParameterElement(string name, OdsDataType dataType, string unit, IdTracker idTracker) : ElementBase
{
    private string _name = name;

    private OdsDataType _dataType = dataType;

    private string _unit = unit;

    public new const string ElementName = @"Parameter";
    public const    string BaseType             = @"AoParameter";

    private readonly int _id = idTracker.GetNextId(nameof(ParameterElement));

    /// <summary>
    /// Stays 0 until SetParameterSetId is called, and a 0 is still written out as ParameterSetID.
    /// </summary>
    private int _parameterSetId;

    /// <summary>
    /// 0 means no physical dimension, and GetXmlForInstance then leaves the PHYSICAL_DIMENSION_ID
    /// element out.
    /// </summary>
    private int _physicalDimensionId;
    public int GetParameterSetId() => _parameterSetId;

    public void SetParameterSetId(int value)
    {
        _parameterSetId = value;
    }

    public int GetPhysicalDimensionId() => _physicalDimensionId;

    public void SetPhysicalDimensionId(int value) => _physicalDimensionId = value;

    public override  int Id => _id;

    /// <summary>
    /// Declares NAME, IDENTIFIER, DATA_TYPE, UNIT_NAME and GUID plus relations to the parameter set
    /// and the physical dimension; only the dimension relation passes PHYS_DIM_ELEMENT__NAME as its
    /// third argument where the other passes null.
    /// </summary>
    public static XElement GetElementDefinition(AtfxDeclarationsManager dm, AttributeChecker ac)
    {
        return NewXElement(ElementName,
        [
            NewXElement(AIF_ID, ElementName),
            NewXElement("col", DEF_AO_NAME),
            GetApplicationAttribute(ElementName, dm, ac, "NAME", AIF_NAME),
            GetApplicationAttribute(ElementName, dm, ac, "IDENTIFIER", AIF_ID),
            GetApplicationAttribute(ElementName, dm, ac, "DATA_TYPE", AIF_DATA_TYPE),
            GetApplicationAttribute(ElementName, dm, ac, "UNIT_NAME", AIF_UNIT),
            GetApplicationAttribute(ElementName, dm, ac, "GUID", "GID"),
            GetRelationAttribute("ParameterSetID", "ParameterSetID", null, 1, "1", ElementName,
                ElementName, ac),
            GetRelationAttribute("PhysicalDimensionID", "PhysicalDimensionID", PHYS_DIM_ELEMENT__NAME, 0, PhysicalDimensionElement.ElementName, ElementName,
                ElementName, ac)
        ]);
    }

    protected override XElement GetXmlForInstance()
    {
        const string instanceTag = "aoparameter";
        // AtfxTypeConversion turns the data type enum into its ATFX string, and the set id is
        // formatted with the invariant culture so its text does not depend on the current culture.
        var xEle = NewXElement(instanceTag,
        [
            NewXElement(DEF_AO_IDENTIFIER, _id),
            NewXElement(DEF_AO_NAME, _name),
            NewXElement("DATA_TYPE", AtfxTypeConversion.ConvertOdsDataTypeToString(_dataType)),
            NewXElement("UNIT_NAME", _unit),
            NewXElement("ssl", BaseType.ToLowerInvariant() + "." + instanceTag.ToLowerInvariant()),
            NewXElement("ParameterSetID", GetParameterSetId().ToString(CultureInfo.InvariantCulture))

        ]);
        // The optional element is appended after the fixed children, so when present it comes
        // last; an id of 5 adds PHYSICAL_DIMENSION_ID with text 5, while 0 adds nothing.
        if (GetPhysicalDimensionId() != 0)
            xEle.Add(NewXElement("PHYSICAL_DIMENSION_ID", GetPhysicalDimensionId().ToString(CultureInfo.InvariantCulture)));
        return xEle;
    }
}

/// <summary>
/// aggregates AoParameter elements.
/// </summary>
internal sealed class ParameterSetElement(string name, IdTracker idTracker, string unit) : ElementBase
{
    private string _name = name;

    private string _unitCode = unit;

    public new const string       ElementName = @"ParameterSet";
    public const    string       BaseType             = @"AoParameterSet";
    /// <summary>
    /// Alias of ParameterElement.ElementName, so both names are always the same string.
    /// </summary>
    internal const string ParameterElementName = ParameterElement.ElementName;

    private readonly int _id = idTracker.GetNextId(nameof(ParameterSetElement));

    private IEnumerable<int> paramIds = [];

    /// <summary>
    /// Held apart from paramIds and not counted from it, so NUMBER_OF_PARAMS matches the PARAMETER
    /// list only when the caller sets both; three ids with the count left unset write 0.
    /// </summary>
    private int numberOfParams;

    /// <summary>
    /// Written as AD_W_EXO and empty by default, like paramIds.
    /// </summary>
    private IEnumerable<int> childIds = [];

    public override  int Id => _id;

    public IEnumerable<int> GetParameterIds() => paramIds;

    public void SetParameterIds(IEnumerable<int> value) => paramIds = value;
    public int GetParameterCount() => numberOfParams;

    public void SetParameterCount(int value) => numberOfParams = value;

    public IEnumerable<int> GetChildIds() => childIds;

    public void SetChildIds(IEnumerable<int> value) => childIds = value;

    /// <summary>
    /// Declares NAME, IDENTIFIER, the unit code and GUID, and three relations: two aimed at
    /// AoMeasurementQuantity and one at Parameter elements.
    /// </summary>
    public static XElement GetElementDefinition(AtfxDeclarationsManager dm, AttributeChecker ac)
    {
        return NewXElement(ElementName,
        [
            NewXElement(AIF_ID, ElementName), NewXElement("col", DEF_AO_NAME),
            GetApplicationAttribute(ElementName, dm, ac, "NAME", AIF_NAME),
            GetApplicationAttribute(ElementName, dm, ac, "IDENTIFIER", AIF_ID),
            GetApplicationAttribute(ElementName, dm, ac, UNIT_CODE, "CODE"),
            GetApplicationAttribute(ElementName, dm, ac, "GUID", "GID"),
            GetRelationAttribute("AoMeasQuantIDs", "AdWExoIDs", null, 1, @"AoMeasurementQuantity",
                 ElementName, ElementName, ac),
            GetRelationAttribute(ALL_PARAM_SET_RELATION_NAME, ALL_PARAM_SET_RELATION_NAME, null, 1, ParameterElement.ElementName,
                 ElementName, ElementName, ac),
            GetRelationAttribute(nameof(GetChildIds), nameof(GetChildIds), null, 1, @"AoMeasurementQuantity",
                 ElementName, ElementName, ac)
        ]);
    }

    protected override XElement GetXmlForInstance()
    {
        const string instanceTag = "aoparameterset";
        // The ssl value comes out as "aoparameterset.aoparameterset", built the same way as in the
        // other elements.
        return NewXElement(instanceTag,
        [
            NewXElement(DEF_AO_IDENTIFIER, _id),
            NewXElement(DEF_AO_NAME, _name),
            NewXElement(UNIT_CODE, _unitCode),
            NewXElement("ssl", BaseType.ToLowerInvariant() + "." + instanceTag.ToLowerInvariant()),
            NewXElement("PARAMETER", GetSpaceDelimitedIdList(GetParameterIds())),
            NewXElement("NUMBER_OF_PARAMS", GetParameterCount().ToString(CultureInfo.InvariantCulture)),
            NewXElement("AD_W_EXO", GetSpaceDelimitedIdList(GetChildIds()))
        ]);
    }
}


/// <summary>
/// Further details about a physical unit.
/// </summary>
internal sealed class PhysicalDimensionElement(string name, IdTracker idTracker,
    int L = 0, int M = 0, int T = 0, int I = 0, int Th = 0, int N = 0, int J = 0,
    int A = 0) : ElementBase
{
    /// <summary>
    /// The exponents are the primary constructor parameters, each defaulting to 0, so a dimension
    /// built from only a name and a tracker has all exponents 0; a velocity would pass L = 1 and T
    /// = -1.
    /// </summary>
    private                    string physDimName       = name;
    public new const           string ElementName       = @"PhysicalDimension";
    public const               string BaseType          = @"AoPhysicalDimension";
    private readonly           int    _id               = idTracker.GetNextId(nameof(PhysicalDimensionElement));
    public override            int    Id                => _id;

    public int GetLengthExponent() => L;

    /// <summary>
    /// Assigning to a primary constructor parameter changes the captured value, so the getter and
    /// the instance XML see the new exponent; because the setters are private, only this class can
    /// change it.
    /// </summary>
    private void SetLengthExponent(int value)
    {
        L = value;
    }

    public int GetMassExponent() => M;

    private void SetMassExponent(int value) => M = value;

    public int GetTimeExponent() => T;

    private void SetTimeExponent(int value) => T = value;

    public int GetCurrentExponent() => I;

    private void SetCurrentExponent(int value) => I = value;

    public int GetTemperatureExponent() => Th;

    private void SetTemperatureExponent(int value) => Th = value;

    public                     int    GetAmountExponent() => N;

    private void SetAmountExponent(int value)
    {
        N = value;
    }

    public int GetLuminousIntensityExponent() => J;

    private void SetLuminousIntensityExponent(int value) => J = value;

    public int GetAngleExponent() => A;

    private void SetAngleExponent(int value)
    {
        A = value;
    }

    /// <summary>
    /// Ids of units linked to this dimension, written as AO_UNIT and empty unless SetUnitIds is
    /// called.
    /// </summary>
    private                    IEnumerable<int> unitIds = [];

    public                     IEnumerable<int> GetUnitIds() => unitIds;

    public void SetUnitIds(IEnumerable<int> value) => unitIds = value;

    public static XElement GetElementDefinition(AtfxDeclarationsManager dm, AttributeChecker ac)
    {
        return NewXElement(ElementName,
        [
            NewXElement("ID", ElementName),
            NewXElement("col", "PHYS_DIM_NAME"),
            GetApplicationAttribute(ElementName, dm, ac, "PHYS_DIM_NAME", "PDIMNAM"),
            GetApplicationAttribute(ElementName, dm, ac, "IDENTIFIER", "ID"),
            GetApplicationAttribute(ElementName, dm, ac, "N_EXP{@DATATYPE='SINT16'}", "NELX"),
            GetApplicationAttribute(ElementName, dm, ac, "L_EXP{@DATATYPE='SINT16'}", "LELX"),
            GetApplicationAttribute(ElementName, dm, ac, "I_EXP{@DATATYPE='SINT16'}", "IELX"),
            GetApplicationAttribute(ElementName, dm, ac, "T_EXP{@DATATYPE='SINT16'}", "TELX"),
            GetApplicationAttribute(ElementName, dm, ac, "MASS_EXP{@DATATYPE='SINT16'}", "MELX"),
            GetApplicationAttribute(ElementName, dm, ac, "THDY_EXP{@DATATYPE='SINT16'}", "THDYELX"),
            GetApplicationAttribute(ElementName, dm, ac, "LUM_INTNS_EXP{@DATATYPE='SINT16'}", "LUMELX"),
            GetApplicationAttribute(ElementName, dm, ac, "FORCE_EXP{@DATATYPE='SINT16'}", "FORELX"),
            GetApplicationAttribute(ElementName, dm, ac, "GUID", null, null, null, OdsDataType.ODS_AIDT_STRING , null),
            GetRelationAttribute("AO_UNIT", "AO_UNIT", null, 1, CardinalityStrings.Unlimited, ElementName,
                ElementName, ac)
        ]);
    }

    protected override XElement GetXmlForInstance()
    {
        const string instanceTag = "aophysicaldimension";
        // Writes each exponent as a plain integer element under a name without the DATATYPE part
        // used in the declaration, followed by the unit id list.
        return NewXElement(instanceTag,
        [
            NewXElement("IDENTIFIER", _id), NewXElement("PHYS_DIM_NAME", physDimName),
            NewXElement("ssl", BaseType.ToLowerInvariant() + "." + instanceTag.ToLowerInvariant()),
            NewXElement("L_EXP", GetLengthExponent()),
            NewXElement("MASS_EXP", GetMassExponent()),
            NewXElement("T_EXP", GetTimeExponent()),
            NewXElement("I_EXP", GetCurrentExponent()),
            NewXElement("THDY_EXP", GetTemperatureExponent()),
            NewXElement("N_EXP", GetAmountExponent()),
            NewXElement("LUM_INTNS_EXP", GetLuminousIntensityExponent()),
            NewXElement("FORCE_EXP", GetAngleExponent()),
            NewXElement("AO_UNIT", GetSpaceDelimitedIdList(GetUnitIds()))
        ]);
    }
}
