/*
 * Builds the ATFX XML for one NvhBox test device, both the element declaration and the instance
 * record. The constructor copies the name, interface, sensor, notes, location and orientation from
 * a RecordedDataSet and draws an id from the IdTracker. The sensor-setting ids and the two
 * relation indices start empty or zero. They must be set through the setters before
 * GetXmlForInstance runs, because that method reads whatever the fields hold at that moment.
 */
using System.Xml.Linq;
using AtfxTools;
using AtfxTools.AtfxElements;
using AtfxTools.AtfxEnums;
using AtfxTools.RelationsAndAttributes;
using AtfxTools.WriterInput;

internal sealed class NvhBoxElement(RecordedDataSet recordedDataSet, IdTracker idTracker)
    : ElementBase
{
    public const string ElementName = "NvhBox";
    public const string BaseType = "AoTestDevice";

    /// <summary>
    /// Values are captured from the data set once, at construction, so later changes to the data
    /// set's properties do not reach this element.
    /// </summary>
    private readonly string _name = recordedDataSet.NvhBoxName;
    private readonly string? _interfaceName = recordedDataSet.InterfaceName;
    private readonly string _sensorName = recordedDataSet.SensorName;
    private readonly string? _notes = recordedDataSet.NvhNotes;
    private readonly string _location = recordedDataSet.NvhLocation;
    private readonly Orientation? _orientation = recordedDataSet.Orientation;

    /// <summary>
    /// Taken from the tracker under the NvhBox key when the object is created and fixed after that;
    /// Id returns this value.
    /// </summary>
    private readonly int _id = idTracker.GetNextId(ElementName);

    /// <summary>
    /// Stays an empty sequence until SetSensorSettingIds is called, so an element built without
    /// that call hands an empty sequence to the id-list renderer.
    /// </summary>
    private IEnumerable<int> _sensorSettingIds = [];
    /// <summary>
    /// Both indices stay 0 unless their setters run, and 0 is then written out as the relation
    /// target.
    /// </summary>
    private int _transformationMatrixSorIndex;
    private int _refLocationSorIndex;

    public IEnumerable<int> GetSensorSettingIds()
    {
        return _sensorSettingIds;
    }

    public void SetSensorSettingIds(IEnumerable<int> sensorSettingIds)
    {
        _sensorSettingIds = sensorSettingIds;
    }

    public override int Id => _id;
    public int GetTransformationMatrixSorIndex() => _transformationMatrixSorIndex;

    public void SetTransformationMatrixSorIndex(int id)
    {
        _transformationMatrixSorIndex = id;
    }

    public int GetRefLocationSorIndex() => _refLocationSorIndex;

    public void SetRefLocationSorIndex(int id)
    {
        _refLocationSorIndex = id;
    }

    /// <summary>
    /// Declares the NvhBox application element on base AoTestDevice with five optional string or
    /// enumeration attributes and three relations. The sensor_setting_list relation is declared
    /// with "n" where the other two use "1".
    /// </summary>
    public static XElement GetElementDefinition(AtfxDeclarationsManager dm, AttributeChecker ac)
    {
        return NewXElement("element",
            NewXElement("Element", ElementName),
            NewXElement("Base", BaseType),
            GetApplicationAttribute(ElementName, dm, ac, "name", "AoTestDevice.name"),
            GetApplicationAttribute(ElementName, dm, ac, "description", "Element"),
            GetApplicationAttribute(ElementName, dm, ac, "id", "AoTestDevice.id"),
            GetApplicationAttribute(ElementName, dm, ac, "interface_name", null, ObligatoryStatus.Optional, null, OdsDataType.STRING),
            GetApplicationAttribute(ElementName, dm, ac, "sensor_name", null, ObligatoryStatus.Optional, null, OdsDataType.STRING),
            GetApplicationAttribute(ElementName, dm, ac, "notes", null, ObligatoryStatus.Optional, null, OdsDataType.STRING),
            GetApplicationAttribute(ElementName, dm, ac, "location", null, ObligatoryStatus.Optional, null, OdsDataType.STRING),
            GetApplicationAttribute(ElementName, dm, ac, "orientation", null, ObligatoryStatus.Optional, null, OdsDataType.ENUMERATION, typeof(Orientation)),
            GetRelationAttribute("related_transformation_matrix_ss", "related_transformation_matrix_ss", null, 1,
                "1", "Element_Id", ElementName, ac),
            GetRelationAttribute("related_reference_location_ss", "related_reference_location_ss", null,
                1, "1", ElementName, ElementName, ac),
            GetRelationAttribute("sensor_setting_list", "sensor_setting_list", null, 1,
                "n", "Element_Id", ElementName, ac));
    }

    protected override XElement GetXmlForInstance()
    {
        var nvhBox = NewXElement(ElementName,
            NewXElement("id", Id),
            NewXElement("name", _name),
            NewXElement("odf_element_id", $"{BaseType}.{BaseType.ToLowerInvariant()}_1_{ElementName.ToLowerInvariant()}"));

        // interface_name, notes and orientation are skipped when null, while sensor_name and
        // location are written unconditionally.
        if (_interfaceName != null)
        {
            nvhBox.Add(NewXElement("interface_name", _interfaceName));
        }

        nvhBox.Add(NewXElement("sensor_name", _sensorName));
        if (_notes != null)
        {
            nvhBox.Add(NewXElement("notes", _notes));
        }

        nvhBox.Add(NewXElement("location", _location));

        if (_orientation != null)
        {
            // The orientation value goes through AtfxHelper.GetAtfxName rather than being written
            // as the enum's own name.
            nvhBox.Add(NewXElement("orientation", AtfxHelper.GetAtfxName(_orientation)));
        }
        // These read the fields directly, so the setters must run before this method for the
        // relations to hold anything other than 0.
        nvhBox.Add(NewXElement("related_transformation_matrix_ss", _transformationMatrixSorIndex));
        nvhBox.Add(NewXElement("related_reference_location_ss", _refLocationSorIndex));
        nvhBox.Add(NewXElement("sensor_setting_list", GetSpaceDelimitedIdList(GetSensorSettingIds())));

        return nvhBox;
    }
}
