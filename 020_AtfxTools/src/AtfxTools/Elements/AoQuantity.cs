/*
 * Models one quantity instance of the ATFX model, holding a name, a unit and the ids of related
 * measurements, and turns it into XML in two forms. The static GetElementDefinition builds the
 * declaration-level "element" with default attribute values and a 1-to-n relation to AoSubmatrix.
 * GetXmlForInstance writes this instance's own AoQuantity record from the current fields. The id
 * is fixed at construction by the shared IdTracker under the AoQuantity base type, so the order in
 * which elements are created decides their ids.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AtfxTools;
using AtfxTools.AtfxElements;
using AtfxTools.RelationsAndAttributes;

/// <summary>
/// ASAM ATFX element 'Quantity'
/// </summary>
internal sealed class QuantityElement : ElementBase
{
    private string name, unit;
    private readonly int id;

    /// <summary>
    /// Starts as an empty sequence, so the Measurements child can be written even if
    /// SetMeasurementIds is never called.
    /// </summary>
    private IEnumerable<int> measurements;

    public const string ElementName = "Quantity";
    public const string BaseType = "AoQuantity";

    public QuantityElement(string name, string unit, IdTracker tracker)
    {
        this.name = name;
        this.unit = unit;

        id = tracker.GetNextId(BaseType);
        measurements = [];
    }

    public IEnumerable<int> GetMeasurementIds()
    {
        return measurements;
    }

    public void SetMeasurementIds(IEnumerable<int> ids)
    {
        // Keeps the caller's sequence itself rather than a copy, so later changes to it, or lazy
        // evaluation, show up when the XML is built.
        measurements = ids;
    }


    public override int Id
    {
        get { return id; }
    }

    public static XElement GetElementDefinition(AtfxDeclarationsManager dm, AttributeChecker ac)
    {
        return NewXElement(
            "element",
            new object[]
            {
                NewXElement("name", "Quantity"),
                NewXElement("type", "AoQuantity"),
                GetApplicationAttribute("Quantity", dm, ac, "Unique", "True"),
                GetApplicationAttribute("Quantity", dm, ac, "Mass", "0.0"),
                GetApplicationAttribute("Quantity", dm, ac, "Unit", ""),
                GetApplicationAttribute("Quantity", dm, ac, "Description", ""),
                GetRelationAttribute("Measurements", "AoSubmatrix", null, 1, "n", "Quantity", "Quantity", ac)
            });
    }

    protected override XElement GetXmlForInstance()
    {
        return NewXElement("AoQuantity",
            new object[]
            {
                NewXElement("AoQuantity", id),
                NewXElement("Name", name),
                NewXElement("MimeType", string.Concat("application/x-asam.", ElementName.ToLowerInvariant(), ".", BaseType.ToLowerInvariant())),
                NewXElement("Unit", unit ),
                NewXElement("Measurements", GetSpaceDelimitedIdList(GetMeasurementIds()))
            });
    }
}
