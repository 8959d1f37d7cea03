/*
 * Models a test-equipment instance holding a name, test-device ids as its parts, single ids for
 * owner, responsible and department, and an optional id it is derived from. Values are set after
 * construction through getters and setters. GetXmlForInstance writes them as an AoTestEquipment
 * record and adds the DerivedFrom child only when that id is present. GetElementDefinition emits
 * the static declaration with defaults and relations to AoUser, AoLocalColumn and AoTestEquipment.
 * MapStateToValue is a separate static lookup from one integer code to another and reads no
 * instance state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AtfxTools;
using AtfxTools.AtfxElements;
using AtfxTools.RelationsAndAttributes;

internal sealed class TestEquipmentElement : ElementBase
{
    private string name;

    private readonly int id;
    private IEnumerable<int> testDevices;

    /// <summary>
    /// owner, responsible and department default to 0 and are always written, so an unset one shows
    /// up in the XML as 0.
    /// </summary>
    private int owner;
    private int responsible;
    private int department;
    /// <summary>
    /// Nullable so that an absent link can be told apart from id 0, and null suppresses the
    /// DerivedFrom element entirely.
    /// </summary>
    private int? derivedFrom;

    public const string ElementName = "TestEquipment";
    public const string BaseType = "AoTestEquipment";

    public TestEquipmentElement(string name, IdTracker tracker)
    {
        this.name = name;

        id = tracker.GetNextId(BaseType);
        // Starts empty, so i_AoTestEquipment_r_Part can be built without a prior SetDeviceIds
        // call.
        testDevices = [];
    }

    public override int Id
    {
        get { return id; }
    }

    public IEnumerable<int> GetDeviceIds()
    {
        return testDevices;
    }

    public void SetDeviceIds(IEnumerable<int> ids)
    {
        // Stores the caller's sequence itself, and it is enumerated only when the Part child is
        // built.
        testDevices = ids;
    }

    public int GetOwner()
    {
        return owner;
    }

    public void SetOwner(int owner)
    {
        this.owner = owner;
    }

    public int GetResponsible()
    {
        return responsible;
    }

    public void SetResponsible(int p)
    {
        responsible = p;
    }

    public int GetDepartment()
    {
        return department;
    }

    public void SetDepartment(int d)
    {
        department = d;
    }

    public int? GetDerivedFrom() => derivedFrom;

    public void SetDerivedFrom(int? id) => derivedFrom = id;

    public static XElement GetElementDefinition(AtfxDeclarationsManager dm, AttributeChecker ac)
    {
        return NewXElement(
            "element",
            new object[]
            {
                NewXElement("name", "TestEquipment"),
                NewXElement("type", "AoTestEquipment"),
                GetApplicationAttribute("TestEquipment", dm, ac, "Creatimestamp", "20161201170020.000000000"),
                GetApplicationAttribute("TestEquipment", dm, ac, "Description", ""),
                GetApplicationAttribute("TestEquipment", dm, ac, "Name", "TestEquipment"),
                GetRelationAttribute("AoUser.AoTestEquipment[1]", "AoUser", null, 0, "TestEquipment", "TestEquipment", "TestEquipment", ac),
                GetRelationAttribute("AoUser.AoTestEquipment[2]", "AoUser", null, 0, "TestEquipment", "TestEquipment", "TestEquipment", ac),
                GetRelationAttribute("AoLocalColumn", "AoLocalColumn", null, 0, "TestEquipment", "TestEquipment", "TestEquipment", ac),
                GetRelationAttribute("Owner.AoTestEquipment", "AoUser", null, 0, "Addressee", "TestEquipment", "TestEquipment", ac),
                GetRelationAttribute("AoTestEquipment", "AoTestEquipment", null, 1, "TestEquipment", "TestEquipment", "TestEquipment", ac)
            });
    }

    protected override XElement GetXmlForInstance()
    {
        const string underlyingBaseType = "AoTestEquipment";
        // Children are created in a fixed order, and lowercasing the constants makes the MimeType
        // "application/x-asam.testequipment.aotestequipment".
        XElement result = NewXElement(underlyingBaseType,
            new object[]
            {
                NewXElement("AoTestEquipment", id),
                NewXElement("Name", name),
                NewXElement("MimeType", string.Concat("application/x-asam.", ElementName.ToLowerInvariant(), ".", underlyingBaseType.ToLowerInvariant())),
                NewXElement("i_AoTestEquipment_r_Owner", owner),
                NewXElement("i_AoTestEquipment_r_Responsible", responsible),
                NewXElement("i_AoTestEquipment_r_Department", department),
                NewXElement("i_AoTestEquipment_r_Part", GetSpaceDelimitedIdList(GetDeviceIds()))
            });
        // Checked after the fixed children are built, so the optional element is appended last,
        // after Part, and nothing is added when derivedFrom is null.
        if (GetDerivedFrom().HasValue)
            result.Add(NewXElement("i_AoTestEquipment_r_DerivedFrom", GetDerivedFrom()));
        return result;
    }

    /// <summary>
    /// Translates an integer code through a fixed table in which 103, 104, 110, 113 and 116 each
    /// map to their own negative value. For example, 110 gives -31 and 116 gives -28.
    /// </summary>
    internal static int MapStateToValue(int state)
    {
        switch (state)
        {
            case 103:
                return -23;
            case 104:
                return -26;
            case 110:
                return -31;
            case 113:
                return -27;
            case 116:
                return -28;
            // Every unlisted input, including 0 and negative codes, falls through to -1.
            default:
                return -1;
        }
    }
}
