/*
 * Keeps three lists of CAN connection settings (ISO 15765, WWH-OBD and UDS), builds preset
 * configurations, and moves them between memory, JSON text and UTF-8 files. The presets are
 * layered: GetStandardConfiguration builds the base, later factories call it and edit or extend
 * the result, and GetDefaultNvhPlugInConfiguration adds electric-vehicle copies through a private
 * helper. Saving goes from ToJson through GetSerializableConfiguration and CopyPropertyValuesTo
 * into JsonSerializableAdvancedConfiguration. Loading goes from FromJson through
 * SetPropertiesFromSerializableObject, and in both directions each entry is converted by a
 * constructor of the target type. GetIndividualIso15765ConfigurationsForEachSupportedBaudRate
 * flattens the lists into one entry per configuration and baud rate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using Velbebex.Automotive.Configuration.Iso15765;

namespace Velbebex.Automotive.Configuration
{
    /// <summary>
    /// Holds the ISO 15765, WWH-OBD and UDS connection configurations and converts them to and from their JSON serializable form.
    /// </summary>
    public class AdvancedConfiguration
    {
        #region Public static properties

        /// <summary>
        /// Expression-bodied, so each read returns a fresh instance with three new empty lists;
        /// changes made to one result never show up in the next.
        /// </summary>
        public static AdvancedConfiguration EmptyConfiguration => new AdvancedConfiguration();

        #endregion

        #region Private fields

        /// <summary>
        /// The three lists start empty rather than null, so a new instance can be cloned, flattened
        /// or serialized without setup; the setters below accept null, and a foreach over a null
        /// list throws NullReferenceException.
        /// </summary>
        private List<Iso15765AdvancedConfiguration> iso15765Configurations = new List<Iso15765AdvancedConfiguration>();
        private List<WwhObdIso15765AdvancedConfiguration> wwhObdIso15765Configurations = new List<WwhObdIso15765AdvancedConfiguration>();
        private List<UdsIso15765AdvancedConfiguration> udsIso15765AdvancedConfigurations = new List<UdsIso15765AdvancedConfiguration>();
        /// <summary>
        /// One shared options instance serves every ToJson call; System.Text.Json caches type
        /// metadata per options instance, so reusing it avoids rebuilding that cache. Output is
        /// indented, and read-only fields and getter-only properties are left out of the JSON.
        /// </summary>
        private static readonly JsonSerializerOptions _jsonSerializerOptions = new JsonSerializerOptions {
            WriteIndented = true,
            IgnoreReadOnlyFields = true,
            IgnoreReadOnlyProperties = true,
        };

        #endregion

        #region Public Properties

        /// <summary>
        /// The setter stores the given list by reference, so later edits through the caller's list
        /// also change this configuration; DeepClone is the way to get independent lists.
        /// </summary>
        public List<Iso15765AdvancedConfiguration> Iso15765Configurations
        {
            get
            {
                return this.iso15765Configurations;
            }

            set
            {
                this.iso15765Configurations = value;
            }
        }

        public List<WwhObdIso15765AdvancedConfiguration> WwhObdIso15765Configurations
        {
            get
            {
                return this.wwhObdIso15765Configurations;
            }

            set
            {
                this.wwhObdIso15765Configurations = value;
            }
        }

        public List<UdsIso15765AdvancedConfiguration> UdsIso15765AdvancedConfigurations
        {
            get
            {
                return this.udsIso15765AdvancedConfigurations;
            }

            set
            {
                this.udsIso15765AdvancedConfigurations = value;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Expands each configuration into one Iso15765ConfigurationWithSingleBaudRate per baud
        /// rate, keeping input order and, within one configuration, its baud-rate order. Example:
        /// inputs with BaudRates [250000, 500000] and an empty list give four entries, the empty
        /// one falling back to 250000 and 500000. A null configurations argument throws when
        /// enumerated; an empty one yields an empty list.
        /// </summary>
        public static List<Iso15765ConfigurationWithSingleBaudRate> GetOneConfigurationPerBaudRate<
            T>(List<T> configurations) where T : Iso15765ConfigurationBase
        {
            // Created lazily on the first configuration without baud rates and then reused, so
            // every such configuration iterates the same fallback list.
            List<uint> standardBaudRates = null;

            var outputList = new List<Iso15765ConfigurationWithSingleBaudRate>();
            foreach (var iso15765AdvancedConfiguration in configurations)
            {
                var baudRates = iso15765AdvancedConfiguration.BaudRates;

                // Null and empty are treated alike; only the local variable is redirected, and the
                // configuration's own BaudRates stays untouched.
                if (baudRates == null || baudRates.Count == 0)
                {
                    standardBaudRates ??= [250000, 500000];
                    baudRates = standardBaudRates;
                }
                foreach (var baudRate in baudRates)
                {
                    // One entry per listed rate; duplicates are not removed, so a rate listed
                    // twice yields two entries.
                    var newConfiguration = new Iso15765ConfigurationWithSingleBaudRate(iso15765AdvancedConfiguration, baudRate);
                    outputList.Add(newConfiguration);
                }

            }

            return outputList;
        }

        #region Serialization methods

        /// <summary>
        /// Rebuilds destination's ISO 15765 and WWH-OBD lists from the JSON form, replacing
        /// whatever lists destination held before. Each source entry becomes a new domain object
        /// through its converting constructor. A null source list makes the Count read or the
        /// foreach throw.
        /// </summary>
        public static void SetPropertiesFromSerializableObject(
            JsonSerializableAdvancedConfiguration source,
            AdvancedConfiguration destination)
        {
            // Capacity is preset to the source count because exactly that many entries are added
            // below.
            destination.Iso15765Configurations = new List<Iso15765AdvancedConfiguration>(source.Iso15765Configurations.Count);

            foreach (var iso15765Configuration in source.Iso15765Configurations)
            {
                var destinationIso15765Configuration = new Iso15765AdvancedConfiguration(iso15765Configuration);
                destination.Iso15765Configurations.Add(destinationIso15765Configuration);
            }

            // A fresh list, not the old one, so entries from an earlier load are dropped instead
            // of appended to.
            destination.WwhObdIso15765Configurations = new List<WwhObdIso15765AdvancedConfiguration>();
            foreach (var iso15765Configuration in source.WwhObdIso15765Configurations)
            {
                var destinationIso15765Configuration = new WwhObdIso15765AdvancedConfiguration(iso15765Configuration);
                destination.WwhObdIso15765Configurations.Add(destinationIso15765Configuration);
            }
        }

        /// <summary>
        /// Gets the standard configuration.
        /// </summary>
        public static AdvancedConfiguration GetStandardConfiguration()
        {
            // Starts from empty lists, so the Add calls at the end yield exactly two ISO 15765 and
            // two WWH-OBD entries.
            var configuration = new AdvancedConfiguration();
            // 11-bit ISO 15765 preset for combustion-engine vehicles at 250000 or 500000 baud,
            // confirming the connection through the Service 01 PID support check and accepting
            // eight listed ID ranges. Each AcceptedMessagesFilter is given two IDs and the ID
            // size.
            var iso15765Iso15765Configuration = new Iso15765AdvancedConfiguration {
                Enabled = true,
                Name = "11-bit CAN-Bus",
                CanIdSizeForConnection = CanIdSize.CanIdWith11Bits,
                BaudRates = [250000, 500000],
                UseForInternalCombustionEngines = true,
                UseForElectricVehicles = false,
                DefaultBroadcastAddress = new CanAddress(CanIdSize.CanIdWith11Bits, 0x7E0),
                ConfirmVehicleConnectionByCheckingService01PidSupport = true,
                MaximumEcuDetectionCount = 0,
                OtherRequestsToConfirmVehicleConnection = [],
                AcceptedMessages =
                [
                    new AcceptedMessagesFilter(0x000, 0x000, CanIdSize.CanIdWith11Bits),
                    new AcceptedMessagesFilter(0x018DAF100, 0x018DAFF00, CanIdSize.CanIdWith11Bits),
                    new AcceptedMessagesFilter(0x03DC, 0x03DC, CanIdSize.CanIdWith11Bits),
                    new AcceptedMessagesFilter(0x07E0, 0x07E0, CanIdSize.CanIdWith11Bits),
                    new AcceptedMessagesFilter(0x07E8, 0x07EF, CanIdSize.CanIdWith11Bits),
                    new AcceptedMessagesFilter(0x07F8, 0x07F8, CanIdSize.CanIdWith11Bits),
                    new AcceptedMessagesFilter(0x07F9, 0x07F9, CanIdSize.CanIdWith11Bits),
                    new AcceptedMessagesFilter(0x07FA, 0x07FB, CanIdSize.CanIdWith11Bits),
                ],

            };
            // Same settings as the 11-bit preset except for 29-bit IDs, its own broadcast address,
            // its own name and its own eight accepted ranges.
            var iso15765Iso15765Configuration2 = new Iso15765AdvancedConfiguration {
                Enabled = true,
                Name = "29-bit CAN-Bus",
                CanIdSizeForConnection = CanIdSize.CanIdWith29Bits,
                BaudRates = [250000, 500000],
                UseForInternalCombustionEngines = true,
                UseForElectricVehicles = false,
                DefaultBroadcastAddress = new CanAddress(CanIdSize.CanIdWith29Bits, 0x18DB33F1),
                ConfirmVehicleConnectionByCheckingService01PidSupport = true,
                MaximumEcuDetectionCount = 0,
                OtherRequestsToConfirmVehicleConnection = [],
                AcceptedMessages =
                [
                    new AcceptedMessagesFilter(0x000, 0x000, CanIdSize.CanIdWith29Bits),
                    new AcceptedMessagesFilter(0x05EA0100, 0x05EAFF00, CanIdSize.CanIdWith29Bits),
                    new AcceptedMessagesFilter(0x05F70100, 0x05F7FF00, CanIdSize.CanIdWith29Bits),
                    new AcceptedMessagesFilter(0x05FC0100, 0x05FCFF00, CanIdSize.CanIdWith29Bits),
                    new AcceptedMessagesFilter(0x18570100, 0x1857FF00, CanIdSize.CanIdWith29Bits),
                    new AcceptedMessagesFilter(0x18570F10, 0x18570F10, CanIdSize.CanIdWith29Bits),
                    new AcceptedMessagesFilter(0x19640F10, 0x19640F10, CanIdSize.CanIdWith29Bits),
                    new AcceptedMessagesFilter(0x18DAF100, 0x18DAFF00, CanIdSize.CanIdWith29Bits),
                ],

            };
            // WWH-OBD preset on 11-bit IDs with MaximumEcuDetectionCount 1, one ECU detection
            // range given as hex strings, and three data identifiers, each typed through
            // WwhObdDidType and flagged SendToFirstDidSupportingEcu rather than
            // SendToAllDidSupportingEcus.
            var wwhObdIso15765Iso15765Configuration = new WwhObdIso15765AdvancedConfiguration {
                Enabled = true,
                Name = "11-bit CAN-Bus",
                CanIdSizeForConnection = CanIdSize.CanIdWith11Bits,
                BaudRates = [250000, 500000],
                UseForInternalCombustionEngines = true,
                UseForElectricVehicles = false,
                DefaultBroadcastAddress = new CanAddress(CanIdSize.CanIdWith11Bits, 0x7E0),
                MaximumEcuDetectionCount = 1,

                EcuDetectionRanges =
                [
                    new FlowControlFilterRange("07E8", "07EF", CanIdSize.CanIdWith11Bits),
                ],

                DataIdentifiers =
                [
                    new WwhObdDataIdentifier {
                        DataIdentifier = 0xE1,
                        SendToFirstDidSupportingEcu = true,
                        SendToAllDidSupportingEcus = false,
                        Type = WwhObdDidType.EngineSpeed,
                    },
                    new WwhObdDataIdentifier {
                        DataIdentifier = 0x130,
                        SendToFirstDidSupportingEcu = true,
                        SendToAllDidSupportingEcus = false,
                        Type = WwhObdDidType.RoadSpeed,
                    },
                    new WwhObdDataIdentifier {
                        DataIdentifier = 0x131,
                        SendToFirstDidSupportingEcu = true,
                        SendToAllDidSupportingEcus = false,
                        Type = WwhObdDidType.Vin,
                    },
                ],

            };
            // 29-bit counterpart with three detection ranges and the same three data identifiers;
            // each WwhObdDataIdentifier is a separate instance, so editing one preset's
            // identifiers leaves the other's alone.
            var wwhObdIso15765Iso15765Configuration2 = new WwhObdIso15765AdvancedConfiguration {
                Enabled = true,
                Name = "29-bit CAN-Bus",
                CanIdSizeForConnection = CanIdSize.CanIdWith29Bits,
                BaudRates = [250000, 500000],
                UseForInternalCombustionEngines = true,
                UseForElectricVehicles = false,
                DefaultBroadcastAddress = new CanAddress(CanIdSize.CanIdWith29Bits, 0x18DB33F1),
                MaximumEcuDetectionCount = 1,

                EcuDetectionRanges =
                [
                    new FlowControlFilterRange("18DAF110", "18DAF1FF", CanIdSize.CanIdWith29Bits),
                    new FlowControlFilterRange("18DAF1F0", "18DAF10E", CanIdSize.CanIdWith29Bits),
                    new FlowControlFilterRange("18DB33F0", "18DB330E", CanIdSize.CanIdWith29Bits),
                ],

                DataIdentifiers =
                [
                    new WwhObdDataIdentifier {
                        DataIdentifier = 0xE1,
                        SendToFirstDidSupportingEcu = true,
                        SendToAllDidSupportingEcus = false,
                        Type = WwhObdDidType.EngineSpeed,
                    },
                    new WwhObdDataIdentifier {
                        DataIdentifier = 0x130,
                        SendToFirstDidSupportingEcu = true,
                        SendToAllDidSupportingEcus = false,
                        Type = WwhObdDidType.RoadSpeed,
                    },
                    new WwhObdDataIdentifier {
                        DataIdentifier = 0x131,
                        SendToFirstDidSupportingEcu = true,
                        SendToAllDidSupportingEcus = false,
                        Type = WwhObdDidType.Vin,
                    },
                ],
            };


            // The ISO 15765 list holds the 11-bit entry first, while the WWH-OBD list below holds
            // the 29-bit entry first; the derived presets find entries by CanIdSize with First, so
            // they are unaffected, but code reading the lists by position sees different orders.
            configuration.Iso15765Configurations.Add(iso15765Iso15765Configuration);
            configuration.Iso15765Configurations.Add(iso15765Iso15765Configuration2);

            configuration.WwhObdIso15765Configurations.Add(wwhObdIso15765Iso15765Configuration2);
            configuration.WwhObdIso15765Configurations.Add(wwhObdIso15765Iso15765Configuration);

            return configuration;
        }

        /// <summary>
        /// Gets the example configuration.
        /// </summary>
        public static AdvancedConfiguration GetExampleConfiguration()
        {
            // Builds on a fresh standard configuration, so the edits below never touch another
            // caller's copy.
            var standardAdvancedConfiguration = GetStandardConfiguration();

            // First throws InvalidOperationException if no 11-bit entry exists; the standard
            // preset always has one. Only this entry is changed; the 29-bit and WWH-OBD entries
            // stay as in the standard preset.
            var iso15765_11Bit = standardAdvancedConfiguration.Iso15765Configurations
                .First(z => z.CanIdSizeForConnection == CanIdSize.CanIdWith11Bits);

            // Together with the next redirection this swaps two PIDs: a standard Service 1 request
            // for PID 0x1F is transmitted as PID 0x6, and one for PID 0x6 as PID 0x1F. Each
            // request gets its own DeepClone of the default broadcast address, so changing one
            // never moves the others or the default.
            var pidRedirection1 = new PidRequestRedirection {
                StandardPidRequest = new PidRequest {
                    Pid = 0x1F,
                    ServiceNumber = 0x1,
                },
                ActualTransmittedPidRequest = new PidRequestWithBroadcastAddress {
                    BroadcastAddress = iso15765_11Bit.DefaultBroadcastAddress.DeepClone(),
                    Pid = 0x6,
                    ServiceNumber = 0x1,
                }
            };
            var pidRedirection2 = new PidRequestRedirection {
                StandardPidRequest = new PidRequest {
                    Pid = 0x6,
                    ServiceNumber = 0x1,
                },
                ActualTransmittedPidRequest = new PidRequestWithBroadcastAddress {
                    BroadcastAddress = iso15765_11Bit.DefaultBroadcastAddress.DeepClone(),
                    Pid = 0x1F,
                    ServiceNumber = 0x1,
                }
            };
            // Assigns a new list, replacing any redirections the entry had.
            iso15765_11Bit.PidRedirections = [pidRedirection1, pidRedirection2];

            // The PID support check is switched off and replaced by the single custom request
            // below, Service 1 PID 0x20, sent on a cloned copy of the default broadcast address.
            iso15765_11Bit.ConfirmVehicleConnectionByCheckingService01PidSupport = false;

            iso15765_11Bit.OtherRequestsToConfirmVehicleConnection = new List<CustomConnectionConfirmationPidRequest> {
                new CustomConnectionConfirmationPidRequest {
                    BroadcastAddress = iso15765_11Bit.DefaultBroadcastAddress.DeepClone(),
                    Enabled = true,
                    Pid = 0x20,
                    ServiceNumber = 0x1,
                }
            };

            // The standard configuration object itself is returned, now holding the edited 11-bit
            // entry.
            return standardAdvancedConfiguration;
        }

        /// <summary>
        /// Gets the Mercedes configuration.
        /// </summary>
        public static AdvancedConfiguration GetMercedesConfiguration()
        {
            // Again derives from a fresh standard configuration; both ISO 15765 entries are looked
            // up by ID size, and each lookup throws if that size is missing.
            var advancedConfiguration = GetStandardConfiguration();

            // Only the name of the 11-bit entry changes; its filters and addresses stay those of
            // the standard preset.
            advancedConfiguration.Iso15765Configurations
                .First(z => z.CanIdSizeForConnection == CanIdSize.CanIdWith11Bits).Name = "EICAS";

            var iso15765_29Bit = advancedConfiguration.Iso15765Configurations
                .First(z => z.CanIdSizeForConnection == CanIdSize.CanIdWith29Bits);
            iso15765_29Bit.Name = "SCN CAN";

            // Two further 29-bit accepted ranges, appended after the standard eight, so the entry
            // ends with ten filters.
            var filter1 = new AcceptedMessagesFilter(0x05F10100, 0x05F1FF00, CanIdSize.CanIdWith29Bits);
            var filter2 = new AcceptedMessagesFilter(0x05F40100, 0x05F4FF00, CanIdSize.CanIdWith29Bits);

            iso15765_29Bit.AcceptedMessages.Add(filter1);
            iso15765_29Bit.AcceptedMessages.Add(filter2);

            return advancedConfiguration;
        }

        /// <summary>
        /// Gets the default NVH plug-in configuration.
        /// This is the Mercedes configuration, extended with copies of its ISO 15765 configurations that are used for electric vehicles.
        /// </summary>
        public static AdvancedConfiguration GetDefaultNvhPlugInConfiguration()
        {
            // Step order: build the renamed preset, clone it, then let the helper read the
            // original and append electric-vehicle copies to the clone. With the preset's two ISO
            // 15765 entries, the result has four ISO 15765 entries, two originals followed by two
            // copies, and the two WWH-OBD entries unchanged.
            var newConfiguration = GetMercedesConfiguration();
            // The clone is the object that gets extended, so newConfiguration stays as the
            // unchanged source the helper copies from.
            var destinationConfiguration = newConfiguration.DeepClone();
            AddEmptyFcfFiltersToCopyOfMercedesConfiguration(newConfiguration, destinationConfiguration);

            return destinationConfiguration;
        }

        /// <summary>
        /// Deserializes the specified advanced configuration from the JSON into a native AdvancedConfiguration object.
        /// </summary>
        /// <param name="value">The advanced configuration, in JSON format.</param>
        public static AdvancedConfiguration FromJson(string value)
        {
            // Throws JsonException on malformed JSON and ArgumentNullException on a null string;
            // the JSON literal null deserializes to null, handled below.
            var jsonSerializableAdvancedConfiguration = JsonSerializer.Deserialize<JsonSerializableAdvancedConfiguration>(value);
            var advancedConfiguration = new AdvancedConfiguration();
            // For JSON null the method returns an empty configuration instead of null, so callers
            // always get an instance.
            if (jsonSerializableAdvancedConfiguration != null)
            {
                SetPropertiesFromSerializableObject(jsonSerializableAdvancedConfiguration, advancedConfiguration);
            }
            return advancedConfiguration;
        }

        /// <summary>
        /// Reads the whole file as UTF-8, the encoding Save writes with, and parses it through
        /// FromJson; a missing path or other file error surfaces as the exceptions of
        /// File.ReadAllText.
        /// </summary>
        public static AdvancedConfiguration Load(string filename)
        {
            return FromJson(File.ReadAllText(filename, Encoding.UTF8));
        }

        #endregion

        /// <summary>
        /// Flattens the three lists into one list of single-baud-rate entries, ordered UDS first,
        /// then ISO 15765, then WWH-OBD. Example: the standard preset has two ISO 15765 and two
        /// WWH-OBD entries with two baud rates each and no UDS entries, giving eight entries.
        /// </summary>
        public List<Iso15765ConfigurationWithSingleBaudRate> GetIndividualIso15765ConfigurationsForEachSupportedBaudRate()
        {
            // The WWH-OBD expansion runs first here, yet its entries end up last in the
            // concatenation; evaluation order only decides which exception surfaces first on a
            // null list.
            var wwhObdConfigurationsEachWithSingleBaudRate = GetOneConfigurationPerBaudRate(WwhObdIso15765Configurations);
            var iso15765ConfigurationsEachWithSingleBaudRate = GetOneConfigurationPerBaudRate(Iso15765Configurations);

            return GetOneConfigurationPerBaudRate(UdsIso15765AdvancedConfigurations)
                .Concat(iso15765ConfigurationsEachWithSingleBaudRate)
                .Concat(wwhObdConfigurationsEachWithSingleBaudRate)
                .ToList();
        }

        #region Duplication methods

        /// <summary>
        /// Builds new lists whose elements are each element's own DeepClone, so adding, removing or
        /// editing entries in the clone leaves this instance unchanged. Throws if any of the three
        /// lists is null.
        /// </summary>
        public AdvancedConfiguration DeepClone()
        {
            var clonedAdvancedConfiguration = new AdvancedConfiguration();
            clonedAdvancedConfiguration.Iso15765Configurations = this.Iso15765Configurations.Select(z => z.DeepClone()).ToList();
            clonedAdvancedConfiguration.WwhObdIso15765Configurations = this.WwhObdIso15765Configurations.Select(z => z.DeepClone()).ToList();
            clonedAdvancedConfiguration.UdsIso15765AdvancedConfigurations = this.UdsIso15765AdvancedConfigurations.Select(z => z.DeepClone()).ToList();

            return clonedAdvancedConfiguration;
        }

        #endregion

        #region Serialization methods

        /// <summary>
        /// Produces a fresh JsonSerializableAdvancedConfiguration filled by CopyPropertyValuesTo;
        /// ToJson serializes this object rather than the instance itself.
        /// </summary>
        public JsonSerializableAdvancedConfiguration GetSerializableConfiguration()
        {
            var jsonSerializableConfiguration = new JsonSerializableAdvancedConfiguration();

            this.CopyPropertyValuesTo(jsonSerializableConfiguration);

            return jsonSerializableConfiguration;
        }

        /// <summary>
        /// Serializes with the shared options, so the text is indented and skips read-only members.
        /// </summary>
        public string ToJson()
        {
            var serializableConfiguration = GetSerializableConfiguration();

            var json = JsonSerializer.Serialize(serializableConfiguration, _jsonSerializerOptions);
            return json;
        }

        /// <summary>
        /// Overwrites the file if it exists, writing UTF-8 so that Load reads it back with the same
        /// encoding.
        /// </summary>
        public void Save(string filename)
        {
            var jsonString = ToJson();
            File.WriteAllText(filename, jsonString, Encoding.UTF8);
        }

        #endregion



        /// <summary>
        /// Replaces destination's ISO 15765 and WWH-OBD lists with new lists of JSON-serializable
        /// entries, one per entry of this instance, each built by the serializable type's
        /// constructor from the domain object.
        /// </summary>
        public void CopyPropertyValuesTo(JsonSerializableAdvancedConfiguration destination)
        {
            // Fully qualified because domain types with the same simple names are in scope through
            // the using directive; the JsonSerializable namespace holds the serializable
            // counterparts.
            destination.Iso15765Configurations = new List<Velbebex.Automotive.Configuration.Iso15765.JsonSerializable.Iso15765AdvancedConfiguration>();

            foreach (var iso15765Configuration in this.Iso15765Configurations)
            {
                var destinationIso15765Configuration = new Velbebex.Automotive.Configuration.Iso15765.JsonSerializable.Iso15765AdvancedConfiguration(iso15765Configuration);
                destination.Iso15765Configurations.Add(destinationIso15765Configuration);
            }

            destination.WwhObdIso15765Configurations = new List<Velbebex.Automotive.Configuration.Iso15765.JsonSerializable.WwhObdIso15765AdvancedConfiguration>();
            foreach (var iso15765Configuration in this.WwhObdIso15765Configurations)
            {
                var destinationIso15765Configuration = new Velbebex.Automotive.Configuration.Iso15765.JsonSerializable.WwhObdIso15765AdvancedConfiguration(iso15765Configuration);
                destination.WwhObdIso15765Configurations.Add(destinationIso15765Configuration);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Appends to destinationAdvancedConfiguration one electric-vehicle copy of each ISO 15765
        /// entry of the source. Each copy is renamed by ID size, switched from combustion-engine to
        /// electric-vehicle use, given the broadcast address for its ID size and two extra accepted
        /// ranges, and limited to 250000 baud. Existing entries of destination stay in place, so
        /// the copies follow them.
        /// </summary>
        private static void AddEmptyFcfFiltersToCopyOfMercedesConfiguration(AdvancedConfiguration mercedesAdvancedConfiguration, AdvancedConfiguration destinationAdvancedConfiguration)
        {
            // Only the 11-bit address has a named constant; the 29-bit one is written inline
            // below.
            const int standardIso15765BroadcastAddress = 0x7E0;

            // The loop walks a cloned list, not destination's, so even if both arguments were the
            // same object, no list would be appended to while it is being enumerated, which throws
            // InvalidOperationException.
            var clonedAdvancedConfiguration = mercedesAdvancedConfiguration.DeepClone();
            foreach (var mercedesIso15765Configuration in clonedAdvancedConfiguration.Iso15765Configurations)
            {
                // Each copy is its own clone, so appending filters and changing baud rates below
                // never alters the entries the loop reads.
                var destinationCanConfiguration = mercedesIso15765Configuration.DeepClone();

                // 11-bit copies become "ISO 15765 CAN-Bus"; every other ID size becomes "ISO 15765
                // Extended".
                destinationCanConfiguration.Name = destinationCanConfiguration.CanIdSizeForConnection == CanIdSize.CanIdWith11Bits ? "ISO 15765 CAN-Bus" : "ISO 15765 Extended";
                
                destinationCanConfiguration.UseForElectricVehicles = true;
                destinationCanConfiguration.UseForInternalCombustionEngines = false;

                // Replaces the inherited address: 11-bit copies get 0x7E0 from the constant, all
                // others 0x18DB33F1.
                destinationCanConfiguration.DefaultBroadcastAddress =
                        new CanAddress(
                            mercedesIso15765Configuration.CanIdSizeForConnection,
                            destinationCanConfiguration.CanIdSizeForConnection == CanIdSize.CanIdWith11Bits
                                ? standardIso15765BroadcastAddress
                                : 0x18DB33F1
                        );

                // Branches on ID size; in the default plug-in case the 11-bit copy ends with its
                // inherited eight filters plus two, ten in all, and the 29-bit copy with its
                // inherited ten plus two, twelve.
                if (mercedesIso15765Configuration.CanIdSizeForConnection == CanIdSize.CanIdWith11Bits)
                {
                    var broadcastResponses = new AcceptedMessagesFilter(
                        0x7E8,
                        0x7EF,
                        CanIdSize.CanIdWith11Bits
                    );
                    var normalResponses = new AcceptedMessagesFilter(
                        0x7E0,
                        0x7E7,
                        CanIdSize.CanIdWith11Bits
                    );

                    destinationCanConfiguration.AcceptedMessages.Add(broadcastResponses);
                    destinationCanConfiguration.AcceptedMessages.Add(normalResponses);
                }
                else
                {
                    var broadcastResponses = new AcceptedMessagesFilter(
                        0x18DAF110,
                        0x18DAF1FF,
                        CanIdSize.CanIdWith29Bits
                    );
                    var normalResponses = new AcceptedMessagesFilter(
                        0x18DAF1F0,
                        0x18DAF10E,
                        CanIdSize.CanIdWith29Bits
                    );

                    destinationCanConfiguration.AcceptedMessages.Add(broadcastResponses);
                    destinationCanConfiguration.AcceptedMessages.Add(normalResponses);
                }

                // A new one-element list replaces the inherited [250000, 500000], so the baud-rate
                // expansion yields one entry per copy instead of two.
                destinationCanConfiguration.BaudRates = [250000];

                // Added only after all edits, so the copy joins destination's list complete and
                // behind the existing entries.
                destinationAdvancedConfiguration.Iso15765Configurations.Add(destinationCanConfiguration);
            }
        }

        #endregion

    }
}
