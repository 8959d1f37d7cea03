/*
 * Builds the ATFX XML for a vehicle unit under test in two forms: a static schema definition and
 * the per-instance data. GetElementDefinition declares each application attribute with its
 * obligation and ODS datatype, plus two relation attributes. Each instance takes its Id from the
 * shared IdTracker when it is constructed, reads its values from a WriterInput vehicle, and
 * renders them in GetXmlForInstance. Callers set the relation ids through the setters before
 * rendering; if they don't, the list stays empty and the single id stays 0. Custom pulley slots 1
 * to 3 are appended after the fixed children, and only when they carry data.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using AtfxTools;
using AtfxTools.AtfxElements;
using AtfxTools.AtfxEnums;
using AtfxTools.RelationsAndAttributes;

/// <summary>Represents an AoUnitUnderTest element of type Vehicle. Unlike most elements, the 
/// relevant info is acquired from a WriterInput class. Not to be confused with AoVehicle.</summary>
internal sealed class VehicleElement : ElementBase
{
    private string _name;
    /// <summary>
    /// The values here are not copied into the element at construction. They are read from this
    /// input only when GetXmlForInstance runs.
    /// </summary>
    private AtfxTools.WriterInput.Vehicle _input;

    public const string ElementName = "Vehicle";

    public const string BaseType = "AoUnitUnderTest";

    /// <summary>
    /// Assigned once in the constructor and exposed through the Id override. The instance XML
    /// writes it as the "Id" child.
    /// </summary>
    readonly int id;
    /// <summary>
    /// Starts as an empty array, not null, so rendering without calling SetRecEngUnitUutIds passes
    /// an empty sequence to GetSpaceDelimitedIdList.
    /// </summary>
    private IEnumerable<int> recEngUnitUutIds;
    /// <summary>
    /// Stays 0 unless SetRecEngUnitTeImportedUutId is called. It is written as the
    /// "RecEngUnitTeImportedUutId" child.
    /// </summary>
    private int recEngUnitTeImportedUutId;
    private int recEngUnitTeCustomUutId;

    /// <param name="name">Name of this instance of the AoUnitUnderTest</param>
    /// <param name="s">Source of vehicle info</param>
    /// <param name="t">IdTracker from which IDs will be acquired.</param>
    public VehicleElement(string name, AtfxTools.WriterInput.Vehicle s, IdTracker t)
    {
        _name = name; _input = s;
        // Each constructed vehicle takes the next id under the Vehicle key, so the order of
        // construction decides which vehicle gets which id.
        id = t.GetNextId(AtfxStrings.Vehicle);
        recEngUnitUutIds = new int[] { };
    }

    public override int Id { get { return id; } }

    public IEnumerable<int> GetRecEngUnitUutIds() { return recEngUnitUutIds; }

    public void SetRecEngUnitUutIds(IEnumerable<int> value) { this.recEngUnitUutIds = value; }

    public int GetRecEngUnitTeImportedUutId() { return this.recEngUnitTeImportedUutId; }

    public void SetRecEngUnitTeImportedUutId(int value) { this.recEngUnitTeImportedUutId = value; }

    public int GetRecEngUnitTeCustomUutId() { return this.recEngUnitTeCustomUutId; }

    public void SetRecEngUnitTeCustomUutId(int value) { this.recEngUnitTeCustomUutId = value; }

    public static XElement GetElementDefinition(AtfxDeclarationsManager dm, AttributeChecker ac)
    {
        // The first three attributes pass a second name as the base attribute they map to. Every
        // later attribute passes null there and gives an explicit obligation and ODS datatype
        // instead. Enum attributes also pass their enum type. Cylinders passes null rather than
        // Mandatory for its obligation. The generic pulley attributes are declared here even
        // though an instance may omit them. The two relation attributes are declared with "1:n"
        // and "1:1" cardinality.
        var definition = NewXElement(AtfxStrings.Element,
                        NewXElement(AtfxStrings.Name, "Vehicle"),
                        NewXElement(AtfxStrings.Datatype, "IAoUnitUnderTest"),
                        GetApplicationAttribute("Vehicle", dm, ac, "unitUnderTestBasetype", "AoUnitUnderTest"),
                        GetApplicationAttribute("Vehicle", dm, ac, AtfxStrings.Name, AtfxStrings.Name),
                        GetApplicationAttribute("Vehicle", dm, ac, AtfxStrings.MeaResult, AtfxStrings.MeaResult),
                        GetApplicationAttribute("Vehicle", dm, ac, "Make", null, ObligatoryStatus.Mandatory, null, OdsDataType.DT_STRING, null),
                        GetApplicationAttribute("Vehicle", dm, ac, "Model", null, ObligatoryStatus.Mandatory, null, OdsDataType.DT_STRING, null),
                        GetApplicationAttribute("Vehicle", dm, ac, "VehicleId", null, ObligatoryStatus.Mandatory, null, OdsDataType.DT_STRING, null),
                        GetApplicationAttribute("Vehicle", dm, ac, "Year", null, ObligatoryStatus.Mandatory, null, OdsDataType.DT_SHORT, null),
                        GetApplicationAttribute("Vehicle", dm, ac, "TransmissionType", null, ObligatoryStatus.Mandatory, null, OdsDataType.DT_ENUM, typeof(TransmissionType)),
                        GetApplicationAttribute("Vehicle", dm, ac, "DriveTrainType", null, ObligatoryStatus.Mandatory, null, OdsDataType.DT_ENUM, typeof(DriveTrainType)),
                        GetApplicationAttribute("Vehicle", dm, ac, "EngineConfiguration", null, ObligatoryStatus.Mandatory, null, OdsDataType.DT_ENUM, typeof(EngineConfiguration)),
                        GetApplicationAttribute("Vehicle", dm, ac, "Cylinders", null, null, null, OdsDataType.DT_SHORT, null),
                        GetApplicationAttribute("Vehicle", dm, ac, "RearDiffRatio", null, ObligatoryStatus.Mandatory, null, OdsDataType.DT_DOUBLE, null),
                        GetApplicationAttribute("Vehicle", dm, ac, "FrontTires", null, ObligatoryStatus.Mandatory, null, OdsDataType.DT_STRING, null),
                        GetApplicationAttribute("Vehicle", dm, ac, "RearTires", null, ObligatoryStatus.Mandatory, null, OdsDataType.DT_STRING, null),
                        GetApplicationAttribute("Vehicle", dm, ac, "TireCorrectionFactor", null, ObligatoryStatus.Mandatory, null, OdsDataType.DT_DOUBLE, null),
                        GetApplicationAttribute("Vehicle", dm, ac, "FinalDriveRatioForGears1to4", null, ObligatoryStatus.Mandatory, null, OdsDataType.DT_DOUBLE, null),
                        GetApplicationAttribute("Vehicle", dm, ac, "FinalDriveRatioForGears5to6", null, ObligatoryStatus.Mandatory, null, OdsDataType.DT_DOUBLE, null),
                        GetApplicationAttribute("Vehicle", dm, ac, "TransferRatio", null, ObligatoryStatus.Mandatory, null, OdsDataType.DT_DOUBLE, null),
                        GetApplicationAttribute("Vehicle", dm, ac, "CrankshaftPulleyRatio", null, ObligatoryStatus.Mandatory, null, OdsDataType.DT_DOUBLE, null),
                        GetApplicationAttribute("Vehicle", dm, ac, "WaterPumpPulleyRatio", null, ObligatoryStatus.Mandatory, null, OdsDataType.DT_DOUBLE, null),
                        GetApplicationAttribute("Vehicle", dm, ac, "AlternatorPulleyRatio", null, ObligatoryStatus.Mandatory, null, OdsDataType.DT_DOUBLE, null),
                        GetApplicationAttribute("Vehicle", dm, ac, "PowerSteeringPulleyRatio", null, ObligatoryStatus.Mandatory, null, OdsDataType.DT_DOUBLE, null),
                        GetApplicationAttribute("Vehicle", dm, ac, "GenericPulleyRatio1", null, ObligatoryStatus.Mandatory, null, OdsDataType.DT_DOUBLE, null),
                        GetApplicationAttribute("Vehicle", dm, ac, "GenericPulleyRatio2", null, ObligatoryStatus.Mandatory, null, OdsDataType.DT_DOUBLE, null),
                        GetApplicationAttribute("Vehicle", dm, ac, "GenericPulleyRatio3", null, ObligatoryStatus.Mandatory, null, OdsDataType.DT_DOUBLE, null),
                        GetApplicationAttribute("Vehicle", dm, ac, "ACCompressorPulleyRatio", null, ObligatoryStatus.Mandatory, null, OdsDataType.DT_DOUBLE, null),
                        GetApplicationAttribute("Vehicle", dm, ac, "GenericDescriptionPulleyRatio1", null, ObligatoryStatus.Mandatory, null, OdsDataType.DT_STRING, null),
                        GetApplicationAttribute("Vehicle", dm, ac, "GenericShortDescriptionPulleyRatio1", null, ObligatoryStatus.Mandatory, null, OdsDataType.DT_STRING, null),
                        GetApplicationAttribute("Vehicle", dm, ac, "GenericDescriptionPulleyRatio2", null, ObligatoryStatus.Mandatory, null, OdsDataType.DT_STRING, null),
                        GetApplicationAttribute("Vehicle", dm, ac, "GenericShortDescriptionPulleyRatio2", null, ObligatoryStatus.Mandatory, null, OdsDataType.DT_STRING, null),
                        GetApplicationAttribute("Vehicle", dm, ac, "GenericDescriptionPulleyRatio3", null, ObligatoryStatus.Mandatory, null, OdsDataType.DT_STRING, null),
                        GetApplicationAttribute("Vehicle", dm, ac, "GenericShortDescriptionPulleyRatio3", null, ObligatoryStatus.Mandatory, null, OdsDataType.DT_STRING, null),
                        GetApplicationAttribute("Vehicle", dm, ac, "PulleyRatioType", null, ObligatoryStatus.Mandatory, null, OdsDataType.DT_ENUM, typeof(PulleyRatioType)),
                        GetRelationAttribute("RecEngUnitUutIds", "1:n", null, 0, "Referenced", "Vehicle", "Vehicle", ac),
                        GetRelationAttribute("RecEngUnitTeImportedUutId", "1:1", null, 0, "Referenced", "Vehicle", "Vehicle", ac)
                        );
        // Only the element definition is built here; no instance data is involved, which is why
        // the method is static.
        return definition;
    }

    /// <summary> Returns ATFX XML for this instance of the element. </summary>
    protected override XElement GetXmlForInstance()
    {
        // Integers are formatted with the invariant culture, so the output does not change with
        // the machine's locale. Every double goes through FormatDoubleForXml with the same
        // argument 8. When DriveTrainType or EngineConfiguration is null, the conditional passes
        // null in place of that child. The base-type value is built from the constants: "Ao" +
        // "aounittest".ToLowerInvariant() of "AoUnitUnderTest", which gives "Ao" +
        // "aounitundertest" + "." + "vehicle", so the result is "Aoaounitundertest.vehicle".
        var fragment = NewXElement(ElementName,
                        NewXElement("Id", id),
                        NewXElement("Name", _name),
                        NewXElement("unitUnderTestBasetype", "Ao" + BaseType.ToLowerInvariant() + "." + ElementName.ToLowerInvariant()),
                        NewXElement("Make", _input.Make),
                        NewXElement("Model", _input.Model),
                        NewXElement("VehicleId", _input.VehicleId),
                        NewXElement("Year", _input.Year.ToString(CultureInfo.InvariantCulture)),
                        NewXElement("TransmissionType", AtfxHelper.GetAtfxName(_input.TransmissionType)),
                        _input.DriveTrainType != null ? NewXElement("DriveTrainType", AtfxHelper.GetAtfxName(_input.DriveTrainType.Value)) : null,
                        _input.EngineConfiguration != null ? NewXElement("EngineConfiguration", AtfxHelper.GetAtfxName(_input.EngineConfiguration.Value)) : null,
                        NewXElement("Cylinders", _input.Cylinders.ToString(CultureInfo.InvariantCulture)),
                        NewXElement("RearDiffRatio", FormatDoubleForXml(_input.RearDiffRatio, 8)),
                        NewXElement("FrontTires", _input.FrontTires),
                        NewXElement("RearTires", _input.RearTires),
                        NewXElement("TireCorrectionFactor", FormatDoubleForXml(_input.TireCorrectionFactor, 8)),
                        NewXElement("FinalDriveRatioForGears1to4", FormatDoubleForXml(_input.FinalDriveRatioForGears1To4, 8)),
                        NewXElement("FinalDriveRatioForGears5to6", FormatDoubleForXml(_input.FinalDriveRatioForGears5To6, 8)),
                        NewXElement("TransferRatio", FormatDoubleForXml(_input.TransferRatio, 8)),
                        NewXElement("CrankshaftPulleyRatio", FormatDoubleForXml(_input.CrankshaftPulleyRatio, 8)),
                        NewXElement("WaterPumpPulleyRatio", FormatDoubleForXml(_input.WaterPumpPulleyRatio, 8)),
                        NewXElement("AlternatorPulleyRatio", FormatDoubleForXml(_input.AlternatorPulleyRatio, 8)),
                        NewXElement("PowerSteeringPulleyRatio", FormatDoubleForXml(_input.PowerSteeringPulleyRatio, 8)),
                        NewXElement("ACCompressorPulleyRatio", FormatDoubleForXml(_input.AcCompressorPulleyRatio, 8)),
                        NewXElement("PulleyRatioType", AtfxHelper.GetAtfxName(_input.PulleyRatioType)),
                        NewXElement("RecEngUnitUutIds", GetSpaceDelimitedIdList(GetRecEngUnitUutIds())),
                        NewXElement("RecEngUnitTeImportedUutId", this.GetRecEngUnitTeImportedUutId())
                        );

        // The pulley slots are added after the fixed children have been built, so they appear at
        // the end of the fragment in the order 1, 2, 3. Each call decides for itself whether its
        // slot is written.
        AddPulleyIfPresent(fragment, 1, this._input.CustomPulleyRatio1, this._input.CustomPulleyRatio1Description, this._input.CustomPulleyRatio1ShortDescription);
        AddPulleyIfPresent(fragment, 2, this._input.CustomPulleyRatio2, this._input.CustomPulleyRatio2Description, this._input.CustomPulleyRatio2ShortDescription);
        AddPulleyIfPresent(fragment, 3, this._input.CustomPulleyRatio3, this._input.CustomPulleyRatio3Description, this._input.CustomPulleyRatio3ShortDescription);
        return fragment;
    }

    /// <summary>
    /// Returns true as soon as any one of the three inputs carries data. A ratio counts only if it
    /// has a value other than 0.0. A text counts only if it is non-null and not blank after
    /// trimming. For example, ratio null, description "  " and short description "AC" gives true
    /// through the last check. Ratio 0.0 with both texts null gives false.
    /// </summary>
    private static bool HasCustomPulleyData(double? ratio, string description, string shortDescription)
    {
        if (ratio.HasValue && ratio.Value != 0.0)
            return true;
        if (description != null && description.Trim().Length > 0)
            return true;
        return shortDescription != null && shortDescription.Trim().Length > 0;
    }

    private static void AddPulleyIfPresent(
      XElement fragment,
      int customPulleyIndex,
      double? ratio,
      string description,
      string shortDescription)
    {
        // A slot is all or nothing: if nothing qualifies, none of its three children is written.
        // Otherwise all three are written, even the ones without data.
        if (!HasCustomPulleyData(ratio, description, shortDescription))
            return;
        // The ratio is written even when it is null, as long as a description qualified the slot.
        // GetValueOrDefault then turns the null into 0.0. For example, ratio null with description
        // "Fan" writes GenericPulleyRatio1 as the formatted 0.0.
        fragment.Add(NewXElement("GenericPulleyRatio" + customPulleyIndex.ToString(), FormatDoubleForXml(ratio.GetValueOrDefault(), 8)));
        // A null description is replaced with an empty string, so the element is still emitted,
        // with empty content. The same is done for the short description below.
        if (description == null)
            description = string.Empty;
        fragment.Add(NewXElement("GenericDescriptionPulleyRatio" + customPulleyIndex.ToString(), description));
        if (shortDescription == null)
            shortDescription = string.Empty;
        // The element name is built by appending the slot index, so index 2 produces
        // "GenericShortDescriptionPulleyRatio2". This matches the names declared in
        // GetElementDefinition.
        fragment.Add(NewXElement("GenericShortDescriptionPulleyRatio" + customPulleyIndex.ToString(), shortDescription));
    }
}
