/*
 * Discovers ECUs on a CAN bus through a J2534 interface by working through a configured sequence
 * of receive filters in batches. Each ScanForEcus call clears the interface filters, starts as
 * many of the remaining filters as the interface accepts, and broadcasts a UDS
 * ReadDataByIdentifier request. It records each distinct ECU whose response CAN ID matches an
 * active filter, then clears the filters again. The filter enumerator is the cursor shared across
 * calls, so a caller repeats ScanForEcus until IsScanComplete reports true. An interface error, an
 * exhausted enumerator or reaching the ECU limit ends the scan.
 */
using Velbebex.Automotive.Configuration.Iso15765;
using Velbebex.Automotive.OBD.J2534;
using Velbebex.Automotive.OBD.J2534.Protocols;
using Velbebex.Automotive.OBD.J2534.WwhObd;
using Velbebex.Common;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.Linq;
using System.Text;

internal sealed class EcuDiscovery
{
    /// <summary>
    /// Cursor over the configured filters; its position carries over between ScanForEcus calls, so
    /// each batch starts where the previous one stopped.
    /// </summary>
    private readonly Velbebex.Automotive.Configuration.Iso15765.FlowControlFilterEnumerator _filters;
    private readonly WwhObdSession _iface;
    /// <summary>
    /// Rejects duplicate ECUs, while _detectedEcus keeps them in the order they were found.
    /// </summary>
    private readonly HashSet<DetectedEcu> _detectedEcuSet;
    /// <summary>
    /// Zero or negative means there is no limit.
    /// </summary>
    private readonly int _maximumNumberOfEcusToDetect;
    /// <summary>
    /// Compared with the response payload; 0x62 is the UDS positive-response service ID for
    /// ReadDataByIdentifier.
    /// </summary>
    private readonly byte[] _expectedUdsResponseData;
    /// <summary>
    /// Set when the interface rejects a filter with a status other than success or limit-exceeded;
    /// nothing here clears it, so scanning stops for good.
    /// </summary>
    private bool _interfaceError;
    private ImmutableList<DetectedEcu> _detectedEcus;
    /// <summary>
    /// Stays true once any newly detected ECU has answered with the expected response bytes.
    /// </summary>
    private bool _detectedObdEcu;

    public EcuDiscovery(WwhObdIso15765AdvancedConfiguration configuration, WwhObdSession iface)
    {
        _filters = configuration.EcuRangeFiltersEnumerator;
        // Advances onto the first filter so that Current is ready when the first batch is
        // configured.
        _filters.MoveNext();
        _iface = iface;
        _detectedEcuSet = new HashSet<DetectedEcu>();
        _maximumNumberOfEcusToDetect = configuration.MaximumEcuDetectionCount;
        _expectedUdsResponseData = new byte[] { 0x62, 0x00, 0x00 };
        _detectedEcus = ImmutableList<DetectedEcu>.Empty;
    }
    /// <summary>
    /// Reports the interface-error flag, which is set in ConfigureInterfaceWithNextFilterSet.
    /// </summary>
    public bool IsFilterActive()
    {
        return _interfaceError;
    }
    private void SetInterfaceError(bool value)
    {
        _interfaceError = value;
    }
    /// <summary>
    /// Complete when the filters are exhausted, an interface error occurred or the ECU limit is
    /// reached, matching the early exits of ScanForEcus.
    /// </summary>
    public bool IsScanComplete()
    {
        if (!_filters.EnumerationIsComplete && !IsFilterActive())
        {
            return IsEcuLimitReached();
        }
        return true;
    }

    /// <summary>
    /// Example: with a limit of 8 and 8 ECUs found this returns true; with a limit of 0 it returns
    /// false no matter how many were found.
    /// </summary>
    public bool IsEcuLimitReached()
    {
        if (_maximumNumberOfEcusToDetect > 0)
        {
            return _detectedEcus.Count >= _maximumNumberOfEcusToDetect;
        }
        return false;
    }

    public ImmutableList<DetectedEcu> GetDetectedEcus()
    {
        return _detectedEcus;
    }
    private void SetDetectedEcus(ImmutableList<DetectedEcu> value)
    {
        _detectedEcus = value;
    }
    public bool HasFoundNewEcus()
    {
        return _detectedObdEcu;
    }
    private void SetDetectedObdEcu(bool value)
    {
        _detectedObdEcu = value;
    }
    /// <summary>
    /// Runs one batch. It returns false without touching the interface when scanning cannot
    /// continue; otherwise it returns whether the batch was configured.
    /// </summary>
    public bool ScanForEcus()
    {
        if (_filters.EnumerationIsComplete || IsFilterActive())
        {
            return false;
        }
        if (IsEcuLimitReached())
        {
            Tracer.WriteInfo("Maximum Number of ECUs Detected", "", true, false, "J2534WwhObdEcuDetectionSourceFactory", "J2534WwhObdEcuDetectionSource", 150);
            return false;
        }

        var result = ConfigureInterfaceWithNextFilterSet();
        if (result)
        {
            SendObdBroadcastRequestAndListenForResponses();
        }
        // Runs whether or not configuration succeeded, so filters from a failed or finished batch
        // do not stay on the interface.
        ResetInterfaceFiltersToPassAll();
        return result;
    }
    internal void LogDetectedEcus()
    {
        var builder = new StringBuilder();
        ImmutableList<DetectedEcu> detectedEcus = GetDetectedEcus();
        var needSeparator = false;
        // Each ECU's IDs are written in hexadecimal with invariant culture, and entries are
        // separated by "; ".
        foreach (var ecu in detectedEcus)
        {
            if (needSeparator)
            {
                builder.Append("; ");
            }

            builder.Append(FormattableString
                .Invariant($", Send:{ecu.CanIdForOutgoingMessages:X}, Receive:{ecu.CanIdForIncomingMessages:X}"));
            needSeparator = true;
        }

        Tracer.WriteInfo(
            $"Detected ECU IDs{builder}",
            "", true, false,
             "WwhObd", "LogDetectedEcuList", 151);
    }

    /// <summary>
    /// Starts filters from the enumerator's current position until the interface refuses more. Only
    /// a successfully started filter advances the enumerator, so a filter refused with
    /// ERR_EXCEEDED_LIMIT stays current and opens the next batch. Example: with six filters
    /// remaining and an interface that takes four, the first call starts four and returns true. The
    /// next call starts the last two and stops when the enumerator completes.
    /// </summary>
    private bool ConfigureInterfaceWithNextFilterSet()
    {
        ResetInterfaceFiltersToPassAll();
        while (!_filters.EnumerationIsComplete && _filters.Current != null)
        {
            AcceptedMessagesFilter currentFilter = _filters.Current;

            switch (_iface.StartFilter(currentFilter))
            {
                // Any status other than success or limit-exceeded sets the error flag, which
                // blocks all later scans.
                default:
                    {
                        SetInterfaceError(true);
                        var error = _iface.GetLastErrorMessageFromApi();
                        Tracer.WriteInfo(
                            $"The interface does not support more than 4 CAN Filters, The Api Message is {error} so we have to return false",
                            "", true, false,
                            "WwhObd", "ConfigureInterfaceWithNextFilterSet", 60);
                        return false;
                    }
                case PassThruError.STATUS_NOERROR:
                    _filters.MoveNext();
                    break;
                // The batch is full, so the filters started so far are used for this broadcast.
                case PassThruError.ERR_EXCEEDED_LIMIT:
                    return true;
            }
        }
        return true;
    }

    private void ResetInterfaceFiltersToPassAll()
    {
        _iface.ClearFilters();
    }

    /// <summary>
    /// Only responses whose CAN ID and ID size match an active filter count as ECUs; the other IDs
    /// are collected only for logging.
    /// </summary>
    private void SendObdBroadcastRequestAndListenForResponses()
    {
        List<ActiveJ2534MessageFilter> activeMessageFilters = _iface.GetActiveMessageFilters();
        // No broadcast is sent when no filter was started.
        if (activeMessageFilters.Count == 0)
        {
            return;
        }
        Tracer.WriteInfo($"There are {activeMessageFilters.Count} active filters.", "", true, false, "WwhObd", "SendObdBroadcastRequestAndListenForResponses", 152);
        var joined = string.Join(", ", activeMessageFilters.Select(q => q.FilterParameters?.AcceptedResponseAddress.ToString("X", CultureInfo.InvariantCulture) + ":" + q.FilterParameters?.FlowControlAddress.ToString("X", CultureInfo.InvariantCulture)).ToList());
        Tracer.WriteInfo($"Current Filters are {joined}", "", true, false, "WwhObd", "SendObdBroadcastRequestAndListenForResponses", 153);
        PassThruMessage request = _iface.CreateUdsReadDataByIdentifierBroadcastRequest(0x00, null);
        var matchedResponseIds = new HashSet<uint>();
        // If no reader is returned, the loop below ends on its first pass.
        J2534MessageReader? response = _iface.SendMessage(request, 156U, 156U);
        var unmatchedResponseIds = new HashSet<uint>();
        while (true)
        {
            var possibleResponse = response?.ReadMessage();
            if (possibleResponse == null)
            {
                break; //no more responses
            }
            PassThruMessage message = possibleResponse.Value;
            // Responses that use extended addressing are ignored.
            if (message.ReceivedMessageUsesExtendedAddressing)
            {
                continue;
            }
            var source = message.ReceivedMessageCanId;
            if (source == null)
            {
                continue;
            }

            var sourceId = source.Value;

            // The matching filter supplies the ECU's send and receive CAN IDs for DetectedEcu.
            int indexOfMatchingFilter = activeMessageFilters.FindIndex(exp =>
                exp.FilterParameters != null &&
                exp.FilterParameters.AcceptedResponseAddress == sourceId &&
                exp.FilterParameters.IdSize == message.ReceivedMessageCanIdSize);

            if (indexOfMatchingFilter < 0)
            {
                unmatchedResponseIds.Add(sourceId);
                continue;
            }
            matchedResponseIds.Add(sourceId);

            var detectedEcu = new DetectedEcu(activeMessageFilters[indexOfMatchingFilter].FilterParameters);

            // A repeat response from an ECU already found, in this batch or an earlier one, is
            // counted as matched but not added again.
            if (!_detectedEcuSet.Add(detectedEcu))
            {
                continue;
            }
            SetDetectedEcus(_detectedEcus.Add(detectedEcu));
            Tracer.WriteInfo($"Detected A Unique ECU, Send CAN ID:{detectedEcu.CanIdForOutgoingMessages:X}, Receive CAN ID:{detectedEcu.CanIdForIncomingMessages:X}",
                "", true, false, "WwhObd", "SendObdBroadcastRequestAndListenForResponses", 10);
            var detectedObd = EcuSupportsObdProtocol(message);
            // Operator precedence binds the hex data to the "UDS" branch only, so an OBD response
            // logs just " OBD".
            Tracer.WriteInfo(detectedObd ? " OBD" : "UDS" + message.GetDataAsHexString(1),
                "", true, false, "WwhObd", "SendObdBroadcastRequestAndListenForResponses", 158);
            // ORed in so that one OBD-capable ECU keeps the flag true for the rest of the scan.
            SetDetectedObdEcu(this.HasFoundNewEcus() || detectedObd);
        }
        LogResponseMatches(activeMessageFilters, matchedResponseIds, unmatchedResponseIds);
    }

    /// <summary>
    /// Skips the first four bytes, which hold the CAN ID in a J2534 CAN message, and compares the
    /// next bytes with _expectedUdsResponseData. Example: a message of at least 7 bytes whose bytes
    /// 4 to 6 are 62 00 00 returns true, and a shorter message returns false.
    /// </summary>
    private bool EcuSupportsObdProtocol(PassThruMessage passThruMessage)
    {
        var supportsObd = false;
        if (passThruMessage.ProtocolSupportsCanId)
        {
            var data = _expectedUdsResponseData;
            var minimumDataSizeToCompare = 4 + data.Length;
            if (passThruMessage.Data != null &&
                passThruMessage.DataSize >= minimumDataSizeToCompare &&
                !passThruMessage.ReceivedMessageUsesExtendedAddressing)
            {
                supportsObd = passThruMessage.Data.Skip(4).Take(data.Length).SequenceEqual(data);
            }
        }

        return supportsObd;
    }

    /// <summary>
    /// Only logs. Its counts are of distinct CAN IDs rather than individual responses, because both
    /// collections are sets.
    /// </summary>
    private void LogResponseMatches(List<ActiveJ2534MessageFilter> activeMessageFilters
        , HashSet<uint> matchedResponseIds, HashSet<uint> unmatchedResponseIds)
    {
        var matchedCount = matchedResponseIds.Count;
        var unmatchedCount = unmatchedResponseIds.Count;
        Tracer.WriteInfo($"{matchedCount} responses matched the {activeMessageFilters.Count} active filters", "", true, false,
            "WwhObd", "BeforeFilterRemoval", 160);
        Tracer.WriteInfo("Matched response IDs: " + string.Join(", ", matchedResponseIds.Select(id => id.ToString("X", CultureInfo.InvariantCulture)).ToList()), "", true, false,
            "WwhObd", "BeforeFilterRemoval", 161);
        Tracer.WriteInfo($"{unmatchedCount} responses did not match the {activeMessageFilters.Count} active filters", "", true, false,
            "WwhObd", "BeforeFilterRemoval", 163);
        Tracer.WriteInfo("Unmatched response IDs: " + string.Join(", ", unmatchedResponseIds.Select(id => id.ToString("X", CultureInfo.InvariantCulture)).ToList()), "", true, false,
            "WwhObd", "BeforeFilterRemoval", 164);
        Tracer.WriteInfo($"Total Ecus Found = {GetDetectedEcus().Count}", "", true, false,
            "WwhObd", "BeforeFilterRemoval", 165);
    }
}
