using System.Collections.Generic;
using Velbebex.Automotive.Configuration;
using Velbebex.Automotive.Configuration.Iso15765;
using Velbebex.Automotive.VehicleTypeDefinitions.General;
using Velbebex.Common;
using AcceptedMessagesFilter = Velbebex.Automotive.Configuration.Iso15765.AcceptedMessagesFilter;

namespace Velbebex.Automotive.OBD.J2534.Protocols
{
    // The other half of Iso15765Base: opening the ISO 15765 channel with the next configuration to try, and
    // starting the flow-control filters of accepted response addresses.
    public abstract partial class Iso15765Base
    {
        /// <summary>Time in milliseconds given to the responses of a broadcast request (VIN, PIN).</summary>
        protected const uint ReadAllAvailableMessages = 500U;

        /// <summary>Time in milliseconds in which a physically addressed ECU must answer.</summary>
        protected const uint ResponseRequiredTimeoutInMilliseconds = 250U;

        private const uint Can29BitIdFlag = 0x00000100U;
        private const uint CanIdBothFlag = 0x00000800U;

        /// <summary>
        /// Opens an ISO 15765 channel with the next of the configurations (each baud rate of each configuration, the
        /// vehicle's own configuration when a vehicle type connection is given) and starts its protocol.
        /// </summary>
        public static J2534VciProtocolConnection Connect(IPassThruApi passThruApi, uint deviceId,
            bool electricVehicleTachInputSelected, AdvancedConfiguration advancedConfiguration,
            J2534MessageSendingThrottle messageSendingThrottle, VciAndProtocol vciAndProtocol, Connection vehicleTypeConnection)
        {
            List<Iso15765ConfigurationWithSingleBaudRate> configurations =
                CreateMergedConfigurationCollectionWithBaudRateRevolvingTopItem(advancedConfiguration ?? AdvancedConfiguration.EmptyConfiguration,
                    vciAndProtocol, vehicleTypeConnection);
            if (configurations.Count == 0)
            {
                Tracer.WriteInfo("No ISO 15765 configuration to connect with.");
                return null;
            }

            Iso15765ConfigurationWithSingleBaudRate next = configurations[lastConfigurationIndexForNextConnectionStatic];
            Tracer.WriteInfo($"Connecting ISO 15765 with configuration '{next.Configuration.Name}' at {next.BaudRate} baud.");
            uint flags = next.Configuration.CanIdSizeForConnection switch
            {
                CanIdSize.CanIdWith29Bits => Can29BitIdFlag,
                CanIdSize.Mixed => CanIdBothFlag,
                _ => 0U,
            };
            PassThruError error = passThruApi.Connect(deviceId, (uint)J2534ProtocolId.Iso15765, flags, next.BaudRate, out uint channelId);
            if (error != PassThruError.STATUS_NOERROR)
            {
                return new J2534VciProtocolConnection(null, error);
            }

            return CreateVehicleSpecificProtocolConnection(passThruApi, electricVehicleTachInputSelected, messageSendingThrottle,
                next.Configuration, channelId);
        }

        /// <summary>
        /// Starts a flow-control filter that passes the messages of the filter's response address and answers its
        /// segmented messages on the flow-control address; <see langword="null"/> when an equivalent filter runs already.
        /// </summary>
        public PassThruError? StartFilter(AcceptedMessagesFilter filter)
        {
            if (filter is null || EquivalentFilterAlreadyActive(filter))
            {
                return null;
            }

            bool is29Bit = filter.IdSize == CanIdSize.CanIdWith29Bits;
            var mask = CreatePassThruMessage(filter.IdSize);
            mask.Data = AddressToByteArray(is29Bit ? 0x1FFFFFFFU : 0x7FFU);
            var pattern = CreatePassThruMessage(filter.IdSize);
            pattern.Data = AddressToByteArray((uint)filter.AcceptedResponseAddress);
            var flowControl = CreatePassThruMessage(filter.IdSize);
            flowControl.Data = AddressToByteArray((uint)filter.FlowControlAddress);
            PassThruError error = Api.StartMsgFilter(ChannelId, FilterType.FlowControlFilter, ref mask, ref pattern, ref flowControl, out uint filterId);
            if (error == PassThruError.STATUS_NOERROR)
            {
                ActiveMessageFilters.Add(new ActiveJ2534MessageFilter(filterId, filter));
            }

            return error;
        }
    }
}
