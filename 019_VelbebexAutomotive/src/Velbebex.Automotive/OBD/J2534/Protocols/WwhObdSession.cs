/*
 * Reads the VIN and vehicle or engine speed from WWH-OBD ECUs by sending UDS ReadDataByIdentifier
 * requests over the ISO 15765 pass-thru base class. Before either AcquireVin or ReadObdiiValues
 * sends anything, EnsureEcusDetermined runs once: it orders the detected ECUs and starts one
 * pass-thru filter per ECU. The lazily created EcuDiscovery supplies the ECUs and their CAN IDs.
 * WwhObdSupportedDids decides which ECU is asked for which DID. Speed and RPM replies are rebuilt
 * into the mode/PID byte layout that the existing OBD-II value classes parse.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using Velbebex.Automotive;
using Velbebex.Automotive.Configuration.Iso15765;
using Velbebex.Automotive.OBD.Commands;
using Velbebex.Automotive.OBD.J2534;
using Velbebex.Automotive.OBD.J2534.Protocols;
using Velbebex.Automotive.OBD.J2534.UnifiedDiagnosticServices;
using Velbebex.Automotive.OBD.J2534.WwhObd;
using Velbebex.Common;

using static TorleLia.BrivaVik.Core.Units.RoadSpeedUnits;

/// <summary>
/// Auto-detected WWH-OBD ISO15765 pass-thru adapter
/// </summary>
internal sealed class WwhObdSession : Iso15765Base {
	/// <summary>
	/// Two-byte placeholder prefix. Both bytes are overwritten with the test mode and PID before
	/// parsing, so the DID data starts at offset 2, where a legacy mode/PID response would carry
	/// it.
	/// </summary>
	private readonly ReadOnlyCollection<byte> _didRequestMessageHeader;
	/// <summary>
	/// Set after a ReadObdiiValues call has sent at least one DID request; once true, later calls
	/// skip VIN-type DIDs.
	/// </summary>
	private bool _accessedAnySupportedObd2Pid;
	private EcuDiscovery _ecuDiscovery;
	/// <summary>
	/// Guards EnsureEcusDetermined so filter setup happens once per session.
	/// </summary>
	private bool _ecusDetermined;
	private readonly WwhObdSupportedDids _supportedDids;

	internal WwhObdSession(IPassThruApi passThruApi, uint protocolId,
		WwhObdIso15765AdvancedConfiguration configuration, J2534MessageSendingThrottle messageSendingThrottle)
		: base(passThruApi, protocolId, messageSendingThrottle, configuration) {
		// Sizes the list to two entries and zeroes both through its span, then wraps it read-only
		// so the shared prefix cannot change between reads.
		int arraySize = 2;
		List<byte> filledList = new (arraySize);
		CollectionsMarshal.SetCount(filledList, arraySize);
		Span<byte> listSpan = CollectionsMarshal.AsSpan(filledList);
		listSpan[0] = 0;
		listSpan[1] = 0;
		_didRequestMessageHeader = new ReadOnlyCollection<byte>(filledList);
		_supportedDids = new WwhObdSupportedDids(this);
	}

	/// <summary>
	/// Created on first use and then reused, so detected ECUs and supported-DID lookups always come
	/// from the same discovery instance.
	/// </summary>
	public EcuDiscovery GetDetector() {
		_ecuDiscovery ??= new EcuDiscovery(WwhObdConfiguration(), this);
		return _ecuDiscovery;
	}

	public WwhObdSupportedDids GetSupportedDids() {
		return _supportedDids;
	}

	/// <summary>
	/// The constructor passes the WWH-OBD configuration to the base class, so this cast recovers it
	/// from the base Configuration property.
	/// </summary>
	private WwhObdIso15765AdvancedConfiguration WwhObdConfiguration() {
		return (WwhObdIso15765AdvancedConfiguration)Configuration;
	}

	/// <summary>
	/// Tries detected ECUs in discovery order and stops at the first one whose reply yields a VIN.
	/// Any exception is logged and swallowed, so the caller only sees null.
	/// </summary>
	public override string AcquireVin() {
		CanAddress ecuCanAddress = default;
		PassThruMessage passThruMessage = default;
		string vin = null;
		try {
			Tracer.WriteInfo("Finding OBD VIN", "", true, false, typeof(WwhObdSession).FullName, nameof(AcquireVin), 730);
			if (_ecusDetermined == false) {
				EnsureEcusDetermined();
			}
			foreach (DetectedEcu detectedEcu in GetDetector().GetDetectedEcus()) {
				ecuCanAddress = new (detectedEcu.IdSize, detectedEcu.CanIdForOutgoingMessages);
				Tracer.WriteInfo("Not sending request for VIN in 29-bit ID since extended IDs are not currently supported", "", true, false, typeof(WwhObdSession).FullName, nameof(AcquireVin), 758);
				passThruMessage = Create0x22RequestMessage(ecuCanAddress);
				J2534MessageReader messageReader = SendMessage(passThruMessage, ResponseRequiredTimeoutInMilliseconds, ResponseRequiredTimeoutInMilliseconds);
				// Keeps reading while replies arrive. Replies that do not parse as a VIN are
				// skipped, and a null reader or timed-out read ends the loop for this ECU.
				while (true) {
					PassThruMessage? receivedMessage = messageReader?.ReadMessage();
					if (receivedMessage == null) {
						Tracer.WriteInfo($"Failed to receive valid response message after {messageReader?.MaximumReadingTimeInMilliseconds} ms.", "", true, false, typeof(WwhObdSession).FullName, nameof(AcquireVin), 789);
						break;
					}

					vin = GetVinOrPinFromResponseMessage(receivedMessage.Value, "VIN", 61776, 34);
					if (vin != null) {
						break;
					}
				}

				if (vin != null) {
					break;
				}
			}
		}
		catch (Exception e) {
			Tracer.WriteInfo("Exception while finding VIN: " + e.Message, "", true, false, typeof(WwhObdSession).FullName, nameof(AcquireVin), 738);
		}

		return vin;
	}

	/// <summary>
	/// Only DIDs with at least one send flag are requested. If several replies carry a VIN, the
	/// last non-empty one wins.
	/// </summary>
	internal IEnumerable<ObdiiBase<double>> ReadObdiiValues(out string vin) {
		List<ObdiiBase<double>> obdiiItems = new List<ObdiiBase<double>>();
		bool accessedAnySupportedObd2Pid = false;
		vin = null;
		if (_ecusDetermined == false) {
			EnsureEcusDetermined();
		}
		foreach (WwhObdDataIdentifier dataIdentifier in WwhObdConfiguration().DataIdentifiers) {
			if (_accessedAnySupportedObd2Pid && dataIdentifier.Type == WwhObdDidType.Vin) {
				continue;
			}
			if (dataIdentifier.SendToFirstDidSupportingEcu == false && dataIdentifier.SendToAllDidSupportingEcus == false) {
				continue;
			}
			Request0x22Response(dataIdentifier, obdiiItems, out string possibleVin);
			if (string.IsNullOrEmpty(possibleVin) == false) {
				vin = possibleVin;
			}
			accessedAnySupportedObd2Pid = true;
		}

		// The flag is merged only after the loop, so the VIN skip affects later calls, not this
		// one. For example, with DIDs [Vin, RoadSpeed], the first call requests both and the
		// second requests only RoadSpeed.
		_accessedAnySupportedObd2Pid |= accessedAnySupportedObd2Pid;
		return obdiiItems;
	}

	internal override byte[] ExtractPayload(PassThruMessage message) => null;

	internal override PassThruMessage? CreatePidRequestMessage(byte mode, byte pid, bool isMode0x22) => default;

	private PassThruMessage Create0x22RequestMessage(CanAddress ecuCanAddress) {
		return CreateUdsReadDataByIdentifierRequest(ecuCanAddress, (ushort)61776, null);
	}

	/// <summary>
	/// Walks ECUs in discovery order and queries only those the supported-DID table marks
	/// Supported. It reads replies with 125 ms timeouts until the reader returns null.
	/// </summary>
	private void Request0x22Response(WwhObdDataIdentifier dataIdentifier, List<ObdiiBase<double>> obdiiItems, out string vin) {
		CanAddress ecuCanAddress = default;
		PassThruMessage passThruMessage = default;
		vin = null;
		foreach (DetectedEcu detectedEcu in GetDetector().GetDetectedEcus()) {
			ecuCanAddress = new (detectedEcu.IdSize, detectedEcu.CanIdForOutgoingMessages);
			passThruMessage = CreateUdsReadDataByIdentifierRequest(ecuCanAddress, dataIdentifier.DataIdentifier, null);
			// Unsupported ECUs are skipped with continue, so they never count as the "first
			// supporting ECU" for the break below.
			if (GetSupportedDids()[detectedEcu, (Did)dataIdentifier.DataIdentifier] != DidSupport.Supported) {
				continue;
			}
			J2534MessageReader messageReader = SendAndGetReader(passThruMessage, 125u, 125u, true, true);
			while (true) {
				PassThruMessage? receivedMessage = messageReader?.ReadMessage();
				if (receivedMessage == null) {
					break;
				}

				// Replies from other ECUs on the bus are ignored by comparing the CAN ID against
				// this ECU's incoming ID.
				if (receivedMessage.Value.ReceivedMessageCanId == detectedEcu.CanIdForIncomingMessages) {
					UdsDidResponseData responseData0x22 = receivedMessage.Value.GetSingleUdsDidResponseValue();
					if (responseData0x22 != null && (int)responseData0x22.Did == dataIdentifier.DataIdentifier) {
						// Speed needs at least one data byte and RPM at least two. For example,
						// RPM data [0x1A, 0xF8] becomes [0, 0, 0x1A, 0xF8], then bytes 0 and 1 are
						// replaced with the RPM mode and PID before parsing.
						if (dataIdentifier.Type == WwhObdDidType.RoadSpeed && (responseData0x22.ResponseData.Length >= 1)) {
							ObdiiVehicleSpeed vehicleSpeed0x22 = new (Kph);
							byte[] wholemessage = [.. _didRequestMessageHeader, .. responseData0x22.ResponseData];
							wholemessage[0] = vehicleSpeed0x22.TestModeInResponseMessage;
							wholemessage[1] = vehicleSpeed0x22.Pid;
							vehicleSpeed0x22.InterpretRawResponseData(wholemessage);
							obdiiItems.Add(vehicleSpeed0x22);
							// One parsed value per ECU is enough, so reading stops for this ECU.
							break;
						} else if (dataIdentifier.Type == WwhObdDidType.EngineSpeed && (responseData0x22.ResponseData.Length >= 2)) {
							ObdiiRpm rpm0x22 = new ();
							byte[] wholemessage = [.. _didRequestMessageHeader, .. responseData0x22.ResponseData];
							wholemessage[0] = rpm0x22.TestModeInResponseMessage;
							wholemessage[1] = rpm0x22.Pid;
							rpm0x22.InterpretRawResponseData(wholemessage);
							obdiiItems.Add(rpm0x22);
							break;
						}
					}
					// This VIN check runs even when the DID echo did not match. It does not stop
					// reading, so the loop continues until the reader returns null.
					if (dataIdentifier.Type == WwhObdDidType.Vin) {
						PassThruMessage[] receivedMessages = [receivedMessage.Value];
						string possibleVin = GetVinOrPinFromResponseMessages(receivedMessages, "VIN", dataIdentifier.DataIdentifier, 34);
						if (string.IsNullOrEmpty(possibleVin) == false) {
							vin = possibleVin;
						}
					}
				}
			}

			// With only the first-ECU flag set, the loop ends after the first ECU that passed the
			// support check.
			if (dataIdentifier.SendToAllDidSupportingEcus == false) {
				//Don't need to continue
				break;
			}
		}
	}

	/// <summary>
	/// Puts ECUs supporting at least one configured DID first and all others after, each group in
	/// discovery order and each ECU exactly once. The DID sequence is lazy and is re-evaluated for
	/// every ECU.
	/// </summary>
	private List<DetectedEcu> DetermineDiagnosticIisCanAddressingCombos() {
		List<DetectedEcu> ecusSupportingObd2Pids = new ();
		List<DetectedEcu> ecusSupportingNo0x22Dids = new ();
		IEnumerable<Did> wwhObdiiDids = WwhObdConfiguration().DataIdentifiers.Select(dataIdentifier => (Did)dataIdentifier.DataIdentifier);

		foreach (DetectedEcu ecu in GetDetector().GetDetectedEcus()) {
			bool foundAnySupported0x22Dids = false;
			foreach (Did wwhDid in wwhObdiiDids) {
				if (GetSupportedDids()[ecu, wwhDid] == DidSupport.Supported) {
					ecusSupportingObd2Pids.Add(ecu);
					foundAnySupported0x22Dids = true;
					break;
				}
			}
			if (foundAnySupported0x22Dids == false) {
				ecusSupportingNo0x22Dids.Add(ecu);
			}
		}
		return [.. ecusSupportingObd2Pids, .. ecusSupportingNo0x22Dids];
	}

	/// <summary>
	/// Filters start in the ordered list's order, so when the adapter's filter limit is reached,
	/// ECUs that support configured DIDs have already received filters.
	/// </summary>
	private void EnsureEcusDetermined() {
		List<DetectedEcu> orderedCanAddressingCombos = DetermineDiagnosticIisCanAddressingCombos();

		ClearFilters();
		List<DetectedEcu> convertedCanAddressingCombos = new ();
		List<DetectedEcu> allCanAddressingCombos = [.. orderedCanAddressingCombos];
		// On success the ECU is moved to the started list. ERR_EXCEEDED_LIMIT stops the loop and
		// leaves that ECU and all later ones in allCanAddressingCombos. Any other result,
		// including null, drops the ECU and logs it. For example, with A ok and B over the limit,
		// started is [A] and remaining is [B, C].
		foreach (DetectedEcu ecu in orderedCanAddressingCombos) {
			PassThruError? startFilterResult = StartFilter(ecu.Filter);
			if (startFilterResult == PassThruError.STATUS_NOERROR) {
				convertedCanAddressingCombos.Add(ecu);
				allCanAddressingCombos.Remove(ecu);
			} else if (startFilterResult == PassThruError.ERR_EXCEEDED_LIMIT) {
				break;
			} else {
				allCanAddressingCombos.Remove(ecu);
				if (startFilterResult != null) {
					Tracer.WriteInfo($"Failed to start the filter or flow control associated with ECU {ecu} with error: {startFilterResult}", "", true, false, typeof(WwhObdSession).FullName, nameof(EnsureEcusDetermined), 1244);
				} else {
					Tracer.WriteInfo($"Failed to start the filter or flow control associated with ECU {ecu} with error: (null)", "", true, false, typeof(WwhObdSession).FullName, nameof(EnsureEcusDetermined), 1248);
				}
			}
		}

		if (convertedCanAddressingCombos.Count > 0) {
			const string successfullyPolledEcusPrefix = "Successfully started message filters associated with the following ECUs: ";
			string convertedCanAddressingCombosString = string.Join(", ", convertedCanAddressingCombos.Select(de => de.ToString()).ToArray());
			Tracer.WriteInfo($"{successfullyPolledEcusPrefix}{convertedCanAddressingCombosString}", "", true, false, typeof(WwhObdSession).FullName, nameof(EnsureEcusDetermined), 1271);
		} else {
			const string failedToPollEcusFormatting = "Not able to successfully started message filters associated with any requested ECUs";
			Tracer.WriteInfo(failedToPollEcusFormatting, "", true, false, typeof(WwhObdSession).FullName, nameof(EnsureEcusDetermined), 1273);
		}
		if (allCanAddressingCombos.Count > 0) {
			const string ecusThatHaveFormattingPrefix = "Created ECU-object-based filters for the following ECUs: ";
			string detectedEcusWithFormatting = string.Join(", ", allCanAddressingCombos.Select(de => de.ToString()).ToArray());
			Tracer.WriteInfo($"{ecusThatHaveFormattingPrefix}{detectedEcusWithFormatting}", "", true, false, typeof(WwhObdSession).FullName, nameof(EnsureEcusDetermined), 1261);
		}
		// Set even when no filter started, so later reads do not retry the setup.
		_ecusDetermined = true;
	}
}
