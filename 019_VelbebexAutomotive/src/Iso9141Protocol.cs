/*
 * Opens an ISO 9141 channel on a J2534 pass-thru device and wraps it in a protocol object built on
 * the shared J2534Protocol base. Connect opens the channel, builds the instance on the returned
 * channel id and calls Initialize. Afterwards, the overrides test whether received messages match
 * a request and copy out their data bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.Automotive.Configuration;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.OBD.J2534;
using Velbebex.Automotive.OBD.J2534.Protocols;
using Velbebex.Automotive.OBD.J2534.WwhObd;
using Velbebex.Automotive.VehicleTypeDefinitions.General;

internal sealed partial class Iso9141Protocol : J2534Protocol
{
    /// <summary>
    /// Private, so code outside this class obtains instances through Connect, which passes in an
    /// already opened channel id.
    /// </summary>
    private Iso9141Protocol(
        IPassThruApi passThruApi,
        uint channelId,
        J2534MessageSendingThrottle messageSendingThrottle)
        : base(passThruApi, channelId, messageSendingThrottle)
    {
    }

    public override ObdiiProtocol ObdiiProtocol =>
        ObdiiProtocol.ISO9141;

    /// <summary>
    /// Connect passes this same J2534 protocol id directly when it opens the channel.
    /// </summary>
    protected override uint ProtocolId => (uint)J2534ProtocolId.Iso9141;

    public static J2534VciProtocolConnection Connect(
        IPassThruApi passThruApi,
        uint deviceId,
        bool electricVehicleTachInputSelected,
        AdvancedConfiguration advancedConfiguration,
        J2534MessageSendingThrottle messageSendingThrottle,
        VciAndProtocol vciAndProtocol,
        Connection vehicleTypeConnection)
    {
        // Flags are zero and the last numeric argument comes from IntTable.bai(191); channelId is
        // only used when the returned error is zero.
        var error = passThruApi.Connect(
            deviceId,
            (uint)J2534ProtocolId.Iso9141,
            (uint)0,
            (uint)IntTable.bai(191), out uint channelId);
        // Without a channel there is no protocol object, so the result holds only the error.
        if ((int)error != 0)
            return new J2534VciProtocolConnection(null, error);

        var protocol = new Iso9141Protocol(passThruApi, channelId, messageSendingThrottle);

        try
        {
            // A nonzero error from Initialize is returned alongside the live protocol, which is
            // not disposed here.
            error = protocol.Initialize();
            return new J2534VciProtocolConnection(protocol, error);
        }
        catch (VehicleMessagingException ex)
        {
            // A messaging failure is traced only, so execution continues to the Dispose and null
            // return after the try.
            VciCommunicationHandler.TraceException(StringTable.Lookup(23255), (Exception)ex);
        }
        catch (Exception ex)
        {
            // For any other exception, the protocol is disposed first and the exception is then
            // rethrown unchanged.
            VciCommunicationHandler.TraceException(StringTable.Lookup(23255), ex);
            protocol.Dispose();
            throw;
        }

        protocol.Dispose();
        return (J2534VciProtocolConnection)null;
    }

    internal override bool IsResponse_CatchesSemiCommonException(
        ObdiiMode mode,
        byte parameterId,
        PassThruMessage receivedMessage)
    {
        // True only when ExtraDataIndex is nonzero, Data[2] masked with 192 equals mode and
        // Data[14] equals parameterId; for example, 0x41 masks to 0x40.
        return receivedMessage.ExtraDataIndex != 0U && ((int)receivedMessage.Data[2] & 192) == (int)mode && (int)receivedMessage.Data[14] == (int)parameterId || false;
    }

    internal override byte[] ExtractPayload(PassThruMessage message)
    {
        List<byte> byteList = new List<byte>();
        // Takes Data[2] through Data[ExtraDataIndex - 1], so an ExtraDataIndex of 6 gives four
        // bytes; values of 2 or less give an empty array.
        for (int index = 2; (long)index < (long)message.ExtraDataIndex; ++index)
            byteList.Add(message.Data[index]);
        return byteList.ToArray();
    }
}
