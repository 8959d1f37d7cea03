/*
 * Opens an ISO 15765 channel on a pass-through device at 500k baud and wraps it in a session.
 * Before the session is used, it installs a pass filter and checks CAN format reception, enabling
 * it if it reads as zero, then clears any queued input. Once connected, the session builds request
 * frames from two identifier bytes, matches replies by mode and low identifier byte, and copies
 * payload bytes out of received messages.
 */
using System;
using System.Collections.Generic;
using Velbebex.Automotive;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.OBD.J2534;
using Velbebex.Automotive.OBD.J2534.Protocols;
using Velbebex.Automotive.Configuration;
using Velbebex.Automotive.OBD.J2534.UnifiedDiagnosticServices;
using Velbebex.Automotive.VehicleTypeDefinitions.General;

internal sealed partial class DiagnosticProtocolSession : J2534Protocol
{
	private DiagnosticProtocolSession(IPassThruApi api, uint channelId, J2534MessageSendingThrottle messageSendingThrottle) : base(api, channelId, messageSendingThrottle)
	{
	}

	public override ObdiiProtocol ObdiiProtocol => ObdiiProtocol.ISO15765;

	protected override uint ProtocolId => (uint)J2534ProtocolId.Iso15765;

	public static J2534VciProtocolConnection Connect(IPassThruApi passThruApi, uint deviceId,
		bool electricVehicleTachInputSelected, AdvancedConfiguration advancedConfiguration, J2534MessageSendingThrottle messageSendingThrottle, VciAndProtocol vciAndProtocol, Connection vehicleTypeConnection)
	{
		// If the device connect fails, a connection with a null protocol and the error code is
		// returned, so callers read the reason without catching anything.
		var result = passThruApi.Connect(deviceId, (uint)J2534ProtocolId.Iso15765, (uint)ConnectFlags.None, (uint)SetupParameters.Baud500k,
			out var channelId);
		if (result != PassThruError.STATUS_NOERROR)
		{
			return new J2534VciProtocolConnection(null, result);
		}
		var protocol = new DiagnosticProtocolSession(passThruApi, channelId, messageSendingThrottle);
		try
		{
			result = protocol.Initialize();
			return new J2534VciProtocolConnection(protocol, result);
		}
		catch (VehicleMessagingException xMessaging)
		{
			// A messaging failure is only traced here; control falls through to dispose the
			// session and return null.
			VciCommunicationHandler.TraceException(Localization.CommunicationError, xMessaging);
		}
		catch (Exception x)
		{
			// Any other exception disposes the session before it is rethrown, so the opened
			// session is not left undisposed.
			VciCommunicationHandler.TraceException(Localization.CommunicationError, x);
			protocol.Dispose();
			throw;
		}
		// Reached only after a messaging exception, because the try block either returns or the
		// general catch rethrows.
		protocol.Dispose();
		return null;
	}

	internal override PassThruMessage? CreatePidRequestMessage(byte byteHigh, byte byteLow, bool providePhysicalResponseAddress)
	{
		// A four-byte flag field holding the 11-bit CAN flag, then three fixed address bytes, then
		// the identifier high and low bytes, nine bytes in all.
		return new PassThruMessage(ProtocolId)
		{
			Data = new byte[]
			{
				(byte) J2534ProtocolFlags.CanIso1511765_11Bit, 0, 0, 0,
				0x07,
				0xdf,
				0x01,
				byteHigh,
				byteLow
			}
		};
	}

	internal override bool IsResponse_CatchesSemiCommonException(ObdiiMode mode, byte dataIdentifierLow, PassThruMessage passThruMessage)
	{
		// An ExtraDataIndex of zero means the message carries no data and is never a match.
		return passThruMessage.ExtraDataIndex != 0 &&
			(passThruMessage.Data[(int)ResponseDataOffset.Id] &
			 (int)J2534ProtocolFlags.SentAddress) == (byte)mode &&
			passThruMessage.Data[(int)ResponseDataOffset.Value] == dataIdentifierLow;
	}

	internal override byte[] ExtractPayload(PassThruMessage passThruMessage)
	{
		// Copies from index 7 up to but not including ExtraDataIndex, so an ExtraDataIndex of 10
		// gives three bytes, and 7 or less gives an empty array.
		var result = new List<byte>();
		for (var i = 7; i < passThruMessage.ExtraDataIndex; i++) // NOTE: number 7 is number of bytes in normal fixed addressing in both send-receive messages
		{
			result.Add(passThruMessage.Data[i]);
		}
		return result.ToArray();
	}

	private PassThruError Initialize()
	{
		var filterMask = new PassThruMessage(ProtocolId)
		{
			Data = new byte[]
			{
				0xff
			}
		};
		var filterPattern = new PassThruMessage(ProtocolId)
		{
			Data = new byte[]
			{
				0xff
			}
		};
		var result = Api.StartMsgFilter2(ChannelId, FilterType.PassFilter, ref filterMask, ref filterPattern, IntPtr.Zero,
			out var filterId);
		if (result != PassThruError.STATUS_NOERROR)
		{
			return result;
		}
		// The filter id is kept in ActiveMessageFilters so the session holds it after setup.
		ActiveMessageFilters.Add(new ActiveJ2534MessageFilter(filterId, null));
		var canFormatReceptionStatus = GetCanFormatReceptionStatus();
		if (canFormatReceptionStatus == 0)
		{
			canFormatReceptionStatus = EnableCanFormatReception();
		}
		// Zero after the enable attempt means reception stayed off, which is reported as
		// ERR_FAILED.
		if (canFormatReceptionStatus == 0)
		{
			return PassThruError.ERR_FAILED;
		}
		// Clearing last drops any messages received during setup; result is STATUS_NOERROR at this
		// point.
		ClearIncomingMessageQueue();
		return result;
	}

	private ushort GetCanFormatReceptionStatus()
	{
		var parameterFlagsMessage = new PassThruMessage(ProtocolId)
		{
			Data = new byte[]
			{
				(byte) J2534PinId.CanFormatReception, 0, 0, 0,
				0x07,
				0xdf,
				0x01,
				0x01
			}
		};
		var parameterFlagsMessageResponse = new PassThruMessage(ProtocolId);
		var result = Api.IoctlMsg(ChannelId, IoCtlId.GetConfig, ref parameterFlagsMessage, ref parameterFlagsMessageResponse);
		if (result == PassThruError.STATUS_NOERROR)
		{
			// The status is read from the two bytes at offset 8 of the reply; any API error
			// returns 0, which Initialize treats as not enabled.
			return BitConverter.ToUInt16(parameterFlagsMessageResponse.Data, 8);
		}
		return 0;
	}
}
