/*
 * Describes the test environment for ATFX output, mapped onto the AoEnvironment base type. The
 * static definition declares eleven application attributes, each tied to a base attribute name.
 * GetXmlForInstance writes the id, kindOfEnvironment, the environment reference and two flags that
 * are always False. It adds comment and modelYear only when they are set. The id is drawn from the
 * IdTracker once, at construction.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using AtfxTools;
using AtfxTools.AtfxElements;
using AtfxTools.RelationsAndAttributes;

internal sealed class EnvironmentElement : ElementBase
{
    private string kindOfEnvironment;
    private string comment;
    private DateTime? modelYear;

    public const string ElementName = "Environment";
    public const string BaseType = "AoEnvironment";

    private readonly int envElementId;
    private int aoEnvironmentRef;

    public EnvironmentElement(string kindOfEnvironment, string comment, DateTime? modelYear, IdTracker idTracker)
    {
        this.kindOfEnvironment = kindOfEnvironment;
        this.comment = comment;
        this.modelYear = modelYear;
        // The id is requested under the base type name, not under ElementName.
        this.envElementId = idTracker.GetNextId(BaseType);
    }

    public override int Id => envElementId;

    public int GetAoEnvironmentRef() => aoEnvironmentRef;

    public void SetAoEnvironmentRef(int value) => aoEnvironmentRef = value;

    public static XElement GetElementDefinition(AtfxDeclarationsManager dm, AttributeChecker ac)
    {
        // No obligatory status, data type or length is passed here. Each attribute gets an
        // obligatory element only when its base model entry is found and is not Mandatory, and no
        // dType element is written.
        XElement envElementDef = NewXElement("AtfxElementDef",
                                              NewXElement("name", ElementName),
                                              NewXElement("baseName", BaseType),
                                              GetApplicationAttribute(ElementName, dm, ac, "id", "id"),
                                              GetApplicationAttribute(ElementName, dm, ac, "Name", "name"),
                                              GetApplicationAttribute(ElementName, dm, ac, "kindOfEnvironment", "kind_of_environment"),
                                              GetApplicationAttribute(ElementName, dm, ac, "comment", "comment_text"),
                                              GetApplicationAttribute(ElementName, dm, ac, "modelYear", "model_year"),
                                              GetApplicationAttribute(ElementName, dm, ac, "rotaryInput", "rotary_input"),
                                              GetApplicationAttribute(ElementName, dm, ac, "emissionProperties", "emission_properties"),
                                              GetApplicationAttribute(ElementName, dm, ac, "maximumSlopeGradeLeft", "maximum_slope_grade_left"),
                                              GetApplicationAttribute(ElementName, dm, ac, "maximumSlopeGradeRight", "maximum_slope_grade_right"),
                                              GetApplicationAttribute(ElementName, dm, ac, "maximumSlopeGradeLateral", "maximum_slope_grade_lateral"),
                                              GetApplicationAttribute(ElementName, dm, ac, "roadSurfaceWidth", "road_surface_width"));

        return envElementDef;
    }

    protected override XElement GetXmlForInstance()
    {
        // The id is formatted with the invariant culture. rotaryInput and emissionProperties are
        // always written as AtfxStrings.False, whatever the instance holds.
        XElement envElement = NewXElement(ElementName,
                                           NewXElement("id", Id.ToString(CultureInfo.InvariantCulture)),
                                           NewXElement("kindOfEnvironment", kindOfEnvironment),
                                           NewXElement("ao_environment_ref", "#" + AoEnvironmentElement.RelationAndElementBaseName.ToLowerInvariant() + "_" + "ao_environment".ToLowerInvariant()),
                                           NewXElement("rotaryInput", AtfxStrings.False),
                                           NewXElement("emissionProperties", AtfxStrings.False));

        // A null comment is left out entirely instead of being written as an empty element.
        if (comment != null)
        {
            envElement.Add(NewXElement("comment", comment));
        }

        if (modelYear != null)
        {
            // The date is converted to ODS date text through AtfxTypeConversion, and a null model
            // year skips the element.
            envElement.Add(NewXElement("modelYear", AtfxTypeConversion.ConvertDateTimeToTDate(modelYear.Value)));
        }

        return envElement;
    }
}
