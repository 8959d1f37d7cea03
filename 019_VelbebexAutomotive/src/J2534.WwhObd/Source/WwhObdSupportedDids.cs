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

	public const int GapBetweenSupportCheckingDids = 0x20;

	private readonly WwhObdSession _selectedProtocol;

	private readonly PidSupportDetector _pidSupportDetector;

	private readonly Dictionary<DetectedEcu, Dictionary<Did, bool>> _supportedDidsPerEcu = new Dictionary<DetectedEcu, Dictionary<Did, bool>>();

	public PidSupportDetector PidSupportDetector => _pidSupportDetector;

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
		_selectedProtocol.ClearFilters();
		while (ecusToCheck.Count > 0)
		{
			int index = ecusToCheck.Count - 1;
			DetectedEcu detectedEcu = ecusToCheck[index];
			AcceptedMessagesFilter filter = detectedEcu.Filter;
			PassThruError? passThruError = _selectedProtocol.StartFilter(filter);
			if (passThruError.GetValueOrDefault() == PassThruError.ERR_EXCEEDED_LIMIT)
			{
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
			if (passThruError.HasValue)
			{
				list.Add(detectedEcu);
			}
		}
		bool result = DetectAvailableDidsForASingleBatchOfEcusThatUsesChecks(list, lastDidSupportDidToSend);
		_selectedProtocol.ClearFilters();
		return result;
	}

	internal static bool IsSupportCheckingDid(Did did)
	{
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
			bool flag = false;
			foreach (KeyValuePair<Did, bool> item2 in item.Value)
			{
				int key2 = (int)item2.Key;
				if (!item2.Value)
				{
					continue;
				}
				if (flag)
				{
					stringBuilder.Append(", 0x");
				}
				else
				{
					stringBuilder.Append("0x");
				}
				stringBuilder.Append(FormattableString.Invariant($"{key2:X3}"));
				flag = true;
			}
			if (flag)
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
		Did i = startDidInSupportGroup;
		while ((int)i <= (int)endDidInSupportGroup)
		{
			this[detectedEcu, i] = supported;
			i = (Did)((int)i + 1);
		}
	}

	internal void RemoveEcusWithAllDidsSupported(List<DetectedEcu> ecusToCheck, int lastDidSupportDidToSend)
	{
		int num = ecusToCheck.Count - 1;
		while (num >= 0)
		{
			DetectedEcu detectedEcu = ecusToCheck[num];
			if (AllDidsSupported(detectedEcu, (Did)lastDidSupportDidToSend))
			{
				ecusToCheck.RemoveAt(num);
			}
			num--;
		}
	}

	internal bool AllDidsSupported(DetectedEcu ecu, Did didSupportGroupZeroDid)
	{
		int num = (int)didSupportGroupZeroDid + 1;
		int num2 = (int)didSupportGroupZeroDid + 32;
		for (Did did = (Did)num; (int)did <= num2; did = (Did)((int)did + 1))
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
		for (int num = 62464; num <= lastDidSupportDidToSend; num += 32)
		{
			List<DetectedEcu> list = ecusToCheck.ToList();
			RemoveEcusWithAllDidsSupported(list, num);
			while (list.Count > 0)
			{
				if (!DetectAvailableDidsForEcusUsingSupportForSameDid(list, num))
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
			List<DetectedEcu> list2 = ecusToCheckThatAreSupportedTheseDidsUnknown.ToList();
			_selectedProtocol.ClearIncomingMessageQueue();
			List<PassThruMessage> list = new List<PassThruMessage>();
			bool flag = false;
			while (ecusToCheckThatAreSupportedTheseDidsUnknown.Count > 0 && !flag)
			{
				int num = ecusToCheckThatAreSupportedTheseDidsUnknown.Count - 1;
				DetectedEcu detectedEcu = ecusToCheckThatAreSupportedTheseDidsUnknown[num];
				if (this[detectedEcu, (Did)didSupportGroupZeroDid] != DidSupport.Supported && didSupportGroupZeroDid != 62464)
				{
					ecusToCheckThatAreSupportedTheseDidsUnknown.RemoveAt(num);
					continue;
				}
				CanAddress txAddress = new CanAddress(detectedEcu.IdSize, detectedEcu.CanIdForOutgoingMessages);
				PassThruMessage requestMessage = _selectedProtocol.CreateUdsReadDataByIdentifierRequest(txAddress, didSupportGroupZeroDid, null);
				try
				{
					_selectedProtocol.SendMessage(requestMessage, 156u, false);
					ecusToCheckThatAreSupportedTheseDidsUnknown.RemoveAt(num);
					list2.Add(detectedEcu);
				}
				catch (J2534BufferFullException)
				{
					flag = true;
				}
				CaptureReceivedMessages(list);
			}
			ReadRemainingMessages(list);
			ParseMessagesReceived(list2, list, didSupportGroupZeroDid);
			return true;
		}
		catch (Exception e)
		{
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
			Tracer.WriteExceptionAsWarning(ex, true);
		}
	}

	private void ReadRemainingMessages(List<PassThruMessage> allReceivedMessagesInProtocol)
	{
		J2534MessageReader messageReader = _selectedProtocol.GetMessageReader(156u);
		bool flag = false;
		while (!flag)
		{
			PassThruMessage? passThruMessage = messageReader.ReadMessage();
			if (passThruMessage.HasValue)
			{
				allReceivedMessagesInProtocol.Add(passThruMessage.Value);
			}
			else
			{
				flag = true;
			}
		}
	}

	private void ParseMessagesReceived(List<DetectedEcu> ecusToCheckThatAreSupportedTheseDidsUnknown, List<PassThruMessage> allReceivedMessagesInProtocol, int didSupportGroupZeroDid)
	{
		foreach (PassThruMessage passThruMessage2 in allReceivedMessagesInProtocol)
		{
			if (passThruMessage2.Data.Length < 11)
			{
				continue;
			}
			byte serviceId = passThruMessage2.Data[4];
			int num = passThruMessage2.Data[5] * 256 + passThruMessage2.Data[6];
			if (serviceId != 0x62)
			{
				continue;
			}
			if (num != didSupportGroupZeroDid)
			{
				continue;
			}
			uint? value = passThruMessage2.ReceivedMessageCanId;
			DetectedEcu detectedEcu = ecusToCheckThatAreSupportedTheseDidsUnknown.Find((DetectedEcu ecu) => ecu.IdSize == passThruMessage2.ReceivedMessageCanIdSize && ecu.CanIdForIncomingMessages == value);
			if (detectedEcu != null)
			{
				byte[] array = new byte[4];
				Array.Copy(passThruMessage2.Data, 7, array, 0, array.Length);
				MarkDidsInGroupAsSupportedByNow(detectedEcu, (Did)didSupportGroupZeroDid, array);
			}
		}
	}

	private void MarkDidsInGroupAsSupportedByNow(DetectedEcu detectedEcu, Did didSupportGroupZeroDid, byte[] diagnosticSupportBytes)
	{
		int num = (int)didSupportGroupZeroDid + 1;
		int num2 = (int)didSupportGroupZeroDid + 32;
		int num3 = 0;
		for (Did did = (Did)num; (int)did <= num2; did = (Did)((int)did + 1))
		{
			bool num4 = ByteExtensions.BitIsSet(diagnosticSupportBytes, num3, BitOrder.Bit0IsHighBitOfIndex0);
			this[detectedEcu, did] = ((!num4) ? DidSupport.Unsupported : DidSupport.Supported);
			if (IsSupportCheckingDid(did) && !num4)
			{
				SetSupportRange(detectedEcu, (Did)((int)did + 1), (Did)LastSupportCheckingDid, DidSupport.Unsupported);
			}
			num3++;
		}
	}
}
