using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Velbebex.Automotive.Configuration.Iso15765;
using Velbebex.Automotive.OBD.J2534.UnifiedDiagnosticServices;
using Velbebex.Collections.Generic;
using Velbebex.Numerics;
using Velbebex.VehicleCommunications;
using Velbebex.Automotive.OBD.J2534.WwhObd;
using Velbebex.Automotive.VehicleTypeDefinitions.General;
using Velbebex.Automotive.VehicleTypeDefinitions.PassThru;
using Velbebex.Common;
using Velbebex.Automotive.Configuration;
using AcceptedMessagesFilter = Velbebex.Automotive.Configuration.Iso15765.AcceptedMessagesFilter;

namespace Velbebex.Automotive.OBD.J2534.Protocols
{
    /// <summary>
    /// Base class for ISO 15765 J2534 protocols. It creates request messages and starts the protocol connections.
    /// </summary>
    public abstract partial class Iso15765Base : J2534Protocol
    {
        /// <summary>Index of the configuration to use for the next connection.</summary>
        static int lastConfigurationIndexForNextConnectionStatic = 0;
        /// <summary>
        /// Read on every message build, so replacing it through Configuration changes later
        /// requests too.
        /// </summary>
        Iso15765ConfigurationBase configuration;

        /// <summary>
        /// Initiates a new instance.
        /// </summary>
        protected Iso15765Base(IPassThruApi api, uint channelId, J2534MessageSendingThrottle messageSendingThrottle, Iso15765ConfigurationBase configuration)
            : base(api, channelId, messageSendingThrottle)
        {
            this.configuration = configuration;
        }
        /// <inheritdoc />
        public override ObdiiProtocol ObdiiProtocol => ObdiiProtocol.ISO15765;

        /// <inheritdoc />
        protected override uint ProtocolId => (uint)J2534ProtocolId.Iso15765;
        /// <summary>
        /// The ISO 15765 configuration of this protocol instance.
        /// </summary>
        protected Iso15765ConfigurationBase Configuration
        {
            get => configuration;
            // The configuration can be swapped after construction; CreatePassThruMessage picks up
            // the new CanIdSizeForConnection on its next call.
            set => configuration = value;
        }

        /// <summary>
        /// Creates an instance of the <see cref="Iso15765Base" /> <see cref="J2534Protocol" /> implementation AND starts
        /// the required message filters.
        /// </summary>
        /// <param name="passThruApi">The J2534 interface DLL instance.</param>
        /// <param name="channelId">The J2534 channel ID.</param>
        /// <param name="iso15765AdvancedConfiguration">The <see cref="Iso15765AdvancedConfiguration" /> instance to use.</param>
        public static Iso15765ProtocolConnection CreateIso15765ProtocolConnectionInstanceAndStartFilters(
            IPassThruApi passThruApi, uint channelId, Iso15765AdvancedConfiguration iso15765AdvancedConfiguration,
            bool electricVehicleTachInputSelected,
            J2534MessageSendingThrottle messageSendingThrottle)
        {
            // Stays null unless a connection was built, which is what tells the finally block to
            // dispose the protocol.
            Iso15765ProtocolConnection result = null;

            // Constructed outside the try, so if the constructor throws there is nothing to
            // dispose.
            var protocol = new GeneralIso15765(passThruApi, channelId, iso15765AdvancedConfiguration, messageSendingThrottle);
            try
            {
                // A filter start failure comes back as an error code, not an exception, and is
                // stored in the connection for the caller to inspect.
                var error = protocol.StartAcceptedFilters();
                result = new Iso15765ProtocolConnection(protocol, error, iso15765AdvancedConfiguration);
            }
            catch (VehicleMessagingException exc)
            {
                // A VehicleMessagingException is swallowed: the protocol is disposed in finally
                // and the method returns null.
                VciCommunicationHandler.TraceException(nameof(CreateIso15765ProtocolConnectionInstanceAndStartFilters), exc);

            }
            catch (Exception exc)
            {
                // Any other exception is rethrown, still after the finally block has disposed the
                // protocol.
                VciCommunicationHandler.TraceException(nameof(CreateIso15765ProtocolConnectionInstanceAndStartFilters), exc);
                //final so it needs to be handled by the ultimate consumer
                throw;
            }
            finally
            {
                //if the connection is good, the consumer object will be responsible for disposing of the protocol
                if (result == null)
                    protocol.Dispose();
            }
            return result;
        }
        /// <summary>
        /// Indicates the last configuration failed, so the merged collection needs to be rotated to ensure the next connection uses another configuration.
        /// </summary>
        public static void LastConfigurationFailed()
        {
            // No upper bound here; CreateMergedConfigurationCollectionWithBaudRateRevolvingTopItem
            // brings the index back into range with a modulo.
            lastConfigurationIndexForNextConnectionStatic++;
        }
        /// <summary>
        /// Indicates whether an equivalent filter is already running on the currently-active J2534 protocol instance.
        /// </summary>
        public bool EquivalentFilterAlreadyActive(AcceptedMessagesFilter filter)
            => GetActiveFilterId(filter).HasValue;

        /// <summary>
        /// If an equivalent filter is active, returns the filter ID; otherwise returns <see langword="null"/>.
        /// </summary>
        public uint? GetActiveFilterId(AcceptedMessagesFilter filter)
        {
            // The first equivalent filter wins, and filters without parameters can never match.
            foreach (var activeFilter in ActiveMessageFilters)
            {
                if (activeFilter.FilterParameters is null)
                    continue;

                if (activeFilter.FilterParameters.IsEquivalentTo(filter))
                    return activeFilter.FilterId;
            }

            // Also returned when no filters are active.
            return null;
        }
        /// <summary>
        /// Creates a UDS ReadDataByIdentifier request message addressed to the default broadcast address of the configuration.
        /// </summary>
        /// <param name="dataIdentifier">The data identifier (DID) to read.</param>
        /// <param name="bytesToAppendToRequestMessage">Optional bytes appended after the request.</param>
        public PassThruMessage CreateUdsReadDataByIdentifierBroadcastRequest(int dataIdentifier, byte[] bytesToAppendToRequestMessage = null)
        {
            var destinationCanId = Configuration.DefaultBroadcastAddress;
            return CreateUdsReadDataByIdentifierRequest(destinationCanId, dataIdentifier, bytesToAppendToRequestMessage);
        }
        /// <summary>
        /// Creates a UDS ReadDataByIdentifier request message with protocol-specific configuration, such as
        /// the protocol ID, TX flags, and CAN Id bit size media.
        /// </summary>
        /// <param name="destinationCanId">
        /// The CAN Id the request is sent to. Its 4 address bytes lead the message data and its size selects the TX flags.</param>
        /// <param name="dataIdentifier">The data identifier (DID) to read.</param>
        /// <param name="bytesToAppendToRequestMessage">Optional bytes appended after the request.</param>
        public PassThruMessage CreateUdsReadDataByIdentifierRequest(CanAddress destinationCanId, int dataIdentifier, byte[] bytesToAppendToRequestMessage = null)
        {
            // Negative DIDs are rejected here and values above 0xFFFF below, so the ushort cast
            // never truncates.
            ArgumentOutOfRangeException.ThrowIfLessThan(dataIdentifier, 0);
            byte[] data;
            PassThruMessage result = default;

            {
                ArgumentOutOfRangeException.ThrowIfGreaterThan(dataIdentifier, ushort.MaxValue);
                // ReadDataByIdentifier request: 0x22, then the DID high and low bytes; DID 0xF190
                // gives 22 F1 90.
                byte[] diagnosticServiceRequestBytes =
                [
                    (byte)0x22,
                    ((ushort)dataIdentifier).HighByte(),
                    ((ushort)dataIdentifier).LowByte()
                ];

                // Always 4 bytes, big-endian, even for 11-bit IDs: 0x7DF becomes 00 00 07 DF.
                var destinationCanIdBytes = AddressToByteArray((uint)destinationCanId.Address);
                byte[][] sduEndBytes =
                [
                    diagnosticServiceRequestBytes,
                    bytesToAppendToRequestMessage
                ];

                // Resulting layout: 4 CAN ID bytes, 0x22, DID high, DID low, then any appended
                // bytes.
                data = Velbebex.Collections.Generic.ArrayExtensions.Append(destinationCanIdBytes, sduEndBytes);
            }

            {
                // TX flags follow the destination's ID size, not the configuration's default size.
                result = CreatePassThruMessage(destinationCanId.IdSize);
                result.Data = data;
            }

            return result;
        }
        /// <summary>
        /// Writes the specified UInt32 value to a 4-length byte array, big-endian.
        /// </summary>
        /// <param name="address">The CAN ID address in UInt32 format.</param>
        protected static byte[] AddressToByteArray(uint address)
        {
            var signalByteValues = new byte[4];
            // 0x18DB33F1 is written as 18 DB 33 F1.
            BinaryPrimitives.WriteUInt32BigEndian(signalByteValues, address);

            return signalByteValues;
        }
        /// <summary>
        /// Gets the VIN or PIN from a response message.
        /// </summary>
        /// <param name="responseMessage">The J2534 message containing the VIN or PIN response data.</param>
        protected static string GetVinOrPinFromResponseMessage(PassThruMessage responseMessage, string acquisitionMethod, int expectedDid, int maxVinBytesToRead)
        {
            return GetVinOrPinFromResponseMessages(new[] { responseMessage }, acquisitionMethod, expectedDid, maxVinBytesToRead);
        }
        /// <summary>
        /// Gets the VIN or PIN from the first response message that answers the expected data identifier.
        /// </summary>
        /// <param name="responseMessages">The J2534 messages containing the VIN or PIN response data.</param>
        protected static string GetVinOrPinFromResponseMessages(PassThruMessage[] responseMessages, string acquisitionMethod, int expectedDid, int maxVinBytesToRead)
        {
            string result = null;
            Tracer.WriteInfo("Reading " + acquisitionMethod + " from the response messages...");
            // The expected positive response is 0x62, the request SID 0x22 plus 0x40, followed by
            // the DID; DID 0xF190 expects 62 F1 90.
            var expectedDidLowByte = (byte)(expectedDid & 0xFF);
            var expectedDidHighByte = (byte)((expectedDid >> 8) & 0xFF);
            var expectedDataIdentifierBytes = new byte[] { 0x62, expectedDidHighByte, expectedDidLowByte };
            // 4 CAN ID bytes plus the 3 response header bytes, so the payload starts at index 7.
            var expectedMessageParameterIndex = expectedDataIdentifierBytes.Length + 4; //for the CAN ID bytes
            for (var responseMessageIndex = 0; responseMessageIndex < responseMessages.Length; responseMessageIndex++)
            {
                var responseMessage = responseMessages[responseMessageIndex];
                {
                    var dataWithoutPadding = responseMessage.GetDataWithoutPadding();
                    // Messages shorter than 7 bytes are skipped; a message of exactly 7 bytes
                    // matches but yields an empty string.
                    if (dataWithoutPadding.Length < expectedMessageParameterIndex)
                    {
                        continue;
                    }

                    {
                        // Bytes 4 to 6 must match the SID and DID exactly, so responses for other
                        // DIDs and negative responses are skipped.
                        if ((dataWithoutPadding[4] != expectedDataIdentifierBytes[0])
                            || (dataWithoutPadding[5] != expectedDataIdentifierBytes[1])
                            || (dataWithoutPadding[6] != expectedDataIdentifierBytes[2]))
                        {
                            continue;
                        }

                        var acquisitionMethodValue = new StringBuilder(dataWithoutPadding.Length - expectedMessageParameterIndex);
                        var allCharactersValid = true;
                        // Reads at most maxVinBytesToRead payload bytes; with 17 that is indices 7
                        // to 23. Zero or a negative limit reads nothing.
                        for (var messageParameterIndex = expectedMessageParameterIndex;
                             messageParameterIndex < Math.Min(expectedMessageParameterIndex + maxVinBytesToRead, dataWithoutPadding.Length);
                             messageParameterIndex++)
                        {
                            var signalByteValue = dataWithoutPadding[messageParameterIndex];
                            // Bytes outside 0x30 to 0x7A are dropped rather than replaced, so the
                            // result can be shorter than the bytes read and is still returned.
                            var isValidCharacter = signalByteValue >= 0x30 && signalByteValue <= 0x7A;
                            if (isValidCharacter)
                                acquisitionMethodValue.Append((char)signalByteValue);

                            allCharactersValid &= isValidCharacter;
                        }
                        if (!allCharactersValid)
                            Tracer.WriteInfo("The response contains characters outside the expected range.");
                        result = acquisitionMethodValue.ToString();
                        Tracer.WriteInfo("Retrieved " + acquisitionMethod + " value: " + result);
                        // Only the first matching message is used; null is returned when none
                        // matches.
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Creates an instance of the <see cref="PassThruMessage" /> class with the <see cref="CanIdSize" />-specific
        /// <see cref="PassThruMessage.TxFlags" />, global <see cref="J2534Protocol.ProtocolId" />, etc.
        /// </summary>
        /// <param name="canIdSize">The <see cref="CanIdSize" /> with which to create the instance.</param>
        protected PassThruMessage CreatePassThruMessage(CanIdSize? canIdSize = null)
        {
            // When no size is given, the configuration's connection size is used.
            canIdSize ??= Configuration.CanIdSizeForConnection;
            PassThruMessage message = default;
            bool is29BitCanAddress = default;
            {
                message = new PassThruMessage(this.ProtocolId);
                // Padding is always requested, whatever the ID size.
                message.TxFlags = TxFlags.ISO15765_FRAME_PAD;
                // Any size other than the enum's default value is treated as 29-bit and sets
                // CAN_29BIT_ID.
                is29BitCanAddress = canIdSize != default(CanIdSize);
                message.TxFlags |= is29BitCanAddress ? TxFlags.CAN_29BIT_ID : default(TxFlags);
            }
            return message;
        }

        /// <summary>
        /// Falls back to AdvancedConfiguration.EmptyConfiguration when the connection is not a
        /// PassThruConnection or converts to null.
        /// </summary>
        static AdvancedConfiguration GetVehicleSpecificConfiguration(Connection connection)
        {
            AdvancedConfiguration result = null;
            {
                Tracer.WriteInfo("Attempting to add " + connection.Name + " vehicle-specific configuration...");
                result = AdvancedConfiguration.EmptyConfiguration;

                PassThruConnection passThruConnection = connection as PassThruConnection;
                if (passThruConnection is not null)
                {
                    var vehicleSpecificConfiguration = passThruConnection.ConvertToAdvancedConfiguration();
                    if (vehicleSpecificConfiguration is not null)
                    {
                        result = vehicleSpecificConfiguration;
                    }
                    else
                    {
                        Tracer.WriteInfo("Vehicle-specific configuration no found.");
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// The first type check that matches decides the connection kind; any other configuration
        /// type yields null.
        /// </summary>
        static J2534VciProtocolConnection CreateVehicleSpecificProtocolConnection(IPassThruApi passThruApi, bool electricVehicleTachInputSelected,
            J2534MessageSendingThrottle messageSendingThrottle,
            Iso15765ConfigurationBase diagnosticServerConfigurationInstance, uint channelId)
        {
            PassThruError errorFromProtocolInstanceStartingMessageFilters = default;
            J2534VciProtocolConnection passThruConnection = default;
            {
                Iso15765AdvancedConfiguration iso15765ConfigurationToUseForNextConnection = diagnosticServerConfigurationInstance as Iso15765AdvancedConfiguration;
                if (iso15765ConfigurationToUseForNextConnection is not null)
                {
                    // Can be null when filter start raised a VehicleMessagingException.
                    return CreateIso15765ProtocolConnectionInstanceAndStartFilters(passThruApi,
                        channelId, iso15765ConfigurationToUseForNextConnection, electricVehicleTachInputSelected,
                        messageSendingThrottle);
                }
                WwhObdIso15765AdvancedConfiguration wwhObdConfiguration = diagnosticServerConfigurationInstance as WwhObdIso15765AdvancedConfiguration;
                if (wwhObdConfiguration is not null)
                {
                    // No filters are started here, so the connection always reports
                    // STATUS_NOERROR.
                    return new WwhAdvancedIso15765Connection(
                        new WwhObdSession(passThruApi, channelId, wwhObdConfiguration, messageSendingThrottle),
                        PassThruError.STATUS_NOERROR, wwhObdConfiguration);
                }
                UdsIso15765AdvancedConfiguration udsConfiguration = diagnosticServerConfigurationInstance as UdsIso15765AdvancedConfiguration;
                if (udsConfiguration is not null)
                {
                    UdsIso15765 protocolInstance = null;
                    try
                    {
                        protocolInstance = new UdsIso15765(passThruApi, channelId,
                            udsConfiguration, messageSendingThrottle
                        );
                        // As with the general protocol, a filter start failure is kept as an error
                        // code in the connection rather than thrown.
                        errorFromProtocolInstanceStartingMessageFilters = protocolInstance.StartFilters();
                        passThruConnection = new UdsIso15765Connection(
                            protocolInstance, errorFromProtocolInstanceStartingMessageFilters, udsConfiguration);
                    }
                    catch (Exception exc)
                    {
                        // On failure the instance is disposed before rethrowing; on success the
                        // connection owns it.
                        VciCommunicationHandler.TraceException(
                            nameof(CreateVehicleSpecificProtocolConnection), exc);
                        if (protocolInstance is not null)
                            protocolInstance.Dispose();
                        //final so it needs to be handled by the ultimate consumer
                        throw;
                    }
                    return passThruConnection;
                }
            }
            return default;
        }
        /// <summary>
        /// Creates the collection of single-baud-rate configurations to try and keeps the index of the next configuration within its bounds.
        /// </summary>
        /// <param name="vciCommunicationContext">The VCI communication context.</param>
        /// <param name="diagnosticServerConfigurationInstance">The diagnostic server configuration instance.</param>
        /// <param name="connection">The vehicle connection whose specific configuration replaces the given one, if any.</param>
        static List<Iso15765ConfigurationWithSingleBaudRate> CreateMergedConfigurationCollectionWithBaudRateRevolvingTopItem(
            AdvancedConfiguration diagnosticServerConfigurationInstance, VciAndProtocol vciCommunicationContext, Connection connection)
        {
            // A given connection replaces the passed configuration entirely, even when it only
            // yields the empty configuration.
            if (connection is not null)
            {
                diagnosticServerConfigurationInstance = GetVehicleSpecificConfiguration(connection);
            }
            List<Iso15765ConfigurationWithSingleBaudRate> result = diagnosticServerConfigurationInstance.GetIndividualIso15765ConfigurationsForEachSupportedBaudRate();
            {
                if (vciCommunicationContext is not null)
                {
                    // The protocol filter applies only without a connection, so vehicle-specific
                    // configurations are never narrowed by protocol.
                    if (!(connection is not null))
                    {
                        result = FilterConfigurationCollectionWithProtocolOfCommunication(result, vciCommunicationContext.Protocol);
                    }
                }

                // Keeps the rotating index valid for this collection: an empty list resets it to
                // 0, and index 5 with 3 entries becomes 2.
                if (result.Count == 0)
                {
                    lastConfigurationIndexForNextConnectionStatic = 0;
                }
                else
                {
                    lastConfigurationIndexForNextConnectionStatic %= result.Count;
                }
            }
            return result;
        }

        static List<Iso15765ConfigurationWithSingleBaudRate> FilterConfigurationCollectionWithProtocolOfCommunication(List<Iso15765ConfigurationWithSingleBaudRate> configurationCollection, string protocolOfCommunication)
        {
            // Exact, case-sensitive string comparison of the profile key.
            var result = configurationCollection.Where(c
                => c.Configuration.ProfileKey == protocolOfCommunication)
                .ToList();
            return result;
        }
    }
}
