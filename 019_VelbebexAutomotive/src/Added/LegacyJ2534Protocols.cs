/*
 * Builds OBD requests and starts channels for the K-line and J1850 J2534 protocols, with the
 * shared work in LegacyJ2534Protocol. Each request is three header bytes followed by the mode and
 * PID. Each Initialize first opens a pass filter that matches every message, and only ISO 9141 and
 * ISO 14230 then run a bus initialisation.
 */
using System;
using System.Collections.Generic;
using Velbebex.Automotive.OBD.J2534;
using Velbebex.Automotive.OBD.J2534.Protocols;

// The other halves of the J2534 protocols on K-line and J1850: the OBD request header (SAE J1979) and the start of
// the channel (a pass filter for every message, then the bus initialisation the protocol needs).
internal sealed partial class Iso9141Protocol
{
    /// <summary>
    /// The allowRedirection argument is not used, and the header bytes are fixed for this protocol.
    /// </summary>
    internal override PassThruMessage? CreatePidRequestMessage(byte mode, byte pid, bool allowRedirection)
        => LegacyJ2534Protocol.CreateRequest(ProtocolId, 0x68, 0x6A, mode, pid);

    private PassThruError Initialize()
    {
        var error = LegacyJ2534Protocol.StartPassAllFilter(Api, ChannelId, ProtocolId, ActiveMessageFilters);
        // The bus initialisation runs only after the filter has started. A two-byte buffer takes
        // the five-baud init reply, which is then dropped, so only the error code comes back.
        return error != PassThruError.STATUS_NOERROR ? error : Api.Ioctl(ChannelId, IoCtlId.FiveBaudInit, new byte[] { 0x33 }, new byte[2]);
    }
}

internal sealed partial class Iso14230Protocol
{
    internal override PassThruMessage? CreatePidRequestMessage(byte mode, byte pid, bool allowRedirection)
        => LegacyJ2534Protocol.CreateRequest(ProtocolId, 0xC2, 0x33, mode, pid);

    private PassThruError Initialize()
    {
        var error = LegacyJ2534Protocol.StartPassAllFilter(Api, ChannelId, ProtocolId, ActiveMessageFilters);
        if (error != PassThruError.STATUS_NOERROR)
        {
            return error;
        }

        var startCommunication = new PassThruMessage(ProtocolId) { Data = new byte[] { 0xC1, 0x33, 0xF1, 0x81 } };
        var response = new PassThruMessage(ProtocolId);
        // The reply that the fast-init call fills in is not read here, so the caller learns only
        // the error code.
        return Api.IoctlMsg(ChannelId, IoCtlId.FastInit, ref startCommunication, ref response);
    }
}

internal sealed partial class J1850PwmProtocol
{
    internal override PassThruMessage? CreatePidRequestMessage(byte mode, byte pid, bool allowRedirection)
        => LegacyJ2534Protocol.CreateRequest(ProtocolId, 0x61, 0x6A, mode, pid);

    /// <summary>
    /// Starting the filter is the whole setup here, because J1850 PWM gets no bus initialisation
    /// call.
    /// </summary>
    private PassThruError Initialize() => LegacyJ2534Protocol.StartPassAllFilter(Api, ChannelId, ProtocolId, ActiveMessageFilters);
}

internal static class LegacyJ2534Protocol
{
    internal static PassThruMessage CreateRequest(uint protocolId, byte priority, byte target, byte mode, byte pid)
        => new PassThruMessage(protocolId) { Data = new byte[] { priority, target, 0xF1, mode, pid } };

    internal static PassThruError StartPassAllFilter(IPassThruApi api, uint channelId, uint protocolId, List<ActiveJ2534MessageFilter> activeFilters)
    {
        // J2534 passes a message when its bytes masked by the mask equal the pattern. A one-byte
        // zero mask turns every first byte into 0, which equals the zero pattern, so all traffic
        // passes.
        var mask = new PassThruMessage(protocolId) { Data = new byte[] { 0 } };
        var pattern = new PassThruMessage(protocolId) { Data = new byte[] { 0 } };
        var error = api.StartMsgFilter2(channelId, FilterType.PassFilter, ref mask, ref pattern, IntPtr.Zero, out var filterId);
        if (error == PassThruError.STATUS_NOERROR)
        {
            // The filter id is recorded only when the filter started, so the list holds only
            // filters the adapter accepted.
            activeFilters.Add(new ActiveJ2534MessageFilter(filterId, null));
        }

        return error;
    }
}
