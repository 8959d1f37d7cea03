/*
 * Holds a vehicle transmission's gear ratios, four end ratios (two final drives, transfer and
 * differential), drive type, gear type and code, and moves them to and from a binary stream and an
 * XML element. Scalar properties are set through the inherited ChangeSetting, while gear ratio
 * changes reach TransmissionChangedLegacy through a collection handler. CopyFrom, ReadBinary and
 * ReadXml switch that handler off while they rebuild the state, then raise the legacy event once.
 * WriteBinary and ReadBinary share one field order, and WriteXml writes the gear list under the
 * element names that ReadXml reads back. Dispose detaches the collection handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using QuavoRix;
using MelnoZa.Common.Settings;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Collections.Generic;


namespace NoiseVibrationHarshness.VehicleDetails;

public class Transmission : BaseSettings, IDisposable
{

    private bool _disposed;

    private string _code = "NullTransmissionCodeType";

    /// <summary>
    /// While false, GearRatios_CollectionChanged drops collection events. Bulk rebuilds in CopyFrom
    /// and the read methods therefore end in a single notification instead of one per item.
    /// </summary>
    private bool _isObservableCollectionEventsEnabled = true;

    /// <summary>
    /// Backing delegate for TransmissionChangedLegacy, kept as a field so this class can raise the
    /// event itself.
    /// </summary>
    private EventHandler? _eventHandler;

    private TransmissionDriveType _driveType;

    private TransmissionGearType _gearType;

    private double _differentialRatio;

    private double _finalDriveRatio1to4;

    private double _finalDriveRatio5to6;

    private double _transferRatio;

    private readonly ObservableCollection<double> _gearRatios = [0, 0, 0, 0, 0];

    /// <summary>
    /// Infers the drive type from the four end ratios through GetTransmissionDriveTypeFrom, then
    /// delegates to the full constructor.
    /// </summary>
    public Transmission(double[] gearRatios, EndGearRatios endGearRatios, string code, TransmissionGearType gearType)
        : this(gearRatios, endGearRatios, GetTransmissionDriveTypeFrom(endGearRatios), code, gearType)
    {
    }

    public Transmission(double[] gearRatios, EndGearRatios endGearRatios, TransmissionDriveType driveType, string code, TransmissionGearType gearType)
    {
        Code = code;
        FinalDriveRatio1to4 = endGearRatios.FinalDrive1to4;
        // Takes a copy of the array, so later edits to the caller's array do not reach GearRatios.
        _gearRatios = [.. gearRatios];
        GearType = gearType;
        FinalDriveRatio5to6 = endGearRatios.FinalDrive5to6;
        // Subscribed after the collection is replaced, so the handler sits on the collection this
        // instance keeps, and filling it from the array raises no event.
        GearRatios.CollectionChanged += GearRatios_CollectionChanged;
        DriveType = driveType;
        TransferRatio = endGearRatios.TransferRatio;
        DifferentialRatio = endGearRatios.DifferentialRatio;
    }

    /// <summary>
    /// Starts from an empty, subscribed gear list and fills every value from the stream. The minor
    /// and fileVersion arguments decide whether gear type and CVT data are read.
    /// </summary>
    public Transmission(BinaryReader reader, int minor, NvhFileVersion fileVersion)
        : this()
    {
        _gearRatios = [];
        GearRatios.CollectionChanged += GearRatios_CollectionChanged;
        ReadBinary(reader, minor, fileVersion);
    }

    public Transmission(XmlElement reader)
        : this()
    {
        _gearRatios = [];
        GearRatios.CollectionChanged += GearRatios_CollectionChanged;
        ReadXml(reader);
    }

    /// <summary>
    /// Builds an empty instance, then takes all values and gear ratios from other through CopyFrom.
    /// </summary>
    public Transmission(Transmission other)
        : this()
    {
        CopyFrom(other);
    }

    private Transmission()
    {
        _gearRatios = [];
        GearRatios.CollectionChanged += GearRatios_CollectionChanged;
    }

    /// <summary>
    /// Raised once after a whole copy or read finishes. Outside those, it is raised on each change
    /// to GearRatios while the handler is attached.
    /// </summary>
    public event EventHandler? TransmissionChangedLegacy
    {
        add => _eventHandler += value;
        remove => _eventHandler -= value;
    }

    [XmlElement("TransmitionCode")]
    [DefaultValue("NullTransmissionCodeType")]
    public string Code
    {
        get => _code;
        set => ChangeSetting(ref _code, value);
    }

    [XmlElement("TransmitionType")]
    [DefaultValue(TransmissionDriveType.RearWheelDrive)]
    public TransmissionDriveType DriveType
    {
        get => _driveType;
        set => ChangeSetting(ref _driveType, value);
    }

    [XmlElement("TransmissionGearType")]
    [DefaultValue(TransmissionGearType.Manual)]
    public TransmissionGearType GearType
    {
        get => _gearType;
        set => ChangeSetting(ref _gearType, value);
    }

    [XmlElement("DifferentialRatio")]
    [DefaultValue(1d)]
    public double DifferentialRatio
    {
        get => _differentialRatio;
        set => ChangeSetting(ref _differentialRatio, value);
    }

    [XmlElement("FinalDriveRatio1to4")]
    [DefaultValue(1d)]
    public double FinalDriveRatio1to4
    {
        get => _finalDriveRatio1to4;
        set => ChangeSetting(ref _finalDriveRatio1to4, value);
    }

    [XmlElement("FinalDriveRatio5to6")]
    [DefaultValue(1d)]
    public double FinalDriveRatio5to6
    {
        get => _finalDriveRatio5to6;
        set => ChangeSetting(ref _finalDriveRatio5to6, value);
    }

    [XmlElement("TransferRatio")]
    [DefaultValue(0.0)]
    public double TransferRatio
    {
        get => _transferRatio;
        set => ChangeSetting(ref _transferRatio, value);
    }

    public ObservableCollection<double> GearRatios => _gearRatios;

    public int GearCount => GearRatios.Count;

    /// <summary>
    /// Returns an empty string when both checks pass, otherwise the first failing message. The
    /// end-ratio check runs only when the gear ratios pass.
    /// </summary>
    public string ValidateGearRatios()
    {
        var result = ValidateAllGearRatiosArePresent();
        if (result == string.Empty)
        {
            result = ValidateEndGearRatiosArePresent();
        }

        return result;
    }

    public void CopyFrom(Transmission source)
    {
        // Suppresses per-item collection events during Clear and AddRange; the single invoke below
        // stands in for them.
        _isObservableCollectionEventsEnabled = false;

        TransferRatio = source.TransferRatio;
        GearType = source.GearType;
        DriveType = source.DriveType;
        Code = source.Code;
        FinalDriveRatio5to6 = source.FinalDriveRatio5to6;
        FinalDriveRatio1to4 = source.FinalDriveRatio1to4;
        DifferentialRatio = source.DifferentialRatio;
        GearRatios.Clear();
        GearRatios.AddRange(source.GearRatios);
        _eventHandler?.Invoke(this, EventArgs.Empty);

        _isObservableCollectionEventsEnabled = true;
    }

    /// <summary>
    /// Writes the binary equivalent of this instance
    /// </summary>
    /// <param name="writer">The stream in which to write</param>
    public void WriteBinary(BinaryWriter writer)
    {
        writer.Write(Code);
        writer.Write((int)DriveType);
        // The count precedes the ratios so ReadBinary knows how many doubles to take.
        writer.Write(GearRatios.Count);
        for (int i = 0; i < GearRatios.Count; i++)
        {
            writer.Write(GearRatios[i]);
        }

        writer.Write(4); // the four ratios in the order ReadBinary takes them
        writer.Write(FinalDriveRatio1to4);
        writer.Write(FinalDriveRatio5to6);
        writer.Write(TransferRatio);
        writer.Write(DifferentialRatio);
        // Gear type comes last; ReadBinary reads it only when minor is 13 or later.
        writer.Write((int)GearType);
    }

    public void WriteXml(XmlWriter writer)
    {
        writer.WriteStartElement("Transmission"); // the names ReadXml reads

        WriteAllValuesToXml(writer);

        writer.WriteStartElement("EndGearRatios");
        for (int i = 0; i < GearRatios.Count; i++)
        {
            // Each gear ratio goes out as GearRatio1to5 inside EndGearRatios, in invariant
            // culture, which is where ReadXml looks for the gear list.
            writer.WriteStartElement("GearRatio1to5");
            writer.WriteString(GearRatios[i].ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();
        }

        writer.WriteEndElement();

        writer.WriteEndElement();
    }

    public void ReadBinary(BinaryReader reader, int minor, NvhFileVersion fileVersion)
    {
        _isObservableCollectionEventsEnabled = false;

        Code = reader.ReadString();
        DriveType = (TransmissionDriveType)reader.ReadInt32();

        var gearRatiosCount = reader.ReadInt32();

        GearRatios.Clear();
        for (int i = 0; i < gearRatiosCount; i++)
        {
            GearRatios.Add(reader.ReadDouble());
        }

        // Number of end ratios that follow, in fixed order; a ratio beyond the count keeps its
        // current value. For example, a count of 2 sets both final drives and leaves TransferRatio
        // and DifferentialRatio untouched.
        var count = reader.ReadInt32();

        if (count > 0)
        {
            FinalDriveRatio1to4 = reader.ReadDouble();
        }

        if (count > 1)
        {
            FinalDriveRatio5to6 = reader.ReadDouble();
        }

        if (count > 2)
        {
            TransferRatio = reader.ReadDouble();
        }

        if (count > 3)
        {
            DifferentialRatio = reader.ReadDouble();
        }

        // Streams with minor below 13 carry no gear type, so Manual is assumed without reading.
        GearType = (TransmissionGearType)(minor >= 13
            ? reader.ReadInt32()
            : (int)TransmissionGearType.Manual);

        // The reader is handed to ReadCvtData only when fileVersion allows it for this gear type,
        // and its result is not kept.
        if (fileVersion.CanReadCvtData(GearType))
        {
            NvhFileVersion.ReadCvtData(reader);
        }

        // A CVT read with fewer than five gears gets five zero ratios instead. For example, 0 or 3
        // stored gears become [0, 0, 0, 0, 0], while five or more are kept.
        if (GearType == TransmissionGearType.CVT && gearRatiosCount < 5)
        {
            GearRatios.Clear();
            GearRatios.AddRange(new double[5]);
        }

        _eventHandler?.Invoke(this, EventArgs.Empty);

        _isObservableCollectionEventsEnabled = true;
    }

    public void ReadXml(XmlElement reader)
    {
        _isObservableCollectionEventsEnabled = false;

        // Without a Transmission child, nothing changes and no event is raised.
        var node = reader.SelectSingleNode("Transmission");
        if (node is not null)
        {
            Code = node.ReadElement<string>(GetXmlName(Code, nameof(Code)))
                ?? GetDefaultValue(Code, nameof(Code));
            DriveType = node.ReadElementAsEnum(
                GetXmlName(DriveType, nameof(DriveType)),
                GetDefaultValue(DriveType, nameof(DriveType)));
            GearType = node.ReadElementAsEnum(
                GetXmlName(GearType, nameof(GearType)),
                GetDefaultValue(GearType, nameof(GearType)));

            var endGearRatiosNode = node.SelectSingleNode("EndGearRatios");
            var endGearRatioNodes = endGearRatiosNode?.SelectNodes("GearRatio1to5");
            var gearRatios = new List<double>();
            if (endGearRatioNodes is not null)
            {
                foreach (XmlNode gearRatio in endGearRatioNodes)
                {
                    // Commas become points before invariant parsing, so "3,55" and "3.55" both
                    // read as 3.55.
                    gearRatios.Add(Convert.ToDouble(gearRatio.InnerText.Replace(',', '.'), CultureInfo.InvariantCulture));
                }
            }

            // The XML comes in two layouts. Without a GearRatios element, each end ratio has its
            // own element with a default. With it, the end ratios come from fixed positions of its
            // GearRatio list.
            var gearRatiosNode = node.SelectSingleNode("GearRatios");
            if (gearRatiosNode is null)
            {
                FinalDriveRatio1to4 = node.ReadElement(
                    GetXmlName(FinalDriveRatio1to4, "FinalDriveRatio1to4"),
                    GetDefaultValue(FinalDriveRatio1to4, "FinalDriveRatio1to4"));
                FinalDriveRatio5to6 = node.ReadElement(
                    GetXmlName(FinalDriveRatio5to6, "FinalDriveRatio5to6"),
                    GetDefaultValue(FinalDriveRatio5to6, "FinalDriveRatio5to6"));
                TransferRatio = node.ReadElement(
                    GetXmlName(TransferRatio, "TransferRatio"),
                    GetDefaultValue(TransferRatio, "TransferRatio"));
                DifferentialRatio = node.ReadElement(
                    GetXmlName(DifferentialRatio, "DifferentialRatio"),
                    GetDefaultValue(DifferentialRatio, "DifferentialRatio"));
            }
            else
            {
                var gearRatioNodes = gearRatiosNode?.SelectNodes("GearRatio");
                List<double> endGearRatios = [];
                if (gearRatioNodes is not null)
                {
                    foreach (XmlNode gearRatio in gearRatioNodes)
                    {
                        endGearRatios.Add(Convert.ToDouble(gearRatio.InnerText.Replace(',', '.'), CultureInfo.InvariantCulture));
                    }
                }

                var endGearRatioArray = endGearRatios.ToArray();
                // Positions 0, 1, 5 and 6 are used, so the list needs at least seven entries or
                // the indexing throws. Positions 2 to 4 are ignored.
                DifferentialRatio = endGearRatioArray[6];
                FinalDriveRatio1to4 = endGearRatioArray[0];
                FinalDriveRatio5to6 = endGearRatioArray[1];
                TransferRatio = endGearRatioArray[5];
            }

            GearRatios.Clear(); // the gears of either layout
            GearRatios.AddRange([.. gearRatios]);

            _eventHandler?.Invoke(this, EventArgs.Empty);
        }

        _isObservableCollectionEventsEnabled = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The _disposed flag makes repeated calls no-ops, and only the managed path detaches the
    /// collection handler.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            if (disposing)
            {
                if (GearRatios is not null)
                {
                    GearRatios.CollectionChanged -= GearRatios_CollectionChanged;
                }
            }

            _disposed = true;
        }
    }

    /// <summary>
    /// Tests run in order and the first match wins, using exact floating-point equality. For 3.5,
    /// 1.5, 1.0 with differential 2: not rear-wheel, since the differential is not 1, and 3.5 - 1.5
    /// - 1.0 = 1 gives FrontWheelDrive. For 3, 2, 1 with differential 2: 3 - 2 - 1 = 0, and a
    /// transfer of 1 rules out all-wheel, giving FourWheelDrive. All four at 1 fall through to
    /// UnDefined.
    /// </summary>
    private static TransmissionDriveType GetTransmissionDriveTypeFrom(EndGearRatios endGearRatios)
    {
        return endGearRatios.FinalDrive1to4 > 1 && endGearRatios.FinalDrive5to6 > 1 && endGearRatios.TransferRatio == 1 && endGearRatios.DifferentialRatio == 1
            ? TransmissionDriveType.RearWheelDrive
            : endGearRatios.FinalDrive1to4 - endGearRatios.FinalDrive5to6 - endGearRatios.TransferRatio == 1
                ? TransmissionDriveType.FrontWheelDrive
                : endGearRatios.FinalDrive1to4 != 1 && endGearRatios.FinalDrive5to6 != 1 && endGearRatios.TransferRatio != 1 && endGearRatios.DifferentialRatio != 1
                    ? TransmissionDriveType.AllWheelDrive
                    : endGearRatios.FinalDrive1to4 != 1 && endGearRatios.FinalDrive5to6 != 1 && endGearRatios.TransferRatio == 1 && endGearRatios.DifferentialRatio != 1
                        ? TransmissionDriveType.FourWheelDrive
                        : TransmissionDriveType.UnDefined;
    }

    /// <summary>
    /// Forwards collection changes to the legacy event only when no bulk update is running.
    /// </summary>
    private void GearRatios_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (!_isObservableCollectionEventsEnabled)
        {
            return;
        }

        _eventHandler?.Invoke(this, EventArgs.Empty);
    }

    private string ValidateAllGearRatiosArePresent()
    {
        // Fails when the ratios sum to 1 or less, such as five zeros (sum 0) or an empty list.
        // Because the test is a negation, a NaN sum fails too.
        return !(GearRatios.Sum() > 1)
            ? Resources.Transmission_AllGearRatiosEmpty
            : string.Empty;
    }

    private string ValidateEndGearRatiosArePresent()
    {
        // Same rule applied to the four end ratios. For example, 0, 0, 0, 1 sums to 1 and fails,
        // while 3.5, 0, 0, 0 passes.
        return !(FinalDriveRatio1to4 + FinalDriveRatio5to6 + TransferRatio + DifferentialRatio > 1)
            ? Resources.Transmission_EndGearRatiosEmpty
            : string.Empty;
    }
}
