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

/// <summary>
/// Determines the CAN protocol by trying the standard and then the extended protocol configuration.
/// </summary>
internal sealed class ProtocolDeterminer : IScanSequence
{
    /// <summary>
    /// How long to wait for responses after the communications requests are sent (ms).
    /// </summary>
    private static readonly TimeSpan WaitForResponsesTime = TimeSpan.FromMilliseconds(500);

    /// <summary>
    /// A collection that maps a protocol's unique request identifiers to the protocol's communications parameters.
    /// </summary>
    private static readonly IDictionary<uint, IEnumerable<ComParameter>> DiscoveredProtocols =
        new Dictionary<uint, IEnumerable<ComParameter>>();

    /// <summary>
    /// Determines the protocol by trying the known protocol configurations.
    /// </summary>
    /// <param name="module">The module that will be communicated with.</param>
    /// <param name="connectProfile">The Link-Layer that will be used for initial communication.</param>
    /// <param name="cancellationToken">The object that propagates notification that operations should be canceled.</param>
    /// <remarks>
    /// If a known response is found, a new <see cref="CanLinkManager"/> is returned that configures the link with the known communications parameters.
    /// </remarks>
    /// <exception cref="OperationCanceledException">The token has had cancellation requested.
    /// 
    /// - OR -
    /// 
    /// The associated <see cref="CancellationTokenSource"/> has been disposed.</exception>
    /// <returns>
    /// A new <see cref="CanLinkManager"/> instance that represents the link layers needed for normal method vehicle communications, or <c>null</c> if we couldn't determine the protocol.
    /// </returns>
    public CanLinkManager DetermineProtocol(
        Module module,
        uint connectProfile,
        CancellationToken cancellationToken)
    {
        // Set only when a link is passed to CanLinkManager, which then owns it; otherwise the
        // finally blocks dispose the link, also when TryOpen throws. The flag stays false after a
        // failed first attempt, so the second block relies on it too.
        var linkHandedOver = false;
        Tracer.WriteInfo(EncodedStrings.GetString(32052));
        var device = new CanStandardProtocol();
        var connection0000 = module.CreateComLogicalLink(connectProfile, CreateComLogicalLinkFlags.None);
        try
        {
            if (TryOpen(connection0000, device, cancellationToken))
            {
                linkHandedOver = true;
                // All three acceptance IDs share the one link.
                Dictionary<AcceptanceId, ComLogicalLink> ids = new()
                {
                    [AcceptanceId.ResponseId] = connection0000,
                    [AcceptanceId.Iso27145RelatedResponseId] = connection0000,
                    [AcceptanceId.J1939ResponseId] = connection0000
                };

                return new CanLinkManager(module, ids, device);
            }
        }
        finally
        {
            if (!linkHandedOver)
            {
                connection0000.Dispose();
            }
        }

        // The extended configuration is tried on a new link only after the standard one was
        // rejected and its link disposed.
        var device4 = new CanExtendedProtocol();
        var connection01x = module.CreateComLogicalLink(connectProfile, CreateComLogicalLinkFlags.None);
        try
        {
            if (TryOpen(connection01x, device4, cancellationToken))
            {
                linkHandedOver = true;
                Dictionary<AcceptanceId, ComLogicalLink> ids = new()
                {
                    [AcceptanceId.ResponseId] = connection01x,
                    [AcceptanceId.Iso27145RelatedResponseId] = connection01x,
                    [AcceptanceId.J1939ResponseId] = connection01x
                };

                return new CanLinkManager(module, ids, device4);
            }
        }
        finally
        {
            if (!linkHandedOver)
            {
                connection01x?.Dispose();
            }
        }
        
        Tracer.WriteInfo(".  The in-use emissions protocol is probably ISO 15031-5 (PCI) and not ISO 27145-12.");

        // Neither configuration produced a response.
        return null;
    }
    
    /// <summary>
    /// Configures the connection for a protocol and scans for responses.
    /// </summary>
    /// <param name="connection">The connection used for CAN vehicle communications.</param>
    /// <param name="device">The protocol device that is scanning for specific responses.</param>
    /// <param name="cancellationToken">The object that propagates notification that operations should be canceled.</param>
    /// <returns><c>true</c> if the response was determined; <c>false</c> if it's not.</returns>
    /// <exception cref="OperationCanceledException">The token has had cancellation requested.
    /// 
    /// - OR -
    /// 
    /// The associated <see cref="CancellationTokenSource"/> has been disposed.</exception>
    /// <seealso cref="ComLogicalLink"/>
    private static bool TryOpen(
        ComLogicalLink connection,
        CanProtocolBase device,
        CancellationToken cancellationToken)
    {
        Tracer.WriteInfo(".  Trying " + device.Name + "...");

        // Init and timing parameters are applied before the link is connected and before any
        // request is sent.
        connection.SetComParameters([.. device.InitComParameters]);
        connection.SetComParameterValues(uint.MaxValue, [.. device.TimingComParameters], cancellationToken);
        cancellationToken.ThrowIfCancellationRequested();

        // Only a closed link is connected; each attempt in DetermineProtocol passes a newly
        // created one.
        if (connection.State == ComLogicalLinkState.Closed)
        {
            Tracer.WriteInfo(EncodedStrings.GetString(31713));
            connection.Connect();
        }

        cancellationToken.ThrowIfCancellationRequested();

        connection.StartCommunication(new byte[] { 0x01, 0x00 }, device.GetExpectedResponses(), TransmitFlags.EnableExtraInfo, 1, -1, 0, false, 0);

        if (!WaitForResponsesMessages(connection, cancellationToken))
        {
            return false;
        }

        Tracer.WriteInfo(".   Learning protocols...");

        // Drains the remaining replies to the 0x01 request, which start with 0x41 (0x01 + 0x40),
        // before the 0x09 request is sent; its replies start with 0x49.
        AddProtocolsFoundDuringScan(connection, device, cancellationToken);
        connection.StartCommunication(new byte[] { 0x09, 0x00 }, device.GetExpectedResponses(), TransmitFlags.EnableExtraInfo, 1, -1, 0, false, 0);
        AddProtocolsFoundDuringScan(connection, device, cancellationToken);

        // No response matched a mask, so this configuration is rejected; the dictionary is already
        // empty on this path.
        if (DiscoveredProtocols.Count == 0)
        {
            Tracer.WriteInfo(EncodedStrings.GetString(31167) + device.Name + "...");
            return false;
        }

        // Each discovered key gets the filter parameters built from its response header.
        foreach (var group in DiscoveredProtocols)
        {
            connection.SetComParameterValues(group.Key, [.. group.Value], cancellationToken);
        }

        Tracer.WriteInfo($"{EncodedStrings.GetString(30951)}{DiscoveredProtocols.Count}{EncodedStrings.GetString(30907)}");
        // DiscoveredProtocols is static, so it is emptied once its parameters are applied; the
        // next TryOpen call has to start with it empty.
        DiscoveredProtocols.Clear();
        connection.SetComParameter(EncodedStrings.GetString(30867), (uint)1);
        connection.SetComParameter(EncodedStrings.GetString(30894), (uint)0);
        connection.UpdateComParameters();

        Tracer.WriteInfo(".  Done scanning " + device.Name + ".");

        return true;
    }

    /// <summary>
    /// Waits for the first response after the request is sent.
    /// </summary>
    /// <param name="connection">The connection used for CAN vehicle communications.</param>
    /// <param name="cancellationToken">The object that propagates notification that operations should be canceled.</param>
    /// <returns><c>true</c> if the message was matched; <c>false</c> if it's not.</returns>
    /// <exception cref="OperationCanceledException">The token has had cancellation requested.
    /// 
    /// - OR -
    /// 
    /// The associated <see cref="CancellationTokenSource"/> has been disposed.</exception>
    private static bool WaitForResponsesMessages(ComLogicalLink connection, CancellationToken cancellationToken)
    {
        var watch = Stopwatch.StartNew();

        while (true)
        {
            var eventItem = connection.GetEventItem();
            
            if (eventItem is not null)
            {
                var event_ = eventItem;
                
                if (event_.EventType == ComLogicalLinkEvent.Result)
                {
                    if (event_.ResultData is { } resultData)
                    {
                        // Only a result flagged AllowNfToBeGenerated ends the wait; other results
                        // are logged and polling goes on. AddProtocolsFoundDuringScan skips these
                        // flagged results and collects the rest.
                        if (resultData.RxFlag.HasFlag(ReceiveFlags.AllowNfToBeGenerated))
                        {
                            connection.RestoreComParameters();

                            // The cast throws InvalidCastException if the parameter is not a
                            // TypedPduParameter<uint>.
                            var parameter = (TypedPduParameter<uint>)connection.GetComParameterByName(EncodedStrings.GetString(25927));
                            Tracer.WriteInfo($"{EncodedStrings.GetString(25628)}{parameter.GetTypedValue()}{EncodedStrings.GetString(25874)}");
                            return true;
                        }
                    }

                    Tracer.WriteWarning(".  Failed to receive a harmonized response.  Getting event buffer errors...");
                }
                else if (event_.EventType == ComLogicalLinkEvent.Error)
                {
                    // An error event without ErrorData is ignored and polling continues.
                    if (event_.ErrorData is {} e)
                    {
                        Tracer.WriteInfo(".  Error " + EnumTools.GetDescription(e.ErrorCodeId) + " .  Ending...");
                        return false;
                    }
                }
            }

            cancellationToken.ThrowIfCancellationRequested();

            // The 500 ms limit is only checked after a poll that returned no event, so a steady
            // flow of events keeps the loop running past it.
            if (eventItem != null || watch.Elapsed < WaitForResponsesTime)
            {
                continue;
            }
            
            Tracer.WriteWarning(".  Timed out waiting for a response.");
            return false;
        }
    }

    /// <summary>
    /// Add any protocols found while scanning for the response.
    /// </summary>
    /// <param name="connection">The connection used for CAN vehicle communications.</param>
    /// <param name="device">The protocol device that is scanning for a response.</param>
    /// <param name="cancellationToken">The object that propagates notification that operations should be canceled.</param>
    /// <seealso cref="ComLogicalLink"/>
    /// <seealso cref="ResultData"/>
    private static void AddProtocolsFoundDuringScan(
        ComLogicalLink connection,
        CanProtocolBase device,
        CancellationToken cancellationToken)
    {
        var watch = Stopwatch.StartNew();

        while (true)
        {
            var eventItem = connection.GetEventItem();

            if (eventItem is { } item)
            {
                var comLogicalLinkEventItem = item;
                
                if (comLogicalLinkEventItem.EventType == ComLogicalLinkEvent.Result)
                {
                    if (comLogicalLinkEventItem.ResultData is { } resultData)
                    {
                        if (!resultData.RxFlag.HasFlag(ReceiveFlags.AllowNfToBeGenerated))
                        {
                            var messageData = resultData.Data.Span;
                            var extraInfo = resultData.ExtraInfo;
                            var responseData = extraInfo.HasValue
                                ? new Span<byte>(extraInfo.Value.HeaderBytes.Span.ToArray())
                                : default;

                            // Exactly five header bytes are expected. Without ExtraInfo the span
                            // is empty and ends up here too; such results are logged and skipped.
                            if (responseData.Length != 5)
                            {
                                Tracer.WriteWarning($"..Unexpected length with flag: {resultData.RxFlag}.");
                                Tracer.WriteBytes(responseData, ByteLogPrefix.Received);
                            }
                            else
                            {
                                if (BitConverter.IsLittleEndian)
                                {
                                    // Reverses a private copy of the header bytes, so ExtraInfo is
                                    // left as it was. On a little-endian host, header AA BB CC DD
                                    // EE becomes EE DD CC BB AA, and HashCode then reads its first
                                    // four bytes as 0xBBCCDDEE.
                                    responseData.Reverse();
                                }

                                // ReSharper disable once InvertIf
                                if (messageData.Length > 0 && messageData[0] == 0x41)
                                {
                                    var id = HashCode(responseData);

                                    if (ValidateMask(messageData, device, id) &&
                                        !DiscoveredProtocols.ContainsKey(id))
                                    {
                                        var iso27145Parameters =
                                            device.GetFilterComParameters(responseData);

                                        DiscoveredProtocols.Add(id, iso27145Parameters);
                                    }

                                    // Once both the ResponseId and Iso27145RelatedResponseId slots
                                    // hold an ID, the scan stops early; uint.MaxValue marks a slot
                                    // still unassigned.
                                    if (device.ParameterIdentifiers[AcceptanceId.ResponseId]
                                            .UniqueResponseIdentifier != uint.MaxValue
                                        && device.ParameterIdentifiers[AcceptanceId.Iso27145RelatedResponseId]
                                            .UniqueResponseIdentifier != uint.MaxValue)
                                    {
                                        return;
                                    }
                                }
                                else if (messageData.Length > 0 && messageData[0] == 0x49)
                                {
                                    var id = HashCode(responseData);

                                    if (ValidateJ1939Mask(messageData, device, id) &&
                                        !DiscoveredProtocols.ContainsKey(id))
                                    {
                                        var iso27145Parameters =
                                            device.GetFilterComParameters(responseData);

                                        DiscoveredProtocols.Add(id, iso27145Parameters);
                                    }

                                    // Stops early once the J1939ResponseId slot is assigned.
                                    if (device.ParameterIdentifiers[AcceptanceId.J1939ResponseId]
                                            .UniqueResponseIdentifier != uint.MaxValue)
                                    {
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Keeps draining while events arrive; after an empty poll it stops once 500 ms have
            // passed. Cancellation here ends the loop without throwing, unlike in
            // WaitForResponsesMessages.
            if (eventItem is not null && !cancellationToken.IsCancellationRequested)
            {
                continue;
            }

            if (watch.Elapsed >= WaitForResponsesTime || cancellationToken.IsCancellationRequested)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Validates the ID against a <see cref="CanProtocolBase"/> device's parameter identifiers.
    /// </summary>
    /// <param name="data">The data to validate.</param>
    /// <param name="device">The protocol device that is scanning for responses.</param>
    /// <param name="id">The ID.</param>
    /// <returns><c>true</c> if the <see cref="IParameterIdentifier.UniqueResponseIdentifier"/> was matched; <c>false</c> if it is not.</returns>
    private static bool ValidateMask(ReadOnlySpan<byte> data, CanProtocolBase device, uint id)
    {
        // Skips the first two bytes and copies the rest, so the reversal leaves the caller's data
        // alone. With exactly four bytes left, e.g. data 41 00 BE 1F A8 13, the slice BE 1F A8 13
        // is read big-endian as 0xBE1FA813 on a little-endian host. Fewer than four bytes left
        // makes ToInt32 throw.
        var comparison = new Span<byte>(data.Slice(2).ToArray());

        if (BitConverter.IsLittleEndian)
        {
            comparison.Reverse();
        }

        var number = BitConverter.ToInt32(comparison);
        var matchesResponseIdMask = (number & device.ParameterIdentifiers[AcceptanceId.ResponseId].IdentifierMask) > 0;
        var matchesIso27145RelatedMask = (number & device.ParameterIdentifiers[AcceptanceId.Iso27145RelatedResponseId].IdentifierMask) > 0;
        var ret = false;

        // This is the ResponseId entry. A slot still at uint.MaxValue is claimed by the first
        // response whose bits overlap its mask. One response may claim both slots, and true is
        // returned if either was claimed. Claimed slots stay on the device instance.
        var j1939 = device.ParameterIdentifiers[AcceptanceId.ResponseId];
        
        if (j1939.UniqueResponseIdentifier == uint.MaxValue && matchesResponseIdMask)
        {
            j1939.UniqueResponseIdentifier = id;
            ret = true;
        }

        var i27145Related = device.ParameterIdentifiers[AcceptanceId.Iso27145RelatedResponseId];

        if (i27145Related.UniqueResponseIdentifier == uint.MaxValue && matchesIso27145RelatedMask)
        {
            i27145Related.UniqueResponseIdentifier = id;
            ret = true;
        }

        return ret;
    }

    /// <summary>
    /// Validates the J1939 ID against a <see cref="CanProtocolBase"/> device's parameter identifiers.
    /// </summary>
    /// <param name="data">The data to validate.</param>
    /// <param name="device">The protocol device that is scanning for responses.</param>
    /// <param name="id">The ID.</param>
    /// <returns><c>true</c> if the <see cref="IParameterIdentifier.UniqueResponseIdentifier"/> was matched; <c>false</c> if it is not.</returns>
    private static bool ValidateJ1939Mask(ReadOnlySpan<byte> data, CanProtocolBase device, uint id)
    {
        // Same byte handling as ValidateMask. Returns false if the J1939ResponseId slot is already
        // claimed or the mask does not match.
        var comparison = new Span<byte>(data.Slice(2).ToArray());

        if (BitConverter.IsLittleEndian)
        {
            comparison.Reverse();
        }

        var number = BitConverter.ToInt32(comparison);
        var matchesJ1939ResponseIdMask = (number & device.ParameterIdentifiers[AcceptanceId.J1939ResponseId].IdentifierMask) > 0;

        if (device.ParameterIdentifiers[AcceptanceId.J1939ResponseId].UniqueResponseIdentifier != uint.MaxValue || !matchesJ1939ResponseIdMask)
        {
            return false;
        }

        device.ParameterIdentifiers[AcceptanceId.J1939ResponseId].UniqueResponseIdentifier = id;
        return true;
    }

    /// <summary>
    /// Gets an ID for a new entry in <see cref="DiscoveredProtocols"/>.
    /// </summary>
    /// <param name="idNibbles">Data from the vehicle, in the form expected by the caller.</param>
    /// <returns>The key of an existing entry with the same response ID, or a new key that does not clash with an existing entry in <see cref="DiscoveredProtocols"/>.</returns>
    private static uint HashCode(ReadOnlySpan<byte> idNibbles)
    {
        // Do we already know this one?
        foreach (var kerson in DiscoveredProtocols)
        {
            // Returns the existing key when a discovered entry already carries this value as
            // CP_CanRespUSDTId, so one response ID never gets two entries and the caller's
            // ContainsKey check skips adding it again. Only the first four bytes are read; the
            // caller always passes five.
            var expectedValue = BitConverter.ToUInt32(idNibbles);
            var hasId = kerson.Value.Any(x =>
                x.ShortName == "CP_CanRespUSDTId" && (uint)x.Value == expectedValue);

            if (hasId)
            {
                return kerson.Key;
            }
        }

        // Generate a random HashCode for this new item being added
        var random = new Random();
        uint id;

        // Ensure a non-zero and unique Id
        while (true)
        {
            // Random.Next returns 0 to int.MaxValue - 1, so a generated key is at most 0x7FFFFFFE
            // and never equals uint.MaxValue, the key TryOpen passes with the timing parameters.
            // Zero is rejected below, and a key already in use is drawn again.
            id = (uint)random.Next();

            if (id != 0)
            {
                if (!DiscoveredProtocols.ContainsKey(id))
                {
                    break;
                }
            }
        }

        return id;
    }
}
