/*
 * Holds the input for writing one NVH measurement as plain objects. NvhData groups customer
 * details, vehicle, scope, tach input type, scan tool and test notes with one UnitInfo per
 * measured quantity and a list of RecordedDataSet entries. Each RecordedDataSet pairs a list of
 * IComponentData with a quantity name, description, UnitType and optional sensor details. It can
 * also report the distinct UnitsDescription values its components give for that UnitType. UnitInfo
 * carries a unit short name with a factor and offset, and Vehicle carries make, drivetrain, tire
 * and ratio data. Values are set in the constructors and read back through getters, and lists and
 * sequences passed in are kept by reference rather than copied.
 */
using System.Linq;
using System.Collections.Generic;
using AtfxTools.AtfxEnums;
using AtfxTools.AtfxElements;

namespace AtfxTools.WriterInput
{
    /// <summary>
    /// Top-level input object; the constructor performs no validation, so null arguments are stored
    /// as given and only surface when a consumer reads them.
    /// </summary>
    public class NvhData
    {
        private readonly CustomerDetails m_CustomerDetails;
        private readonly Vehicle m_Vehicle;
        private readonly string m_Scope;
        /// <summary>
        /// Kept by reference: adding to or removing from the caller's list after construction
        /// changes what RecordedDataSets returns.
        /// </summary>
        private readonly List<RecordedDataSet> m_RecordedDataSets;
        private readonly AtfxTachInputType m_TachInputType;
        private readonly string m_ObdiiScanTool;

        /// <summary>
        /// One UnitInfo per measured quantity (speed, sound pressure, acceleration, rpm, time,
        /// gear), each stored as given with no check that its short name suits the quantity.
        /// </summary>
        private readonly UnitInfo m_SpeedUnitInfo;
        private readonly UnitInfo m_SoundPressureUnitInfo;
        private readonly UnitInfo m_AccelerationUnitInfo;
        private readonly UnitInfo m_RpmUnitInfo;
        private readonly UnitInfo m_TimeUnitInfo;
        private readonly UnitInfo m_GearUnitInfo;
        private readonly string m_TestNotes;

        /// <summary>
        /// Parameter order differs from field order: testNotes is the second parameter here but is
        /// assigned last, so positional callers must follow this signature rather than the field
        /// layout.
        /// </summary>
        public NvhData(CustomerDetails customerDetails, string testNotes, Vehicle vehicle, string scope,
                       List<RecordedDataSet> recordedDataSets, AtfxTachInputType tachInputType,
                       string obdiiScanTool, UnitInfo speedUnitInfo, UnitInfo soundPressureUnitInfo,
                       UnitInfo accelerationUnitInfo, UnitInfo rpmUnitInfo, UnitInfo timeUnitInfo,
                       UnitInfo gearUnitInfo)
        {
            m_CustomerDetails = customerDetails;
            m_Vehicle = vehicle;
            m_Scope = scope;
            m_RecordedDataSets = recordedDataSets;
            m_TachInputType = tachInputType;
            m_ObdiiScanTool = obdiiScanTool;

            m_SpeedUnitInfo = speedUnitInfo;
            m_SoundPressureUnitInfo = soundPressureUnitInfo;
            m_AccelerationUnitInfo = accelerationUnitInfo;
            m_RpmUnitInfo = rpmUnitInfo;
            m_TimeUnitInfo = timeUnitInfo;
            m_GearUnitInfo = gearUnitInfo;
            m_TestNotes = testNotes;
        }

        public CustomerDetails CustomerDetails { get { return m_CustomerDetails; } }
        public Vehicle Vehicle { get { return m_Vehicle; } }
        public string Scope { get { return m_Scope; } }
        /// <summary>
        /// Returns the stored list itself, so callers can change the data sets held by this object.
        /// </summary>
        public List<RecordedDataSet> RecordedDataSets { get { return m_RecordedDataSets; } }
        public AtfxTachInputType TachInputType { get { return m_TachInputType; } }
        public string ObdiiScanTool { get { return m_ObdiiScanTool; } }

        public UnitInfo SpeedUnitInfo { get { return m_SpeedUnitInfo; } }
        public UnitInfo SoundPressureUnitInfo { get { return m_SoundPressureUnitInfo; } }
        public UnitInfo AccelerationUnitInfo { get { return m_AccelerationUnitInfo; } }
        public UnitInfo RpmUnitInfo { get { return m_RpmUnitInfo; } }
        public UnitInfo TimeUnitInfo { get { return m_TimeUnitInfo; } }
        public UnitInfo GearUnitInfo { get { return m_GearUnitInfo; } }
        public string TestNotes { get { return m_TestNotes; } }
    }

    /// <summary>
    /// One recorded channel: the component data of a single quantity, the UnitType used to describe
    /// it, and optional sensor metadata that stays null when omitted.
    /// </summary>
    public class RecordedDataSet
    {
        /// <summary>
        /// Each element supplies its own UnitsDescription for a given UnitType, which
        /// GetDistinctUnitsDescriptions collects.
        /// </summary>
        private readonly List<IComponentData> m_ComponentData;
        private readonly string m_QuantityName;
        private readonly string m_QuantityDescription;
        private readonly UnitType m_UnitType;

        //optional attributes
        private readonly string m_NvhBoxName;
        private readonly string m_InterfaceName;
        private readonly string m_SensorName;
        private readonly string m_NvhNotes;
        private readonly string m_NvhLocation;
        /// <summary>
        /// Nullable so that an omitted orientation stays distinct from every Orientation value.
        /// </summary>
        private readonly Orientation? m_Orientation;
        /// <summary>
        /// Held as the IndependentFlag enum even though the constructor accepts a bool.
        /// </summary>
        private readonly IndependentFlag m_IndependentFlag;
        /// <summary>
        /// Unlike the other fields this one is not readonly, matching the private setter on
        /// AxisType; it is YAxis when the caller omits axisType.
        /// </summary>
        private AxisType m_AxisType;

        public RecordedDataSet(List<IComponentData> componentData, string quantityName, string quantityDescription, UnitType unitType, string nvhBoxName = null,
            string interfaceName = null, string sensorName = null, string nvhNotes = null, string nvhLocation = null, Orientation? orientation = null,
            bool independentFlag = false, AxisType axisType = AxisType.YAxis)
        {
            m_ComponentData = componentData;
            m_QuantityName = quantityName;
            m_QuantityDescription = quantityDescription;
            m_UnitType = unitType;

            //optional attributes
            m_NvhBoxName = nvhBoxName;
            m_InterfaceName = interfaceName;
            m_SensorName = sensorName;
            m_NvhNotes = nvhNotes;
            m_NvhLocation = nvhLocation;
            m_Orientation = orientation;
            // Maps the bool onto the enum: true gives IndependentFlag.True, and false (the
            // default) gives IndependentFlag.False.
            m_IndependentFlag = independentFlag ? IndependentFlag.True : IndependentFlag.False;
            m_AxisType = axisType;
        }

        public List<IComponentData> ComponentData { get { return m_ComponentData; } }
        public string QuantityName { get { return m_QuantityName; } }
        public string QuantityDescription { get { return m_QuantityDescription; } }
        public UnitType UnitType { get { return m_UnitType; } }
        public string NvhBoxName { get { return m_NvhBoxName; } }
        public string InterfaceName { get { return m_InterfaceName; } }
        public string SensorName { get { return m_SensorName; } }
        public string NvhNotes { get { return m_NvhNotes; } }
        public string NvhLocation { get { return m_NvhLocation; } }
        public Orientation? Orientation { get { return m_Orientation; } }
        public IndependentFlag IndependentFlag { get { return m_IndependentFlag; } }
        public AxisType AxisType
        {
            get { return m_AxisType; }
            private set { m_AxisType = value; }
        }

        /// <summary>
        /// Asks every component for its UnitsDescription under this set's UnitType and drops
        /// repeats using the default equality of UnitsDescription. For example, three components
        /// reporting descriptions a, a and b yield a two-element array. An empty ComponentData list
        /// yields an empty array, while a null list makes Select throw ArgumentNullException.
        /// </summary>
        public UnitsDescription[] GetDistinctUnitsDescriptions()
        {
            return ComponentData.Select(t => t.GetUnitsDescription(UnitType)).Distinct().ToArray();
        }
    }

    /// <summary>
    /// Unit short name with a factor and offset; a caller giving only the name gets factor 1.0 and
    /// offset 0.0.
    /// </summary>
    public class UnitInfo
    {
        private readonly string unitShortName;
        private readonly double factor;
        private readonly double offset;

        public UnitInfo(string unitShortName, double factor = 1.0, double offset = 0.0)
        {
            this.unitShortName = unitShortName;
            this.factor = factor;
            this.offset = offset;
        }

        public string UnitShortName { get { return unitShortName; } }
        public double Factor { get { return factor; } }
        public double Offset { get { return offset; } }
    }

    /// <summary>
    /// Vehicle description and drivetrain ratios; the constructor stores each argument unchanged
    /// and performs no range checks, so zero or negative ratios pass straight through.
    /// </summary>
    public class Vehicle
    {
        private readonly string m_Make;
        private readonly string m_Model;
        /// <summary>
        /// Model year is held as a short, so callers working with int years must convert when
        /// constructing.
        /// </summary>
        private readonly short m_Year;
        private readonly string m_VehicleId;
        private readonly TransmissionType m_TransmissionType;

        /// <summary>
        /// DriveTrainType and EngineConfiguration are nullable so a caller can leave them
        /// unspecified, whereas TransmissionType must always be given.
        /// </summary>
        private readonly DriveTrainType? m_DriveTrainType;
        private readonly EngineConfiguration? m_EngineConfiguration;
        private readonly short m_Cylinders;
        private readonly double m_RearDiffRatio;
        private readonly string m_FrontTires;
        private readonly string m_RearTires;
        private readonly double m_TireCorrectionFactor;

        /// <summary>
        /// Final drive ratio is split by gear range: one value for gears 1 to 4 and another for
        /// gears 5 and 6.
        /// </summary>
        private readonly double m_FinalDriveRatioForGears1To4;
        private readonly double m_FinalDriveRatioForGears5To6;
        private readonly double m_TransferRatio;
        private readonly double m_CrankshaftPulleyRatio;
        private readonly double m_WaterPumpPulleyRatio;
        private readonly double m_AlternatorPulleyRatio;
        private readonly double m_PowerSteeringPulleyRatio;
        private readonly double m_AcCompressorPulleyRatio;

        /// <summary>
        /// Up to three optional extra pulley ratios; null means the slot is unused, and each slot
        /// has a matching long and short description below.
        /// </summary>
        private readonly double? m_CustomPulleyRatio1;
        private readonly double? m_CustomPulleyRatio2;
        private readonly double? m_CustomPulleyRatio3;
        private readonly string m_CustomPulleyRatio1Description;
        private readonly string m_CustomPulleyRatio2Description;
        private readonly string m_CustomPulleyRatio3Description;
        private readonly string m_CustomPulleyRatio1ShortDescription;
        private readonly string m_CustomPulleyRatio2ShortDescription;
        private readonly string m_CustomPulleyRatio3ShortDescription;

        private readonly PulleyRatioType m_PulleyRatioType;
        /// <summary>
        /// Kept as the given IEnumerable without materializing it, so a deferred query would run
        /// again each time GearRatios is enumerated.
        /// </summary>
        private readonly IEnumerable<double> m_GearRatios;

        /// <summary>
        /// The constructor takes each custom pulley ratio as a group of value, description and
        /// short description. The fields instead list all three values first and then the
        /// descriptions, so positional callers must follow this signature.
        /// </summary>
        public Vehicle(string make, string model, short year, string vehicleId, TransmissionType transmissionType, DriveTrainType? driveTrainType,
            EngineConfiguration? engineConfiguration, short cylinders, double rearDiffRatio, string frontTires, string rearTires, double tireCorrectionFactor,
            double finalDriveRatioForGears1To4, double finalDriveRatioForGears5To6, double transferRatio, double crankshaftPulleyRatio, double waterPumpPulleyRatio,
            double alternatorPulleyRatio, double powerSteeringPulleyRatio, double acCompressorPulleyRatio, double? customPulleyRatio1,
            string customPulleyRatio1Description, string customPulleyRatio1ShortDescription, double? customPulleyRatio2, string customPulleyRatio2Description,
            string customPulleyRatio2ShortDescription, double? customPulleyRatio3, string customPulleyRatio3Description, string customPulleyRatio3ShortDescription,
            PulleyRatioType pulleyRatioType, IEnumerable<double> gearRatios)
        {
            m_Make = make;
            m_Model = model;
            m_Year = year;
            m_VehicleId = vehicleId;
            m_TransmissionType = transmissionType;

            m_DriveTrainType = driveTrainType;
            m_EngineConfiguration = engineConfiguration;
            m_Cylinders = cylinders;
            m_RearDiffRatio = rearDiffRatio;
            m_FrontTires = frontTires;
            m_RearTires = rearTires;
            m_TireCorrectionFactor = tireCorrectionFactor;
            m_FinalDriveRatioForGears1To4 = finalDriveRatioForGears1To4;
            m_FinalDriveRatioForGears5To6 = finalDriveRatioForGears5To6;
            m_TransferRatio = transferRatio;
            m_CrankshaftPulleyRatio = crankshaftPulleyRatio;
            m_WaterPumpPulleyRatio = waterPumpPulleyRatio;
            m_AlternatorPulleyRatio = alternatorPulleyRatio;
            m_PowerSteeringPulleyRatio = powerSteeringPulleyRatio;
            m_AcCompressorPulleyRatio = acCompressorPulleyRatio;
            m_CustomPulleyRatio1 = customPulleyRatio1;
            m_CustomPulleyRatio2 = customPulleyRatio2;
            m_CustomPulleyRatio3 = customPulleyRatio3;
            m_CustomPulleyRatio1Description = customPulleyRatio1Description;
            m_CustomPulleyRatio2Description = customPulleyRatio2Description;
            m_CustomPulleyRatio3Description = customPulleyRatio3Description;
            m_CustomPulleyRatio1ShortDescription = customPulleyRatio1ShortDescription;
            m_CustomPulleyRatio2ShortDescription = customPulleyRatio2ShortDescription;
            m_CustomPulleyRatio3ShortDescription = customPulleyRatio3ShortDescription;
            m_PulleyRatioType = pulleyRatioType;
            m_GearRatios = gearRatios;
        }

        public string Make { get { return m_Make; } }
        public string Model { get { return m_Model; } }
        public short Year { get { return m_Year; } }
        public string VehicleId { get { return m_VehicleId; } }
        public TransmissionType TransmissionType { get { return m_TransmissionType; } }

        public DriveTrainType? DriveTrainType { get { return m_DriveTrainType; } }
        public EngineConfiguration? EngineConfiguration { get { return m_EngineConfiguration; } }
        public short Cylinders { get { return m_Cylinders; } }
        public double RearDiffRatio { get { return m_RearDiffRatio; } }
        public string FrontTires { get { return m_FrontTires; } }
        public string RearTires { get { return m_RearTires; } }
        public double TireCorrectionFactor { get { return m_TireCorrectionFactor; } }

        public double FinalDriveRatioForGears1To4 { get { return m_FinalDriveRatioForGears1To4; } }
        public double FinalDriveRatioForGears5To6 { get { return m_FinalDriveRatioForGears5To6; } }
        public double TransferRatio { get { return m_TransferRatio; } }
        public double CrankshaftPulleyRatio { get { return m_CrankshaftPulleyRatio; } }
        public double WaterPumpPulleyRatio { get { return m_WaterPumpPulleyRatio; } }
        public double AlternatorPulleyRatio { get { return m_AlternatorPulleyRatio; } }
        public double PowerSteeringPulleyRatio { get { return m_PowerSteeringPulleyRatio; } }
        public double AcCompressorPulleyRatio { get { return m_AcCompressorPulleyRatio; } }

        public double? CustomPulleyRatio1 { get { return m_CustomPulleyRatio1; } }
        public double? CustomPulleyRatio2 { get { return m_CustomPulleyRatio2; } }
        public double? CustomPulleyRatio3 { get { return m_CustomPulleyRatio3; } }
        public string CustomPulleyRatio1Description { get { return m_CustomPulleyRatio1Description; } }
        public string CustomPulleyRatio2Description { get { return m_CustomPulleyRatio2Description; } }
        public string CustomPulleyRatio3Description { get { return m_CustomPulleyRatio3Description; } }
        public string CustomPulleyRatio1ShortDescription { get { return m_CustomPulleyRatio1ShortDescription; } }
        public string CustomPulleyRatio2ShortDescription { get { return m_CustomPulleyRatio2ShortDescription; } }
        public string CustomPulleyRatio3ShortDescription { get { return m_CustomPulleyRatio3ShortDescription; } }

        public PulleyRatioType PulleyRatioType { get { return m_PulleyRatioType; } }
        /// <summary>
        /// Returns the stored sequence itself, not a copy.
        /// </summary>
        public IEnumerable<double> GearRatios { get { return m_GearRatios; } }
    }
}
