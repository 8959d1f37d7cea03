/*
 * Turns one OBD-II parameter id from component data into ATFX XML: a static declaration for the
 * AoAny-based ObdiiPid element and an instance record per object. The constructor rejects
 * component data without a pid id, fixes the name, pid id, description and formula, and draws an
 * id from the IdTracker. Lower bound, upper bound and scale are plain integers left at 0 until
 * their setters run. GetXmlForInstance writes them as they stand at call time.
 */
using System.Xml.Linq;
using AtfxTools;
using AtfxTools.AtfxElements;
using AtfxTools.RelationsAndAttributes;

internal sealed class ObdiiPidElement : ElementBase
{
    public const string ElementName = "ObdiiPid";
    public const string BaseType = "AoAny";
    private readonly string _name;
    private readonly int _pidId;
    private readonly string _description;
    private readonly string _formula;
    private readonly int _id;
    private int _lowerBound;
    private int _upperBound;
    private int _scale;

    public ObdiiPidElement(IComponentData componentData, IdTracker idTracker)
    {
        // A missing pid id is a hard error, since the hex_pid and name children are both derived
        // from it.
        if (componentData.ObdiiPidId == null)
        {
            throw new AtfxException("Try creating an ObdiiPid but there is no id present");
        }

        _name = componentData.Name;
        _id = idTracker.GetNextId(ElementName);
        _pidId = componentData.ObdiiPidId.Value;
        // Null description and formula are normalised to empty strings, so the instance always
        // emits pid_description and pid_formula elements with text.
        var description = componentData.PidDescription;
        if (description == null)
        {
            description = string.Empty;
        }
        _description = description;
        var formula = componentData.PidFormula;
        if (formula == null)
        {
            formula = string.Empty;
        }
        _formula = formula;
    }

    public override int Id => _id;

    public int GetLowerBound()
    {
        return _lowerBound;
    }

    public void SetLowerBound(int value)
    {
        _lowerBound = value;
    }

    public int GetUpperBound()
    {
        return _upperBound;
    }

    public void SetUpperBound(int value)
    {
        _upperBound = value;
    }

    public int GetScale()
    {
        return _scale;
    }

    public void SetScale(int value)
    {
        _scale = value;
    }

    public static XElement GetElementDefinition(AtfxDeclarationsManager dm, AttributeChecker ac)
    {
        return NewXElement("element",
            NewXElement("Element", ElementName),
            NewXElement("Base", BaseType),
            GetApplicationAttribute(ElementName, dm, ac, "description", "AoAny.description"),
            GetApplicationAttribute(ElementName, dm, ac, "name", "Element"),
            GetApplicationAttribute(ElementName, dm, ac, "id", "AoAny.id"),
            GetApplicationAttribute(ElementName, dm, ac, "pid_id", null, ObligatoryStatus.Optional, null, OdsDataType.LONG),
            GetApplicationAttribute(ElementName, dm, ac, "pid_formula", null, ObligatoryStatus.Optional, null, OdsDataType.STRING),
            GetApplicationAttribute(ElementName, dm, ac, "pid_description", null, ObligatoryStatus.Optional, null, OdsDataType.STRING),
            GetApplicationAttribute(ElementName, dm, ac, "hex_pid", null, ObligatoryStatus.Optional, null, OdsDataType.STRING),
            GetRelationAttribute("upper_bound", "upper_bound", null, 1,
                "1", "Element_Id", ElementName, ac),
            GetRelationAttribute("lower_bound", "lower_bound", null, 1,
                "1", "Element_Id", ElementName, ac),
            GetRelationAttribute("AoParameterRole_list", "AoParameterRole_list", null, 0,
                "AoTestDevice", ElementName, ElementName, ac)
        );
    }

    protected override XElement GetXmlForInstance()
    {
        // The description child carries the component name, while the pid description goes into
        // pid_description below.
        var element = NewXElement(ElementName,
            NewXElement("id", Id),
            NewXElement("description", _name),
            NewXElement("odf_element_id",
                $"{BaseType}.{BaseType.ToLowerInvariant()}_1_{ElementName.ToLowerInvariant()}"),

            NewXElement("hex_pid", Convert.ToString(_pidId, 16).ToUpperInvariant().PadLeft(2, '0')),
            NewXElement("name", Convert.ToString(_pidId, 10)),
            NewXElement("pid_description", _description),
            NewXElement("pid_formula", _formula),
            NewXElement("lower_bound", GetLowerBound()),
            NewXElement("upper_bound", GetUpperBound()),
            NewXElement("scale", GetScale())
        );

        return element;
    }
}
