/*
 * Probes a CAN vehicle link to find which of two protocol variants the ECU answers, trying the
 * extended protocol first and the standard one only if that fails. For each attempt, ScanProtocol
 * configures a fresh logical link, sends two requests and drains the link's event queue. It
 * assigns response keys to the protocol's three receive identifiers and stores the parameters
 * taken from each matching response header in a static map. Those stored parameters are written
 * back to the link under their keys, and then the map is cleared. A successful link is handed to a
 * CanLinkManager under all three acceptance identifiers, and a failed one is disposed.
 */
#pragma warning disable

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using QuavoRix;
using Velbebex.Common;
using Velbebex.VehicleCommunications.Iso22900;
using Velbebex.VehicleCommunications.Iso22900.Can;
using Velbebex.VehicleCommunications.Iso22900.Can.ParameterIdentifiers;
using Velbebex.VehicleCommunications.Iso22900.Can.ScanSequences;

internal sealed class CanScanSequence : IScanSequence
{
	/// <summary>
	/// Time budget for the polling loops; each loop times itself from its own start, so one
	/// ScanProtocol call can spend it in WaitForScanCompletion and again in each CollectResponses
	/// call.
	/// </summary>
	private static readonly TimeSpan ResponseTimeout = TimeSpan.FromMilliseconds((long)ConstantLookup.ard(162));

	/// <summary>
	/// Shared by every call and instance: maps a response key from GetResponseKey to the parameters
	/// extracted from that response's header. ScanProtocol clears it only after applying its
	/// entries.
	/// </summary>
	private static readonly Dictionary<uint, IEnumerable<ComParameter>> ScannedParameters = new Dictionary<uint, IEnumerable<ComParameter>>();

	public CanLinkManager DetermineProtocol(Module module, uint ecuId, CancellationToken cancellationToken)
	{
		// Set once a link is handed to a CanLinkManager, so each finally block disposes its link
		// only when it was not returned; exceptions from ScanProtocol, such as cancellation, still
		// dispose the link before propagating.
		bool linkTransferred = false;
		Tracer.WriteInfo("Determining protocol", "", true, false);
		CanProtocolBase2 extendedProtocol = new ExtendedCanProtocol();
		ComLogicalLink extendedLink = module.CreateComLogicalLink(ecuId, CreateComLogicalLinkFlags.None);
		try
		{
			if (ScanProtocol(extendedLink, extendedProtocol, cancellationToken))
			{
				linkTransferred = true;
				Dictionary<AcceptanceId, ComLogicalLink> links = new Dictionary<AcceptanceId, ComLogicalLink>
				{
					{
						AcceptanceId.ReceiveIdentification0,
						extendedLink
					},
					{
						AcceptanceId.ReceiveIdentification1,
						extendedLink
					},
					{
						AcceptanceId.ReceiveIdentification2,
						extendedLink
					}
				};
				return new CanLinkManager(module, links, extendedProtocol);
			}
		}
		finally
		{
			if (!linkTransferred && extendedLink != null)
			{
				extendedLink.Dispose();
			}
		}

		// Reached only when the extended scan returned false, so linkTransferred is still false
		// here.
		CanProtocolBase2 standardProtocol = new StandardCanProtocol();
		ComLogicalLink standardLink = module.CreateComLogicalLink(ecuId, CreateComLogicalLinkFlags.None);
		try
		{
			if (ScanProtocol(standardLink, standardProtocol, cancellationToken))
			{
				linkTransferred = true;
				Dictionary<AcceptanceId, ComLogicalLink> links = new Dictionary<AcceptanceId, ComLogicalLink>
				{
					{
						AcceptanceId.ReceiveIdentification0,
						standardLink
					},
					{
						AcceptanceId.ReceiveIdentification1,
						standardLink
					},
					{
						AcceptanceId.ReceiveIdentification2,
						standardLink
					}
				};
				return new CanLinkManager(module, links, standardProtocol);
			}
		}
		finally
		{
			if (!linkTransferred && standardLink != null)
			{
				standardLink.Dispose();
			}
		}

		// Both scans failed; callers get null rather than an exception.
		Tracer.WriteInfo("Scanning Failed", "", true, false);
		return null;
	}

	private static bool ScanProtocol(ComLogicalLink vehicleCi, CanProtocolBase2 protocol, CancellationToken cancellationToken)
	{
		Tracer.WriteInfo("Scanning (protocol = " + protocol.Name + ")", "", true, false);
		vehicleCi.SetComParameters(protocol.InitParameters.ToArray());
		vehicleCi.SetComParameterValues((uint)ConstantLookup.ard(110), protocol.ConfigParameters.ToArray(), cancellationToken);
		cancellationToken.ThrowIfCancellationRequested();
		// The link is connected only while it still reports JustAfterInitialisation, so an already
		// connected link is used as is.
		if (vehicleCi.State == ComLogicalLinkState.JustAfterInitialisation)
		{
			Tracer.WriteInfo("Connecting", "", true, false);
			vehicleCi.Connect();
		}

		cancellationToken.ThrowIfCancellationRequested();
		byte[] firstRequest = new byte[ConstantLookup.ard(7)];
		firstRequest[0] = (byte)ConstantLookup.ard(119);
		firstRequest[1] = (byte)ConstantLookup.ard(167);
		// Answers to this request are recognised in CollectResponses by a second byte equal to
		// firstRequest[1], and they fill the first two receive identifiers.
		vehicleCi.StartCommunication(firstRequest, protocol.GetResponses(), TransmitFlags.EnableExtraInfo, 1, ConstantLookup.ard(110), 0u, false, 0u);
		// A timeout-flagged result counts as completion; an error event or silence past
		// ResponseTimeout rejects this protocol.
		if (!WaitForScanCompletion(vehicleCi, cancellationToken))
		{
			return false;
		}

		Tracer.WriteInfo("Scanning Success", "", true, false);
		CollectResponses(vehicleCi, protocol, cancellationToken);
		byte[] secondRequest = new byte[ConstantLookup.ard(7)];
		secondRequest[0] = (byte)ConstantLookup.ard(119);
		secondRequest[1] = (byte)ConstantLookup.ard(51);
		// Answers carry secondRequest[1] in their second byte and fill ReceiveIdentification2; no
		// completion wait follows, because the collect loop bounds the time itself.
		vehicleCi.StartCommunication(secondRequest, protocol.GetResponses(), TransmitFlags.EnableExtraInfo, 1, ConstantLookup.ard(110), 0u, false, 0u);
		CollectResponses(vehicleCi, protocol, cancellationToken);

		// No response header matched an identifier mask, so this protocol is treated as
		// unsupported.
		if (ScannedParameters.Count == 0)
		{
			Tracer.WriteInfo("Scanning Failed (protocol = " + protocol.Name + ")", "", true, false);
			return false;
		}

		// Responses with the same CP_CanRespUSDTId share one key, so each sender gets one
		// parameter set.
		foreach (KeyValuePair<uint, IEnumerable<ComParameter>> current in ScannedParameters)
		{
			vehicleCi.SetComParameterValues(current.Key, current.Value.ToArray(), cancellationToken);
		}

		Tracer.WriteInfo($"Scanned {ScannedParameters.Count} done", "", true, false);
		// Cleared so a later scan starts from an empty map and GetResponseKey cannot match entries
		// from this one.
		ScannedParameters.Clear();
		vehicleCi.SetComParameter("CP_RequestAddrMode", 1u);
		vehicleCi.SetComParameter("CP_TransmitIndEnable", 0u);
		vehicleCi.UpdateComParameters();
		Tracer.WriteInfo("Scanning Success (protocol = " + protocol.Name + ")", "", true, false);
		return true;
	}

	/// <summary>
	/// Returns true on a result flagged with ReceiveFlags.Timeout and false on an error event
	/// carrying data, or on an empty poll once ResponseTimeout has passed. Cancellation throws.
	/// </summary>
	private static bool WaitForScanCompletion(ComLogicalLink vehicleCi, CancellationToken cancellationToken)
	{
		Stopwatch stopwatch = Stopwatch.StartNew();
		ComLogicalLinkEventItem eventItem;
		// Polling keeps draining while events arrive, even after the timeout, and stops only on an
		// empty poll past ResponseTimeout.
		do
		{
			eventItem = vehicleCi.GetEventItem();
			if (eventItem != null)
			{
				if (eventItem.EventType == EventItemType.Result)
				{
					ResultData? resultData = eventItem.ResultData;
					if (resultData.HasValue && resultData.Value.RxFlag.HasFlag(ReceiveFlags.Timeout))
					{
						// Parameters are restored before CP_CanRespUSDTId is read, and that value
						// is only logged.
						vehicleCi.RestoreComParameters();
						TypedPduParameter<uint> responseId = (TypedPduParameter<uint>)(object)vehicleCi.GetComParameterByName("CP_CanRespUSDTId");
						Tracer.WriteInfo($"Response Id: {responseId.GetTypedValue()}", "", true, false);
						return true;
					}

					// A result without data or without the timeout flag is logged, and polling
					// continues.
					Tracer.WriteWarning("Not Receiving ResultData", "", true, false);
				}
				else if (eventItem.EventType == EventItemType.Error && eventItem.ErrorData.HasValue)
				{
					ErrorData errorData = eventItem.ErrorData.Value;
					Tracer.WriteInfo("Got event item error " + EnumTools.GetDescription(errorData.ErrorCodeId), "", true, false);
					return false;
				}
			}

			cancellationToken.ThrowIfCancellationRequested();
		}
		while (eventItem != null || stopwatch.Elapsed < ResponseTimeout);

		Tracer.WriteWarning("TimedOut", "", true, false);
		return false;
	}

	/// <summary>
	/// Drains result events for one request, classifies each by its first two bytes, and returns as
	/// soon as every identifier that request can fill is assigned. Cancellation ends the loop
	/// without throwing.
	/// </summary>
	private static void CollectResponses(ComLogicalLink vehicleCi, CanProtocolBase2 protocol, CancellationToken cancellationToken)
	{
		Stopwatch stopwatch = Stopwatch.StartNew();
		while (true)
		{
			ComLogicalLinkEventItem eventItem = vehicleCi.GetEventItem();
			if (eventItem != null && eventItem.EventType == EventItemType.Result && eventItem.ResultData.HasValue)
			{
				ResultData resultData = eventItem.ResultData.Value;
				if (!resultData.RxFlag.HasFlag(ReceiveFlags.Timeout))
				{
					ReadOnlySpan<byte> response = resultData.Data.Span;
					Span<byte> header;
					if (!resultData.ExtraInfo.HasValue)
					{
						header = default(Span<byte>);
					}
					else
					{
						// The header bytes are copied so they can be reversed in place without
						// touching the result's buffer.
						header = new Span<byte>(resultData.ExtraInfo.Value.HeaderBytes.Span.ToArray());
					}

					// A header of any other length is only logged, and its response is skipped.
					if (header.Length != ConstantLookup.ard(5))
					{
						Tracer.WriteWarning($"Unexpected header length (RxFlag = {resultData.RxFlag})", "", true, false);
						Tracer.WriteBytes(header, ByteLogPrefix.Received, null);
					}
					else
					{
						// Reversing lets BitConverter, which reads little-endian here, yield the
						// big-endian value; with four header bytes 00 00 07 E8, the key lookup
						// compares against 0x7E8.
						if (BitConverter.IsLittleEndian)
						{
							header.Reverse();
						}

						if (response.Length > 1 && response[0] == ConstantLookup.ard(177) && response[1] == ConstantLookup.ard(167))
						{
							uint responseKey = GetResponseKey(header);
							// Parameters are stored only for the first response that assigns an
							// identifier under a given key; later ones under the same key are
							// ignored.
							if (TryAssignPrimaryIdentifiers(response, protocol, responseKey) && !ScannedParameters.ContainsKey(responseKey))
							{
								ScannedParameters.Add(responseKey, protocol.ExtractItemDataCore(header));
							}

							// Both primary identifiers no longer hold the value ard(110) that
							// marks them assignable, so this request has nothing left to fill.
							if ((int)protocol.ParameterIdentifiers[AcceptanceId.ReceiveIdentification0].UniqueResponseIdentifier != ConstantLookup.ard(110)
								&& (int)protocol.ParameterIdentifiers[AcceptanceId.ReceiveIdentification1].UniqueResponseIdentifier != ConstantLookup.ard(110))
							{
								return;
							}
						}
						else if (response.Length > 1 && response[0] == ConstantLookup.ard(177) && response[1] == ConstantLookup.ard(51))
						{
							uint responseKey = GetResponseKey(header);
							if (TryAssignSecondaryIdentifier(response, protocol, responseKey) && !ScannedParameters.ContainsKey(responseKey))
							{
								ScannedParameters.Add(responseKey, protocol.ExtractItemDataCore(header));
							}

							if ((int)protocol.ParameterIdentifiers[AcceptanceId.ReceiveIdentification2].UniqueResponseIdentifier != ConstantLookup.ard(110))
							{
								return;
							}
						}
					}
				}
			}

			// Pending events are read back to back; the timeout is checked only after an empty
			// poll or a cancellation request. The stopwatch is never reset, so the budget covers
			// the whole call.
			if (eventItem != null && !cancellationToken.IsCancellationRequested)
			{
				continue;
			}

			if (stopwatch.Elapsed >= ResponseTimeout || cancellationToken.IsCancellationRequested)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Skips ard(4) leading bytes; on little-endian hosts the rest is reversed, so ToInt32 yields
	/// its last four bytes as a big-endian value, and fewer than four throw. Each of the first two
	/// identifiers still holding ard(110) takes responseKey when the identifier ANDed with its mask
	/// is positive; one response may fill both.
	/// </summary>
	private static bool TryAssignPrimaryIdentifiers(ReadOnlySpan<byte> response, CanProtocolBase2 protocol, uint responseKey)
	{
		Span<byte> identifierBytes = new Span<byte>(response.Slice(ConstantLookup.ard(4)).ToArray());
		if (BitConverter.IsLittleEndian)
		{
			identifierBytes.Reverse();
		}

		int identifier = BitConverter.ToInt32(identifierBytes);
		bool assigned = false;
		bool matchesFirst = (identifier & protocol.ParameterIdentifiers[AcceptanceId.ReceiveIdentification0].IdentifierMask) > 0;
		bool matchesSecond = (identifier & protocol.ParameterIdentifiers[AcceptanceId.ReceiveIdentification1].IdentifierMask) > 0;
		IParameterIdentifier first = protocol.ParameterIdentifiers[AcceptanceId.ReceiveIdentification0];
		if ((int)first.UniqueResponseIdentifier == ConstantLookup.ard(110) && matchesFirst)
		{
			first.UniqueResponseIdentifier = responseKey;
			assigned = true;
		}

		IParameterIdentifier second = protocol.ParameterIdentifiers[AcceptanceId.ReceiveIdentification1];
		if ((int)second.UniqueResponseIdentifier == ConstantLookup.ard(110) && matchesSecond)
		{
			second.UniqueResponseIdentifier = responseKey;
			assigned = true;
		}

		return assigned;
	}

	/// <summary>
	/// Uses the same decoding as TryAssignPrimaryIdentifiers, but fills only
	/// ReceiveIdentification2, and only while it still holds ard(110).
	/// </summary>
	private static bool TryAssignSecondaryIdentifier(ReadOnlySpan<byte> response, CanProtocolBase2 protocol, uint responseKey)
	{
		Span<byte> identifierBytes = new Span<byte>(response.Slice(ConstantLookup.ard(4)).ToArray());
		if (BitConverter.IsLittleEndian)
		{
			identifierBytes.Reverse();
		}

		bool matches = (BitConverter.ToInt32(identifierBytes) & protocol.ParameterIdentifiers[AcceptanceId.ReceiveIdentification2].IdentifierMask) > 0;
		if ((int)protocol.ParameterIdentifiers[AcceptanceId.ReceiveIdentification2].UniqueResponseIdentifier == ConstantLookup.ard(110) && matches)
		{
			protocol.ParameterIdentifiers[AcceptanceId.ReceiveIdentification2].UniqueResponseIdentifier = responseKey;
			return true;
		}

		return false;
	}

	/// <summary>
	/// Returns the key of a stored entry whose CP_CanRespUSDTId equals the header read as a uint;
	/// with an empty map the header is never read. Otherwise it picks a random key from 1 to
	/// int.MaxValue - 1 that is not already in the map.
	/// </summary>
	private static uint GetResponseKey(ReadOnlySpan<byte> header)
	{
		foreach (KeyValuePair<uint, IEnumerable<ComParameter>> current in ScannedParameters)
		{
			uint expectedValue = BitConverter.ToUInt32(header);
			if (current.Value.Any(parameter => parameter.ShortName == "CP_CanRespUSDTId" && (uint)parameter.Value == expectedValue))
			{
				return current.Key;
			}
		}

		Random random = new Random();
		uint key;
		do
		{
			key = (uint)random.Next();
		}
		while (key == 0u || ScannedParameters.ContainsKey(key));

		return key;
	}
}
