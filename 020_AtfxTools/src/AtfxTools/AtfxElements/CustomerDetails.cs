/*
 * Builds the definition and the instance XML for a customer-details element of an ATFX document.
 * The static definition declares three obligatory string attributes (address, phone number and
 * name), three further string attributes and one test relation with a minimum of 1. Each instance
 * keeps the name and the input record given to its constructor. When rendered, it copies that
 * record's name, phone number and address into the instance element, together with an integer test
 * reference that stays zero unless SetTest is called first.
 */
using AtfxTools;
using AtfxTools.AtfxElements;
using AtfxTools.RelationsAndAttributes;
using AtfxTools.WriterInput;
using System.Xml.Linq;

internal sealed class CustomerDetailsElement : ElementBase
{

    string Name;

    /// <summary>
    /// Read only inside GetXmlForInstance. The constructor does not check it, so a null value
    /// surfaces only when the XML is built.
    /// </summary>
    private AtfxTools.WriterInput.CustomerDetails InputProject;

    public const string ElementName = "CustomerDetails";
    public const string BaseType = "AoAny";
    private readonly int _id;
    private int _test;

    public CustomerDetailsElement(string name, AtfxTools.WriterInput.CustomerDetails inputProject, IdTracker idTracker)
    {
        this.Name = name;
        InputProject = inputProject;
        this._id = idTracker.GetNextId(ElementNames.CustomerDetails);
    }

    public override int Id => _id;
    public int GetTest() => _test;
    public void SetTest(int value) => _test = value;

    public static XElement GetElementDefinition(AtfxDeclarationsManager dm, AttributeChecker ac)
    {
        return NewXElement(ElementName,
                NewXElement(Attributes.Name, ElementNames.CustomerDetails),
                NewXElement(Attributes.InstanceName, Attributes.nvalue),
                GetApplicationAttribute(ElementNames.CustomerDetails,dm, ac, Attributes.Address, Attributes.sval, ObligatoryStatus.Obligatory),
                GetApplicationAttribute(ElementNames.CustomerDetails,dm, ac, Attributes.PhoneNumber, Attributes.sval, ObligatoryStatus.Obligatory),
                GetApplicationAttribute(ElementNames.CustomerDetails,dm, ac, Attributes.Name, Attributes.sval, ObligatoryStatus.Obligatory),
                GetApplicationAttribute(ElementNames.CustomerDetails,dm, ac, Attributes.Type_Specification, null, null, null, OdsDataType.DT_STRING),
                GetApplicationAttribute(ElementNames.CustomerDetails,dm, ac, Attributes.Type_Description, null, null, null, OdsDataType.DT_STRING),
                GetApplicationAttribute(ElementNames.CustomerDetails,dm, ac, Attributes.Comment, null, null, null, OdsDataType.DT_STRING),
                GetRelationAttribute(Attributes.TestRelation, Attributes.TestRelation, null, 1, Attributes.Unlimited, ElementNames.CustomerDetails, ElementNames.CustomerDetails, ac));
    }

    protected override XElement GetXmlForInstance()
    {
        // A Name element is emitted twice: first the name passed to the constructor, then
        // InputProject.Name. The aggregates value follows the same prefix, base-type and
        // ModelAccess pattern, but with AoAny as the base type.
        return NewXElement(Attributes.ElementInstance,
                    NewXElement(Attributes.id, Id),
                    NewXElement(Attributes.Name, Name),
                    NewXElement(Attributes.aggregates, $"{Attributes.AggregatesPrefix}{Attributes.AoAny.ToLowerInvariant()}{Attributes.ModelAccess}{Attributes.CustomerDetails.ToLowerInvariant()}"),
                    NewXElement(Attributes.Name, InputProject.Name),
                    NewXElement(Attributes.PhoneNumber, InputProject.PhoneNumber),
                    NewXElement(Attributes.Address, InputProject.Address),
                    NewXElement(Attributes.Test, GetTest())
            );
    }
}
