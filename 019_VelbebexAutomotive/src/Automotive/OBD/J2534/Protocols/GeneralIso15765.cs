/*
 * Drives a J2534 ISO 15765 channel in three ways. It broadcasts VIN and PIN read requests and
 * reads responses until one parses. It builds six-byte PID request messages, with optional
 * redirection. It starts the configured receive filters. The advanced configuration given to the
 * constructor goes to the base class and is also kept here, where its accepted-message filters and
 * PID redirections are read. A PID request flows through CreatePidRequestConfiguration, which
 * resolves the broadcast address, lets BuildIso15765Message swap in a redirected service, PID and
 * address, and packs the message with a FrameInfo recording both the requested and the transmitted
 * pair; ExtractPayload reverses that layout by skipping the four address bytes.
 */
using Velbebex.Automotive.Configuration.Iso15765;
using Velbebex.Common;
using Velbebex.VehicleCommunications;
using System;
using System.Linq;

namespace Velbebex.Automotive.OBD.J2534.Protocols
{
    /// <summary>
    /// A generalization of the CAN protocol.
    /// </summary>
    public class GeneralIso15765 : Iso15765Base
    {
        #region Fields
        /// <summary>
        /// Same object passed to the base constructor; kept here because StartAcceptedFilters and
        /// GetPidRequestRedirection read its AcceptedMessages and PidRedirections.
        /// </summary>
        private readonly Iso15765AdvancedConfiguration configuration;
        #endregion
        #region Constructors
        internal GeneralIso15765(IPassThruApi api, uint channelId, Iso15765AdvancedConfiguration configuration, J2534MessageSendingThrottle throttle)
            : base(api, channelId, throttle, configuration)
        {
            this.configuration = configuration;
        }
        #endregion
        #region Methods
        /// <summary>
        /// Acquires the VIN from the ECU(s).
        /// </summary>
        public override string AcquireVin()
        {
            var requestMessage = new PassThruMessage();
            string vin = null;
            try
            {
                Tracer.WriteInfo("Acquiring the VIN from the ECU(s) via 0x09 UDS mode.");
                Tracer.WriteInfo("Acquiring VIN request.");
                requestMessage = CreateVinRequest(UdsEcuIdentifiers.Vin);
                // The loop below pulls one message per pass; a message from which no VIN can be
                // parsed just leads to another read, so unrelated responses are skipped rather
                // than ending the search.
                J2534MessageReader messageReader = SendMessage(requestMessage, ReadAllAvailableMessages, ReadAllAvailableMessages);
                do
                {
                    var responseMessage = messageReader?.ReadMessage();
                    // A null read, or a null reader, ends the loop with vin still null, so the
                    // method returns null even if earlier messages were read but did not yield a
                    // VIN.
                    if (responseMessage == null)
                    {
                        Tracer.WriteInfo($"VIN response could not be read on first iteration at a maximum reading time of {messageReader?.MaximumReadingTimeInMilliseconds}.");
                        break;
                    }

                    vin = GetVinOrPinFromResponseMessage(responseMessage.Value, "0 VIN", UdsEcuIdentifiers.Vin, 17);
                }
                while (vin is null);
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so a caller sees any failure solely as a null
                // return.
                Tracer.WriteInfo($"FAILED to acquire the VIN: {ex.Message}");
            }

            return vin;
        }

        #region Check Code
        /// <summary>
        /// Acquires the PIN from the ECU(s).
        /// </summary>
        public override string AcquireCnhiPinViaUds()
        {
            var requestMessage = new PassThruMessage();
            string pin = null;
            try
            {
                Tracer.WriteInfo("Acquiring the PIN from the ECU(s) via 0x22 UDS mode.");
                // Same send-and-read loop as AcquireVin, differing only in the request built and
                // the identifier and label passed to the parser.
                requestMessage = CreateUdsPinRequest();
                Tracer.WriteInfo("Transmitting the PIN request.");
                J2534MessageReader messageReader = SendMessage(requestMessage, ReadAllAvailableMessages, ReadAllAvailableMessages);
                do
                {
                    var responseMessage = messageReader?.ReadMessage();
                    if (responseMessage == null)
                    {
                        Tracer.WriteInfo($"PIN response could not be read on first iteration at a maximum reading time of {messageReader?.MaximumReadingTimeInMilliseconds}.");
                        break;
                    }

                    pin = GetVinOrPinFromResponseMessage(responseMessage.Value, "0 PIN", UdsEcuIdentifiers.Pin, 17);
                }
                while (pin is null);
            }
            catch (Exception ex)
            {
                Tracer.WriteInfo($"FAILED to acquire the PIN: {ex.Message}");
            }

            return pin;
        }

        /// <inheritdoc />
        public override string AcquireCnhiPinViaKwp2000()
        {
            var requestMessage = new PassThruMessage();
            string pin = null;
            try
            {
                Tracer.WriteInfo("Acquiring the PIN from the ECU(s) via 0x1A KWP2000 mode.");
                // Differs from the UDS PIN request only by the two extra data bytes
                // CreateKwp2000PinRequest hands to the shared broadcast builder; responses are
                // parsed exactly as in AcquireCnhiPinViaUds.
                requestMessage = CreateKwp2000PinRequest();
                Tracer.WriteInfo("Transmitting the XPIN request.");
                J2534MessageReader messageReader = SendMessage(requestMessage, ReadAllAvailableMessages, ReadAllAvailableMessages);
                do
                {
                    var responseMessage = messageReader?.ReadMessage();
                    if (responseMessage == null)
                    {
                        Tracer.WriteInfo($"PIN response could not be read on first iteration at a maximum reading time of {messageReader?.MaximumReadingTimeInMilliseconds}.");
                        break;
                    }

                    pin = GetVinOrPinFromResponseMessage(responseMessage.Value, "0 PIN", UdsEcuIdentifiers.Pin, 17);
                }
                while (pin is null);
            }
            catch (Exception ex)
            {
                Tracer.WriteInfo($"FAILED to acquire the PIN: {ex.Message}");
            }

            return pin;
        }
        #endregion

        /// <inheritdoc />
        internal override PassThruMessage? CreatePidRequestMessage(byte serviceNumber, byte pid, bool applyRedirections)
        {
            PassThruEnvelope builtRequestMessage = CreatePidRequestConfiguration(serviceNumber, pid, applyRedirections, null);
            if (builtRequestMessage == null)
            {
                return null;
            }

            return builtRequestMessage.GetMessage();
        }

        /// <inheritdoc />
        internal override PassThruEnvelope CreatePidRequestConfiguration(byte serviceNumber, byte pid, bool applyRedirections, CanAddress? broadcastAddressToUse = null)
        {
            // Fills in the default only when the caller gave no address; a redirection found next
            // may still replace it.
            broadcastAddressToUse ??= Configuration.DefaultBroadcastAddress;
            // Because of the ref arguments, after this call serviceNumber, pid and
            // broadcastAddressToUse hold the values actually transmitted, which can differ from
            // those requested.
            FrameInfo frameInfo = BuildIso15765Message(ref serviceNumber, ref pid, ref broadcastAddressToUse, applyRedirections);
            byte[] addressBytes = AddressToByteArray((uint)broadcastAddressToUse.Address);
            // Layout is four address bytes, then service, then PID. For example, service 0x01 and
            // PID 0x0C with no redirection give [a0, a1, a2, a3, 0x01, 0x0C], where a0..a3 are the
            // first four bytes AddressToByteArray returns.
            byte[] data = new byte[6];
            Array.Copy(addressBytes, data, 4);
            data[4] = serviceNumber;
            data[5] = pid;
            // The ID size follows the address in use, so a redirected address can change it.
            PassThruMessage requestMessage = CreatePassThruMessage(broadcastAddressToUse.IdSize);
            requestMessage.Data = data;
            return new PassThruEnvelope(requestMessage, frameInfo);
        }

        /// <inheritdoc />
        internal override byte[] ExtractPayload(PassThruMessage requestMessage)
        {
            var extraData = new System.Collections.Generic.List<byte>();
            // Starts at index 4 to skip the address header that CreatePidRequestConfiguration
            // writes. With that six-byte layout and an ExtraDataIndex of 6 the result is [service,
            // pid]; an ExtraDataIndex of 4 or less yields an empty array.
            for (int i = 4; i < requestMessage.ExtraDataIndex; ++i)
            {
                extraData.Add(requestMessage.Data[i]);
            }

            return extraData.ToArray();
        }

        /// <summary>
        /// Starts each configured accepted-message filter in list order and returns the first error
        /// other than ERR_DEVICE_IN_USE, leaving later filters unattempted; an empty list returns
        /// STATUS_NOERROR.
        /// </summary>
        internal PassThruError StartAcceptedFilters()
        {
            foreach (AcceptedMessagesFilter filter in configuration.AcceptedMessages)
            {
                var startFilterResult = StartFilter(filter);
                // A null result from StartFilter counts the same as success.
                if (startFilterResult is null or PassThruError.STATUS_NOERROR)
                {
                    continue;
                }

                // A filter reported as already in use is logged and skipped instead of failing the
                // whole start.
                if (startFilterResult is PassThruError.ERR_DEVICE_IN_USE)
                {
                    Tracer.WriteWarning($"The request address {filter.FlowControlAddress:X}, response address {filter.AcceptedResponseAddress:X} filter with the ID 0 was already set. Not failing due to potential issues prompted by failing, but others may occur.");
                    continue;
                }

                return startFilterResult.Value;
            }

            return PassThruError.STATUS_NOERROR;
        }

        /// <summary>
        /// Decides whether the requested service/PID pair is redirected and, if so, rewrites the
        /// ref arguments to the transmitted pair and address. The returned FrameInfo carries a
        /// redirected flag, the requested pair and the transmitted pair; without a redirection both
        /// pairs are the requested one.
        /// </summary>
        private FrameInfo BuildIso15765Message(ref byte serviceNumber, ref byte pid, ref CanAddress? broadcastAddressToUse, bool applyRedirections)
        {
            FrameInfo result;
            // Captured before any ref argument is overwritten, so FrameInfo keeps the originally
            // requested pair.
            var requestServiceNumberToPid = new IndexRange(serviceNumber, pid);
            // The lookup is skipped entirely when applyRedirections is false.
            PidRequestRedirection? redirection = applyRedirections ? GetPidRequestRedirection(serviceNumber, pid) : null;
            if (redirection != null)
            {
                PidRequestWithBroadcastAddress actualPidRequest = redirection.ActualTransmittedPidRequest;
                var request = new IndexRange(actualPidRequest.ServiceNumber, actualPidRequest.Pid);
                pid = (byte)actualPidRequest.Pid;
                // Replaces whatever address the caller resolved, including the default filled in
                // by CreatePidRequestConfiguration.
                broadcastAddressToUse = actualPidRequest.BroadcastAddress;
                result = new FrameInfo(true, requestServiceNumberToPid, request);
                serviceNumber = (byte)actualPidRequest.ServiceNumber;
            }
            else
            {
                result = new FrameInfo(false, requestServiceNumberToPid, requestServiceNumberToPid);
            }

            return result;
        }

        /// <summary>
        /// Calls the shared UDS read-by-identifier broadcast builder with no extra data; AcquireVin
        /// passes UdsEcuIdentifiers.Vin explicitly, so the default applies only to callers that
        /// omit the argument.
        /// </summary>
        private PassThruMessage CreateVinRequest(int ecuIdentifier = 0xF190)
        {
            return CreateUdsReadDataByIdentifierBroadcastRequest(ecuIdentifier, null);
        }

        private PassThruMessage CreateUdsPinRequest()
        {
            return CreateUdsReadDataByIdentifierBroadcastRequest(UdsEcuIdentifiers.Pin, null);
        }

        private PassThruMessage CreateKwp2000PinRequest()
        {
            byte[] data = new byte[2] {0x1, 0x1};
            return CreateUdsReadDataByIdentifierBroadcastRequest(UdsEcuIdentifiers.Pin, data);
        }

        /// <summary>
        /// Checks to see if a PID should have its request redirected for this protocol.
        /// </summary>
        /// <param name="serviceNumber">The service number of the request to check.</param>
        /// <param name="pid">The PID of the request to check.</param>
        private PidRequestRedirection? GetPidRequestRedirection(int serviceNumber, int pid)
        {
            // Returns null when no redirections are configured or none matches both service number
            // and PID; if several entries match, FirstOrDefault takes the first in list order.
            PidRequestRedirection? transmittedRequest = null;
            if (configuration.PidRedirections == null)
            {
                return transmittedRequest;
            }

            transmittedRequest = configuration.PidRedirections.FirstOrDefault(x =>
                x.StandardPidRequest.ServiceNumber == serviceNumber && x.StandardPidRequest.Pid == pid);
            return transmittedRequest;
        }
        #endregion
    }
}
