/*
 * Holds an engine's code, type, position, cylinder count and configuration, plus its pulley
 * values, and saves and loads them as binary or XML. Each scalar property is set through the base
 * class's ChangeSetting. In both formats the owned PulleyValues are handled right after the scalar
 * fields. EngineChangedLegacy forwards pulley changes and is also raised once each load or copy is
 * finished.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using QuavoRix;
using MelnoZa.Common.Security;
using MelnoZa.Common.Settings;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Vibrations;

namespace NoiseVibrationHarshness.VehicleDetails;
public class Engine : BaseSettings
{
    /// <summary>
    /// With the parameterless constructor only this field has a starting value; CylinderCount, for
    /// example, stays 0 until it is set or loaded.
    /// </summary>
    private string code = "1.0T EcoBoost";
    private EngineType engine;
    private EnginePosition position;
    private int cylinders;
    private EngineConfiguration configuration;

    [XmlElement("EngineCode")]
    [DefaultValue("NullEngineCodeType")]
    public string Code
    {
        get => code;
        set => ChangeSetting(ref code, value, nameof(Code));
    }

    [XmlElement("EngineType")]
    [DefaultValue(EngineType.Petrol)]
    public EngineType Type
    {
        get => engine;
        set => ChangeSetting(ref engine, value, nameof(Type));
    }

    [XmlElement("EnginePosition")]
    [DefaultValue(EnginePosition.Front)]
    public EnginePosition Position
    {
        get => position;
        set => ChangeSetting(ref position, value, nameof(Position));
    }

    [XmlElement("CylinderCount")]
    [DefaultValue(4)]
    public int CylinderCount
    {
        get => cylinders;
        set => ChangeSetting(ref cylinders, value, nameof(CylinderCount));
    }

    [XmlElement("EngineConfiguration")]
    [DefaultValue(EngineConfiguration.Inline)]
    public EngineConfiguration Configuration
    {
        get => configuration;
        set => ChangeSetting(ref configuration, value, nameof(Configuration));
    }

    /// <summary>
    /// Raised at the end of ReadBinary, ReadXml and CopyFrom, and whenever the owned pulley values
    /// report a change.
    /// </summary>
    public event EventHandler? EngineChangedLegacy;

    /// <summary>
    /// Init-only, so this instance stays for the engine's life: CopyFrom and the readers fill it in
    /// place, which keeps the PulleyValuesChanged subscription attached. The cast picks the
    /// constructor overload that takes a CustomPulleyCollection.
    /// </summary>
    public PulleyValues PulleyValues { get; init; } = new((CustomPulleyCollection)null);

    public Engine() : base(null) { }

    public Engine(EngineType engine, int cylinders, EngineConfiguration configuration) : this("1.0T EcoBoost", engine, cylinders, configuration) { }

    public Engine(string code, EngineType engineType, int cylinders, EngineConfiguration configuration) : this(code, engineType, cylinders, configuration, EnginePosition.Front) { }

    public Engine(string code, EngineType engineType, int cylinders, EngineConfiguration configuration, EnginePosition position) : base(null)
    {
        this.Code = code;
        this.PulleyValues.PulleyValuesChangedLegacy += PulleyValuesChanged;
        this.CylinderCount = cylinders;
        this.Configuration = configuration;
        this.Type = engineType;
        this.Position = position;
    }

    public Engine(BinaryReader reader, int minor, NvhFileVersion fileVersion) : base(null)
    {
        // The engine reads first and subscribes afterwards, so pulley changes made while loading
        // are not forwarded.
        this.ReadBinary(reader, minor, fileVersion);
        this.PulleyValues.PulleyValuesChangedLegacy += PulleyValuesChanged;
    }

    public Engine(XmlElement reader) : base(null)
    {
        this.ReadXml(reader);
        this.PulleyValues.PulleyValuesChangedLegacy += PulleyValuesChanged;
    }

    public void CopyFrom(Engine source)
    {
        this.Code = source.Code;
        this.Position = source.Position;
        this.CylinderCount = source.CylinderCount;
        this.PulleyValues.CopyFrom(source.PulleyValues);
        this.Type = source.Type;
        this.Configuration = source.Configuration;
        // Raised once, after every field and the pulleys are copied, so listeners see the complete
        // new state.
        this.EngineChangedLegacy?.Invoke(this, EventArgs.Empty);
    }

    public void WriteBinary(BinaryWriter writer)
    {
        writer.Write(Code); // in the order ReadBinary takes them
        // Enums are stored as their Int32 values, so renumbering their members changes what saved
        // files mean.
        writer.Write((int)Position);
        writer.Write((int)Type);
        writer.Write(CylinderCount);
        writer.Write((int)Configuration);
        // Pulley data is always written, which gives the layout ReadBinary expects for minor
        // version 45 and above.
        this.PulleyValues.WriteBinary(writer);
    }

    public void WriteXml(XmlWriter writer)
    {
        writer.WriteStartElement(nameof(Engine)); // the values inside the Engine element, the pulleys beside it, where ReadXml looks for them
        base.WriteAllValuesToXml(writer);
        writer.WriteEndElement();
        this.PulleyValues.WriteXml(writer);
    }

    public void ReadBinary(BinaryReader reader, int minor, NvhFileVersion fileVersion)
    {
        this.Code = reader.ReadString();
        this.Position = (EnginePosition)reader.ReadInt32();
        this.Type = (EngineType)reader.ReadInt32();
        this.CylinderCount = reader.ReadInt32();
        this.Configuration = (EngineConfiguration)reader.ReadInt32();
        // In C#, 045 is decimal 45. Older streams end after Configuration, so PulleyValues keeps
        // what it already held.
        if(minor >= 045)
        {
            this.PulleyValues.ReadBinary(reader, fileVersion);
        }

        this.EngineChangedLegacy?.Invoke(this, EventArgs.Empty);
    }

    public void ReadXml(XmlElement reader)
    {
        XmlNode? engineNode = reader.SelectSingleNode(nameof(Engine));
        // If there is no Engine child, the five scalar properties keep their current values, but
        // the pulleys are still read from the outer element.
        if (engineNode != null)
        {
            // A missing code element reads as null and falls back to GetDefaultValue. The other
            // reads take their default as an argument instead.
            Code = XmlDocumentTools.ReadElement<string>(engineNode, GetXmlName(Code, nameof(Code))) ?? GetDefaultValue(Code, nameof(Code));
            Type = XmlDocumentTools.ReadElementAsEnum(engineNode, GetXmlName(Type, nameof(Type)), GetDefaultValue(Type, nameof(Type)));
            CylinderCount = XmlDocumentTools.ReadElement(engineNode, GetXmlName(CylinderCount, nameof(CylinderCount)), GetDefaultValue(CylinderCount, nameof(CylinderCount)));
            Configuration = XmlDocumentTools.ReadElementAsEnum(engineNode, GetXmlName(Configuration, nameof(Configuration)), GetDefaultValue(Configuration, nameof(Configuration)));
            Position = XmlDocumentTools.ReadElementAsEnum(engineNode, GetXmlName(Position, nameof(Position)), GetDefaultValue(Position, nameof(Position)));
        }

        this.PulleyValues.ReadXml(reader);
        this.EngineChangedLegacy?.Invoke(this, EventArgs.Empty);
    }

    private void PulleyValuesChanged(object? sender, EventArgs e)
    {
        // Passes the pulley event's args on, but with this engine as the sender.
        this.EngineChangedLegacy?.Invoke(this, e);
    }
}
