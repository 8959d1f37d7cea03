/*
 * Records, per detected ECU, which data identifiers (DIDs) that ECU reports as supported. It sends
 * UDS ReadDataByIdentifier requests for support-checking DIDs spaced 0x20 apart and decodes the
 * 32-bit bitmap each reply carries. A batch call installs each ECU's receive filter on the
 * session, walks the checking DIDs from 0xF400 up to a caller-given limit, and clears the filters
 * afterwards. For each checking DID, requests go to every ECU still lacking answers, and replies
 * are collected during and after sending and matched to ECUs by incoming CAN ID.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Velbebex.Automotive.Configuration.Iso15765;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.OBD.J2534.UnifiedDiagnosticServices;
using Velbebex.Common;
using Velbebex.Numerics;

namespace Velbebex.Automotive.OBD.J2534.WwhObd;

public class WwhObdSupportedDids
{
	public const int FirstSupportCheckingDid = 0xF400;

	public const int LastSupportCheckingDid = 0xF8E0;

	public const int FirstPidSupportCheckingDid = 0xF400;

	public const int LastPidSupportCheckingDid = 0xF5E0;

	/// <summary>
	/// Each checking DID answers for the 32 DIDs after it, so 0xF400 covers 0xF401 to 0xF420, and
	/// 0xF420 is the next checking DID.
	/// </summary>
	public const int GapBetweenSupportCheckingDids = 0x20;

	private readonly WwhObdSession _selectedProtocol;

	private readonly PidSupportDetector _pidSupportDetector;

	/// <summary>
	/// Per ECU, true means supported and false unsupported; a DID with no entry reads as
	/// CheckingNotYetComplete.
	/// </summary>
	private readonly Dictionary<DetectedEcu, Dictionary<Did, bool>> _supportedDidsPerEcu = new Dictionary<DetectedEcu, Dictionary<Did, bool>>();

	public PidSupportDetector PidSupportDetector => _pidSupportDetector;

	/// <summary>
	/// A missing ECU or DID reads as CheckingNotYetComplete. The setter creates the ECU's map on
	/// demand, and assigning CheckingNotYetComplete deletes the entry rather than storing it.
	/// </summary>
	public DidSupport this[DetectedEcu ecu, Did did]
	{
		get
		{
			if (_supportedDidsPerEcu.TryGetValue(ecu, out var value) && value.TryGetValue(did, out var value2))
			{
				if (!value2)
				{
					return DidSupport.Unsupported;
				}
				return DidSupport.Supported;
			}
			return DidSupport.CheckingNotYetComplete;
		}
		internal set
		{
			if (!_supportedDidsPerEcu.TryGetValue(ecu, out var value2))
			{
				value2 = (_supportedDidsPerEcu[ecu] = new Dictionary<Did, bool>());
			}
			if (value == DidSupport.CheckingNotYetComplete)
			{
				value2.Remove(did);
			}
			else
			{
				value2[did] = value == DidSupport.Supported;
			}
		}
	}

	internal WwhObdSupportedDids(WwhObdSession selectedProtocol)
	{
		_selectedProtocol = selectedProtocol;
		// The detector is given this instance, so it works on the same support table.
		_pidSupportDetector = new PidSupportDetector(this);
	}

	public bool DetectAvailablePidsForASingleBatchOfEcus(List<DetectedEcu> ecusToCheck)
	{
		return DetectAvailableDidsForASingleBatchOfEcus(ecusToCheck, LastPidSupportCheckingDid);
	}

	public bool DetectAvailableDidsForASingleBatchOfEcus(List<DetectedEcu> ecusToCheck, int lastDidSupportDidToSend)
	{
		Tracer.WriteInfo($"ecusToCheck.Count: {ecusToCheck.Count}\r\n", "", file: true, tagName: false, "Velbebex.Automotive.OBD.J2534.WwhObd", "DetectAvailableDidsForASingleBatchOfEcus", 125);
		Tracer.WriteInfo($"{StringTable.Lookup(17358)}{FirstSupportCheckingDid:X4}lastDidSupportDidToSend: {lastDidSupportDidToSend:X4}\r\n", "", file: true, tagName: false, "Velbebex.Automotive.OBD.J2534.WwhObd", "DetectAvailableDidsForASingleBatchOfEcus", 171);
		List<DetectedEcu> list = new List<DetectedEcu>(ecusToCheck.Count);
		// Starts from no filters, so only filters for this batch's ECUs are active while the
		// checks run.
		_selectedProtocol.ClearFilters();
		while (ecusToCheck.Count > 0)
		{
			// ECUs are taken from the end of the list, and each one whose filter call returns is
			// removed from the caller's list.
			int index = ecusToCheck.Count - 1;
			DetectedEcu detectedEcu = ecusToCheck[index];
			AcceptedMessagesFilter filter = detectedEcu.Filter;
			PassThruError? passThruError = _selectedProtocol.StartFilter(filter);
			if (passThruError.GetValueOrDefault() == PassThruError.ERR_EXCEEDED_LIMIT)
			{
				// Hitting the filter limit with no filter yet started fails the batch. Otherwise
				// the loop stops, and the ECUs left in ecusToCheck stay there for a later batch.
				if (list.Count == 0)
				{
					Tracer.WriteInfo("\r\nThe method that checks for support of service 0x21 PIDs and 0x22 DIDs threw an exception," + " and will now cleanup and quit.", "", file: true, tagName: false, "Velbebex.Automotive.OBD.J2534.WwhObd", "DetectAvailableDidsForASingleBatchOfEcus", 173);
					return false;
				}
				break;
			}
			if (passThruError.HasValue && passThruError.GetValueOrDefault() != PassThruError.STATUS_NOERROR)
			{
				Tracer.WriteInfo("\r\n" + _selectedProtocol.GetLastErrorMessageFromApi() + "\r\n", "", file: true, tagName: false, "Velbebex.Automotive.OBD.J2534.WwhObd", "DetectAvailableDidsForASingleBatchOfEcus", 156);
				return false;
			}
			ecusToCheck.RemoveAt(index);
			// A null filter result still removes the ECU from the caller's list but leaves it out
			// of this batch.
			if (passThruError.HasValue)
			{
				list.Add(detectedEcu);
			}
		}
		bool result = DetectAvailableDidsForASingleBatchOfEcusThatUsesChecks(list, lastDidSupportDidToSend);
		// Filters are cleared after the checks whatever their result.
		_selectedProtocol.ClearFilters();
		return result;
	}

	internal static bool IsSupportCheckingDid(Did did)
	{
		// Example: 0xF420 lies in range and 0xF420 % 0x20 == 0, so it is true; 0xF421 is false,
		// and 0xF900 is out of range.
		if ((int)did >= FirstSupportCheckingDid && (int)did <= LastSupportCheckingDid)
		{
			return (int)did % GapBetweenSupportCheckingDids == 0;
		}
		return false;
	}

	internal void LogSupportState()
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.AppendLine("Diagnostic IDs (DIDs, a.k.a. diagnostic content requested by the tester) supported...");
		foreach (KeyValuePair<DetectedEcu, Dictionary<Did, bool>> item in _supportedDidsPerEcu)
		{
			DetectedEcu key = item.Key;
			stringBuilder.AppendLine(FormattableString.Invariant($"\"ECU {key.CanIdForOutgoingMessages:X3}/R{key.CanIdForIncomingMessages:X3}\""));
			bool anyDidSupported = false;
			foreach (KeyValuePair<Did, bool> didSupport in item.Value)
			{
				int did = (int)didSupport.Key;
				if (!didSupport.Value)
				{
					continue;
				}
				if (anyDidSupported)
				{
					stringBuilder.Append(", 0x");
				}
				else
				{
					stringBuilder.Append("0x");
				}
				stringBuilder.Append(FormattableString.Invariant($"{did:X3}"));
				anyDidSupported = true;
			}
			if (anyDidSupported)
			{
				stringBuilder.AppendLine();
			}
			else
			{
				stringBuilder.AppendLine("<none>");
			}
		}
		Tracer.WriteInfo(stringBuilder.ToString(), "", file: true, tagName: false, "Velbebex.Automotive.OBD.J2534", "PrintSupportedDids", 174);
	}

	internal void SetSupportRange(DetectedEcu detectedEcu, Did startDidInSupportGroup, Did endDidInSupportGroup, DidSupport supported)
	{
		// Both ends are inclusive; a start above the end sets nothing.
		Did i = startDidInSupportGroup;
		while ((int)i <= (int)endDidInSupportGroup)
		{
			this[detectedEcu, i] = supported;
			i = (Did)((int)i + 1);
		}
	}

	internal void RemoveEcusWithAllDidsSupported(List<DetectedEcu> ecusToCheck, int lastDidSupportDidToSend)
	{
		// Walks backwards so that RemoveAt does not shift entries not yet visited.
		int index = ecusToCheck.Count - 1;
		while (index >= 0)
		{
			DetectedEcu detectedEcu = ecusToCheck[index];
			if (AllDidsSupported(detectedEcu, (Did)lastDidSupportDidToSend))
			{
				ecusToCheck.RemoveAt(index);
			}
			index--;
		}
	}

	internal bool AllDidsSupported(DetectedEcu ecu, Did didSupportGroupZeroDid)
	{
		// Returns true once every DID in the group has a recorded state, whether supported or
		// unsupported. For 0xF420 it checks 0xF421 through 0xF440.
		int firstDid = (int)didSupportGroupZeroDid + 1;
		int lastDid = (int)didSupportGroupZeroDid + 32;
		for (Did did = (Did)firstDid; (int)did <= lastDid; did = (Did)((int)did + 1))
		{
			if (this[ecu, did] == DidSupport.CheckingNotYetComplete)
			{
				return false;
			}
		}
		return true;
	}

	private bool DetectAvailableDidsForASingleBatchOfEcusThatUsesChecks(List<DetectedEcu> ecusToCheck, int lastDidSupportDidToSend)
	{
		if (ecusToCheck.Count <= 0)
		{
			return true;
		}
		// For each checking DID, ECUs whose 32 results are already known are dropped. Sending
		// passes then repeat until the list is empty, and any failed pass aborts the batch.
		for (int didSupportGroupZeroDid = FirstSupportCheckingDid; didSupportGroupZeroDid <= lastDidSupportDidToSend; didSupportGroupZeroDid += GapBetweenSupportCheckingDids)
		{
			List<DetectedEcu> ecusLeftToCheck = ecusToCheck.ToList();
			RemoveEcusWithAllDidsSupported(ecusLeftToCheck, didSupportGroupZeroDid);
			while (ecusLeftToCheck.Count > 0)
			{
				if (!DetectAvailableDidsForEcusUsingSupportForSameDid(ecusLeftToCheck, didSupportGroupZeroDid))
				{
					return false;
				}
			}
		}
		return true;
	}

	private bool DetectAvailableDidsForEcusUsingSupportForSameDid(List<DetectedEcu> ecusToCheckThatAreSupportedTheseDidsUnknown, int didSupportGroupZeroDid)
	{
		if (ecusToCheckThatAreSupportedTheseDidsUnknown.Count == 0)
		{
			return true;
		}
		try
		{
			// Replies are matched against this list, so ECUs whose requests were sent in this pass
			// are appended to it.
			List<DetectedEcu> requestedEcus = ecusToCheckThatAreSupportedTheseDidsUnknown.ToList();
			_selectedProtocol.ClearIncomingMessageQueue();
			List<PassThruMessage> receivedMessages = new List<PassThruMessage>();
			bool bufferFull = false;
			while (ecusToCheckThatAreSupportedTheseDidsUnknown.Count > 0 && !bufferFull)
			{
				int index = ecusToCheckThatAreSupportedTheseDidsUnknown.Count - 1;
				DetectedEcu detectedEcu = ecusToCheckThatAreSupportedTheseDidsUnknown[index];
				// Apart from 0xF400, which is always asked, an ECU is only asked if the previous
				// group's bitmap marked this checking DID as Supported.
				if (this[detectedEcu, (Did)didSupportGroupZeroDid] != DidSupport.Supported && didSupportGroupZeroDid != FirstSupportCheckingDid)
				{
					ecusToCheckThatAreSupportedTheseDidsUnknown.RemoveAt(index);
					continue;
				}
				CanAddress txAddress = new CanAddress(detectedEcu.IdSize, detectedEcu.CanIdForOutgoingMessages);
				PassThruMessage requestMessage = _selectedProtocol.CreateUdsReadDataByIdentifierRequest(txAddress, didSupportGroupZeroDid, null);
				try
				{
					_selectedProtocol.SendMessage(requestMessage, 156u, false);
					// An ECU leaves the pending list only after a successful send. On a full
					// buffer it stays and this pass ends, so the caller's loop retries it in
					// another pass.
					ecusToCheckThatAreSupportedTheseDidsUnknown.RemoveAt(index);
					requestedEcus.Add(detectedEcu);
				}
				catch (J2534BufferFullException)
				{
					bufferFull = true;
				}
				// Drains replies already queued, without waiting, after each send attempt.
				CaptureReceivedMessages(receivedMessages);
			}
			ReadRemainingMessages(receivedMessages);
			ParseMessagesReceived(requestedEcus, receivedMessages, didSupportGroupZeroDid);
			return true;
		}
		catch (Exception e)
		{
			// Any exception is traced and turned into false, which makes the batch stop.
			Tracer.WriteException(e, true);
			return false;
		}
	}

	private void CaptureReceivedMessages(List<PassThruMessage> receivedMessages)
	{
		try
		{
			while (true)
			{
				PassThruMessage? passThruMessage = _selectedProtocol.ReadIncomingMessageButDoNotWait();
				if (!passThruMessage.HasValue)
				{
					break;
				}
				receivedMessages.Add(passThruMessage.Value);
			}
		}
		catch (Exception ex)
		{
			// A read failure is logged as a warning, and messages gathered so far are kept.
			Tracer.WriteExceptionAsWarning(ex, true);
		}
	}

	private void ReadRemainingMessages(List<PassThruMessage> allReceivedMessagesInProtocol)
	{
		J2534MessageReader messageReader = _selectedProtocol.GetMessageReader(156u);
		bool noMoreMessages = false;
		// Keeps reading until the reader returns no message.
		while (!noMoreMessages)
		{
			PassThruMessage? passThruMessage = messageReader.ReadMessage();
			if (passThruMessage.HasValue)
			{
				allReceivedMessagesInProtocol.Add(passThruMessage.Value);
			}
			else
			{
				noMoreMessages = true;
			}
		}
	}

	private void ParseMessagesReceived(List<DetectedEcu> ecusToCheckThatAreSupportedTheseDidsUnknown, List<PassThruMessage> allReceivedMessagesInProtocol, int didSupportGroupZeroDid)
	{
		foreach (PassThruMessage message in allReceivedMessagesInProtocol)
		{
			// A usable reply needs 11 bytes: byte 4 is the service ID, bytes 5 and 6 the DID, and
			// bytes 7 to 10 the 32-bit support bitmap.
			if (message.Data.Length < 11)
			{
				continue;
			}
			byte serviceId = message.Data[4];
			// The DID is big-endian; bytes 0xF4 and 0x20 give 0xF4 * 256 + 0x20 = 0xF420.
			int respondedDid = message.Data[5] * 256 + message.Data[6];
			// 0x62 is the positive response to ReadDataByIdentifier (0x22); negative responses and
			// other services are skipped.
			if (serviceId != 0x62)
			{
				continue;
			}
			if (respondedDid != didSupportGroupZeroDid)
			{
				continue;
			}
			uint? value = message.ReceivedMessageCanId;
			// An ECU matches on both CAN ID size and incoming CAN ID; replies from IDs not in the
			// list are ignored.
			DetectedEcu detectedEcu = ecusToCheckThatAreSupportedTheseDidsUnknown.Find((DetectedEcu ecu) => ecu.IdSize == message.ReceivedMessageCanIdSize && ecu.CanIdForIncomingMessages == value);
			if (detectedEcu != null)
			{
				byte[] diagnosticSupportBytes = new byte[4];
				Array.Copy(message.Data, 7, diagnosticSupportBytes, 0, diagnosticSupportBytes.Length);
				MarkDidsInGroupAsSupportedByNow(detectedEcu, (Did)didSupportGroupZeroDid, diagnosticSupportBytes);
			}
		}
	}

	private void MarkDidsInGroupAsSupportedByNow(DetectedEcu detectedEcu, Did didSupportGroupZeroDid, byte[] diagnosticSupportBytes)
	{
		int firstDid = (int)didSupportGroupZeroDid + 1;
		int lastDid = (int)didSupportGroupZeroDid + 32;
		int bitIndex = 0;
		for (Did did = (Did)firstDid; (int)did <= lastDid; did = (Did)((int)did + 1))
		{
			// Bit 0 is the high bit of the first byte, so for group 0xF400, bit 0 is DID 0xF401
			// and bit 31 is 0xF420.
			bool isSupported = ByteExtensions.BitIsSet(diagnosticSupportBytes, bitIndex, BitOrder.Bit0IsHighBitOfIndex0);
			this[detectedEcu, did] = ((!isSupported) ? DidSupport.Unsupported : DidSupport.Supported);
			// The last DID in each group is the next checking DID. If it is unsupported, every DID
			// after it up to 0xF8E0 is marked Unsupported. Later groups then count as fully
			// answered and are never requested.
			if (IsSupportCheckingDid(did) && !isSupported)
			{
				SetSupportRange(detectedEcu, (Did)((int)did + 1), (Did)LastSupportCheckingDid, DidSupport.Unsupported);
			}
			bitIndex++;
		}
	}
}
