/*
 * Holds a vehicle's pulley measurements: five fixed pulleys stored as doubles, a measurement type
 * saying whether they are diameters or speeds, and a collection of custom pulleys. The values move
 * through a binary format whose layout depends on the file version, through an XML element named
 * PulleyValues, and through in-place updates of an existing XML document. Each property setter
 * marks the object Changed. The bulk loaders set a shared suppressChanged flag so that
 * custom-pulley edits made during a load don't each raise PulleyValuesChangedLegacy, and they
 * raise it once at the end. Constructors clear Changed last, so a newly built or loaded object
 * starts unchanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using QuavoRix;
using MelnoZa.Common.Security;
using MelnoZa.Common.Settings;
using NoiseVibrationHarshness.Settings;
using Velbebex.Collections.Generic;

namespace NoiseVibrationHarshness.VehicleDetails
{
    public class PulleyValues : BaseSettings
    {
        /// <summary>
        /// Set only while CopyFrom, ReadXml or ReadBinary run. It mutes the event raised from
        /// CustomPulleys_CollectionChanged but does not stop Changed from being set.
        /// </summary>
        private bool suppressChanged;
        private double crankshaft;
        private double waterPump;
        private double alternator;
        private double powerSteering;
        private double airCompressor;
        private PulleyValuesMeasurementType pulleyValuesMeasurementType;
        /// <summary>
        /// Readonly, so the CollectionChanged subscription made in the constructor stays on this
        /// one instance for the object's life. Loaders clear and refill it rather than replacing
        /// it.
        /// </summary>
        private readonly CustomPulleyCollection customPulleys;
        private bool changed;

        public event EventHandler PulleyValuesChangedLegacy;

        /// <summary>
        /// Reads the PulleyDefaultUnit feature, with "Diameter" as the fallback text, and parses it
        /// with GetMeasurementTypeFromString. For example, "RPM" gives Speed, while "Diameter" or
        /// any unrecognized text gives Diameter.
        /// </summary>
        public static PulleyValuesMeasurementType DefaultPulleyValueMeasurementType => GetMeasurementTypeFromString(FeaturesLookup.GetInstance()
                                                                                                                                                  .GetFeature(FeatureKeys.PulleyDefaultUnit, GetMeasurementTypeAsString(PulleyValuesMeasurementType.Diameter)));

        /// <summary>
        /// XML element names differ from property names here (Crank, PowerSteeringPump, ACPump),
        /// and UpdateParametersXml looks elements up by these same literal names, so a rename must
        /// be made in both places.
        /// </summary>
        [XmlElement("Crank")]
        [DefaultValue(0.0)]
        public double Crankshaft
        {
            get { return this.crankshaft; }
            set
            {
                // Changed is raised only when ChangeSetting returns true. It is raised even inside
                // a suppressed load, because the setter does not look at suppressChanged.
                if (this.ChangeSetting(ref this.crankshaft, value, nameof(this.Crankshaft)))
                {
                    this.Changed = true;
                }
            }
        }

        [XmlElement("WaterPump")]
        [DefaultValue(0.0)]
        public double WaterPump
        {
            get { return this.waterPump; }
            set
            {
                if (this.ChangeSetting(ref this.waterPump, value, nameof(this.WaterPump)))
                {
                    this.Changed = true;
                }
            }
        }

        [XmlElement("Alternator")]
        [DefaultValue(0.0)]
        public double Alternator
        {
            get { return this.alternator; }
            set
            {
                if (this.ChangeSetting(ref this.alternator, value, nameof(this.Alternator)))
                {
                    this.Changed = true;
                }
            }
        }

        [XmlElement("PowerSteeringPump")]
        [DefaultValue(0.0)]
        public double PowerSteering
        {
            get { return this.powerSteering; }
            set
            {
                if (this.ChangeSetting(ref this.powerSteering, value, nameof(this.PowerSteering)))
                {
                    this.Changed = true;
                }
            }
        }

        [XmlElement("ACPump")]
        [DefaultValue(0.0)]
        public double AirCompressor
        {
            get { return this.airCompressor; }
            set
            {
                if (this.ChangeSetting(ref this.airCompressor, value, nameof(this.AirCompressor)))
                {
                    this.Changed = true;
                }
            }
        }

        /// <summary>
        /// The type is an attribute of the PulleyValues element rather than a child element.
        /// UpdateParametersXml writes it as "Diameter" or "RPM".
        /// </summary>
        [XmlAttribute("MeasurementType")]
        [DefaultValue(PulleyValuesMeasurementType.Diameter)]
        public PulleyValuesMeasurementType PulleyValuesMeasurementType
        {
            get { return this.pulleyValuesMeasurementType; }
            set
            {
                if (this.ChangeSetting(ref this.pulleyValuesMeasurementType, value, nameof(this.PulleyValuesMeasurementType)))
                {
                    this.Changed = true;
                }
            }
        }

        public CustomPulleyCollection CustomPulleys { get { return this.customPulleys; } }

        /// <summary>
        /// Only this class can set the flag; callers can read it but never reset it.
        /// </summary>
        public bool Changed { get { return this.changed; } private set { this.changed = value; } }

        /// <summary>
        /// Stores a new CustomPulleyCollection built from the argument instead of the caller's own
        /// instance, so this object owns its collection.
        /// </summary>
        public PulleyValues(CustomPulleyCollection customPulleys = null)
            : base((FeaturesLookup)null)
        {
            this.customPulleys = new CustomPulleyCollection();
            this.customPulleys = new CustomPulleyCollection(customPulleys);

            // Subscribed before anything else touches the collection, so every later change to it
            // marks the object Changed.
            this.CustomPulleys.CollectionChanged += this.CustomPulleys_CollectionChanged;
            this.PulleyValuesMeasurementType = DefaultPulleyValueMeasurementType;

            // Cleared last, because setting the default measurement type just above may already
            // have set Changed.
            this.Changed = false;
        }

        public PulleyValues(double crankshaft, double waterPump, double alternator, double powerSteering, double airCompressor, CustomPulleyCollection customPulleys, PulleyValuesMeasurementType pulleyValuesMeasurementType)
            : this(customPulleys)
        {
            // These setters run after the chained constructor, and each may set Changed; the reset
            // at the end makes the result start unchanged.
            this.Crankshaft = crankshaft;
            this.WaterPump = waterPump;
            this.Alternator = alternator;
            this.PowerSteering = powerSteering;
            this.AirCompressor = airCompressor;
            this.PulleyValuesMeasurementType = pulleyValuesMeasurementType;

            this.Changed = false;
        }

        public PulleyValues(BinaryReader reader, NvhFileVersion fileVersion)
            : this((CustomPulleyCollection)null)
        {
            // ReadBinary raises PulleyValuesChangedLegacy, but no handler can be attached yet
            // while the constructor is still running.
            this.ReadBinary(reader, fileVersion);

            this.Changed = false;
        }

        public PulleyValues(XmlNode xmlNode)
            : this((CustomPulleyCollection)null)
        {
            this.ReadXml(xmlNode);

            this.Changed = false;
        }

        public PulleyValues(PulleyValues sourcePulleys)
            : this((CustomPulleyCollection)null)
        {
            this.CopyFrom(sourcePulleys);

            this.Changed = false;
        }

        /// <summary>
        /// Reads a leading Int32, which is returned as the pair's Value, and then the five pulley
        /// doubles in property order. No measurement-type byte or custom pulleys are read, so those
        /// keep what the parameterless constructor set. Changed is left as the initializer's
        /// setters leave it.
        /// </summary>
        public static KeyValuePair<PulleyValues, int> Load(BinaryReader br)
        {
            int br1 = br.ReadInt32();
            return new KeyValuePair<PulleyValues, int>(
                new PulleyValues
                {
                    Crankshaft = br.ReadDouble(),
                    WaterPump = br.ReadDouble(),
                    Alternator = br.ReadDouble(),
                    PowerSteering = br.ReadDouble(),
                    AirCompressor = br.ReadDouble()
                }, br1);
        }

        public void CopyFrom(PulleyValues source)
        {
            this.suppressChanged = true;

            this.Crankshaft = source.Crankshaft;
            this.WaterPump = source.WaterPump;
            this.Alternator = source.Alternator;
            this.PowerSteering = source.PowerSteering;
            this.AirCompressor = source.AirCompressor;
            this.PulleyValuesMeasurementType = source.PulleyValuesMeasurementType;

            // Clear followed by AddRange keeps the same collection instance, so the constructor's
            // subscription stays in place. Any notifications these calls raise set Changed but
            // raise no event, because suppressChanged is true.
            this.CustomPulleys.Clear();
            this.CustomPulleys.AddRange(source.CustomPulleys);

            // A single notification for the whole copy stands in for the per-item ones muted
            // above.
            this.PulleyValuesChangedLegacy?.Invoke(this, EventArgs.Empty);

            this.suppressChanged = false;
        }

        public void WriteBinary(BinaryWriter writer)
        {
            // This write order is the binary format: one byte for the measurement type, five
            // doubles, then the custom pulleys. ReadBinary must read fields in the same order.
            writer.Write((byte)this.PulleyValuesMeasurementType);
            writer.Write(this.Crankshaft);
            writer.Write(this.WaterPump);
            writer.Write(this.Alternator);
            writer.Write(this.PowerSteering);
            writer.Write(this.AirCompressor);
            this.CustomPulleys.WriteBinary(writer);
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("PulleyValues");

            this.WriteAllValuesToXml(writer);
            this.CustomPulleys.WriteXml(writer);

            writer.WriteEndElement();
        }

        public void ReadXml(XmlNode node)
        {
            // Only a direct child named PulleyValues is read. If it is absent, nothing changes and
            // no event is raised.
            XmlNode selectSingleNode = node.SelectSingleNode("PulleyValues");

            if (selectSingleNode != null)
            {
                this.suppressChanged = true;

                this.PulleyValuesMeasurementType = selectSingleNode.ReadAttributeAsEnum(this.GetXmlName(this.PulleyValuesMeasurementType, nameof(PulleyValuesMeasurementType)),
                                                                                        this.GetDefaultValue(this.PulleyValuesMeasurementType, nameof(PulleyValuesMeasurementType)));

                // The stored type is forced to Diameter when the advanced powertrain editor is in
                // use, the same rule ReadBinary applies.
                this.PulleyValuesMeasurementType = GetFixedUpMeasurementType(this.PulleyValuesMeasurementType);
                this.Crankshaft =
                    selectSingleNode.ReadElement(this.GetXmlName(this.Crankshaft, nameof(Crankshaft)),
                                                 this.GetDefaultValue(this.Crankshaft, nameof(Crankshaft)));

                this.WaterPump =
                    selectSingleNode.ReadElement(this.GetXmlName(this.WaterPump, "WaterPump"),
                                                 this.GetDefaultValue(this.WaterPump, "WaterPump"));

                this.Alternator =
                    selectSingleNode.ReadElement(this.GetXmlName(this.Alternator, "Alternator"),
                                                 this.GetDefaultValue(this.Alternator, "Alternator"));

                this.PowerSteering =
                    selectSingleNode.ReadElement(this.GetXmlName(this.PowerSteering, nameof(PowerSteering)),
                                                 this.GetDefaultValue(this.PowerSteering, nameof(PowerSteering)));

                this.AirCompressor =
                    selectSingleNode.ReadElement(this.GetXmlName(this.AirCompressor, nameof(AirCompressor)),
                                                 this.GetDefaultValue(this.AirCompressor, nameof(AirCompressor)));

                // Custom pulleys are read from the same PulleyValues node as the fixed values.
                this.CustomPulleys.ReadXml(selectSingleNode);

                this.PulleyValuesChangedLegacy?.Invoke(this, EventArgs.Empty);

                this.suppressChanged = false;
            }
        }

        public void ReadBinary(BinaryReader reader, NvhFileVersion nvhFileVersion)
        {
            this.suppressChanged = true;

            // Versions without speed-value support have no type byte, so Diameter is assumed and
            // no byte is consumed.
            this.PulleyValuesMeasurementType = PulleyValuesMeasurementType.Diameter;
            if (nvhFileVersion.SupportsPulleySpeedValuesAsWellAsDiameterValues)
            {
                this.PulleyValuesMeasurementType = ReadMeasurementTypeAsByte(reader);
            }

            this.PulleyValuesMeasurementType = GetFixedUpMeasurementType(this.PulleyValuesMeasurementType);

            this.Crankshaft = reader.ReadDouble();
            this.WaterPump = reader.ReadDouble();
            this.Alternator = reader.ReadDouble();
            this.PowerSteering = reader.ReadDouble();
            this.AirCompressor = reader.ReadDouble();

            // Without custom-pulley support the stream holds no collection. Clearing drops entries
            // left from before, so they don't survive the load.
            if (nvhFileVersion.SupportsCustomPulleysRatios)
            {
                this.CustomPulleys.ReadBinary(reader);
            }
            else
            {
                this.CustomPulleys.Clear();
            }

            this.PulleyValuesChangedLegacy?.Invoke(this, EventArgs.Empty);

            this.suppressChanged = false;
        }

        public void UpdateParametersXml(XmlNode node)
        {
            // This is a descendant search, unlike ReadXml's direct-child lookup, so the first
            // PulleyValues element anywhere under the node is updated.
            XmlNode selectSingleNode = node.SelectSingleNode(".//PulleyValues");

            if (selectSingleNode != null)
            {
                ((XmlElement)selectSingleNode).SetAttribute("MeasurementType", GetMeasurementTypeAsString(this.PulleyValuesMeasurementType));

                // Only elements that already exist are rewritten; a missing element stays missing
                // and is not created. Invariant culture keeps a decimal point, so 12.5 is written
                // as "12.5" even where the current culture uses a comma.
                XmlNode child = selectSingleNode.SelectSingleNode("Crank");
                child?.InnerText = this.Crankshaft.ToString(CultureInfo.InvariantCulture);

                XmlNode selectSingleNode1 = selectSingleNode.SelectSingleNode("WaterPump");
                selectSingleNode1?.InnerText = this.WaterPump.ToString(CultureInfo.InvariantCulture);

                XmlNode selectSingleNode2 = selectSingleNode.SelectSingleNode("Alternator");
                selectSingleNode2?.InnerText = this.Alternator.ToString(CultureInfo.InvariantCulture);
                XmlNode selectSingleNode3 = selectSingleNode.SelectSingleNode("PowerSteeringPump");
                selectSingleNode3?.InnerText = this.PowerSteering.ToString(CultureInfo.InvariantCulture);
                XmlNode selectSingleNode4 = selectSingleNode.SelectSingleNode("ACPump");
                selectSingleNode4?.InnerText = this.AirCompressor.ToString(CultureInfo.InvariantCulture);

                // Custom-pulley entries are updated within the same PulleyValues node.
                this.CustomPulleys.UpdatePulleyParametersXmlNode(selectSingleNode);
            }
        }

        private static PulleyValuesMeasurementType ReadMeasurementTypeAsByte(BinaryReader reader)
        {
            // The byte is consumed in every case, so the stream stays aligned. Any value above the
            // highest declared enum value falls back to Diameter instead of producing an undefined
            // enum value.
            int b = reader.ReadByte();
            return (b > (int)Enum.GetValues<PulleyValuesMeasurementType>().Cast<PulleyValuesMeasurementType>().Last()) ? PulleyValuesMeasurementType.Diameter : (PulleyValuesMeasurementType)b;
        }

        private static PulleyValuesMeasurementType GetFixedUpMeasurementType(PulleyValuesMeasurementType pulleyValuesMeasurementType)
        {
            // When UseAdvancedPowertrainEditor is true, every loaded type becomes Diameter;
            // otherwise the stored type is kept.
            return VibrationAnalyser.UseAdvancedPowertrainEditor ? PulleyValuesMeasurementType.Diameter : pulleyValuesMeasurementType;
        }

        private static PulleyValuesMeasurementType ReadMeasurementType(XmlNode selectSingleNode)
        {
            // A node with no attributes, or with no MeasurementType attribute, yields Diameter.
            if (selectSingleNode.Attributes != null)
            {
                XmlAttribute measurementTypeAttr = selectSingleNode.Attributes["MeasurementType"];
                if (measurementTypeAttr != null)
                {
                    return GetMeasurementTypeFromString(measurementTypeAttr.Value);
                }
            }

            return PulleyValuesMeasurementType.Diameter;
        }

        private static string GetMeasurementTypeAsString(PulleyValuesMeasurementType pulleyValuesMeasurementType)
        {
            // Every value other than Diameter maps to "RPM", which GetMeasurementTypeFromString
            // reads back as Speed.
            return pulleyValuesMeasurementType == PulleyValuesMeasurementType.Diameter ? "Diameter" : "RPM";
        }

        private static PulleyValuesMeasurementType GetMeasurementTypeFromString(string s)
        {
            // Trimming and lowering make " Rpm " match. Only "rpm" gives Speed, and everything
            // else gives Diameter.
            s = s.Trim().ToLowerInvariant();

            return s == "rpm" ? PulleyValuesMeasurementType.Speed : PulleyValuesMeasurementType.Diameter;
        }

        private void CustomPulleys_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Changed is set for every collection change, even during a suppressed load; only the
            // event depends on suppressChanged.
            this.Changed = true;

            if (!this.suppressChanged)
            {
                this.PulleyValuesChangedLegacy?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
