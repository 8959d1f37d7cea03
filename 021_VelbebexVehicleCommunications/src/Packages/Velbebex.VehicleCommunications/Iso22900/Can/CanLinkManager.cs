/*
 * Starts and stops CAN requests for a small set of acceptance IDs. For each ID it looks up the
 * parameter identifier in the protocol, builds the expected responses, and starts a communication
 * primitive on the logical link mapped to that ID. It records the primitive so a later stop call
 * can end it. Link notifications and the module's lost-connection event are raised again with the
 * manager as sender. The constructor subscribes to both sources, and Dispose unsubscribes,
 * disposes the distinct links and clears the fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Velbebex.VehicleCommunications.Iso22900.Can.ParameterIdentifiers;
using Velbebex.VehicleCommunications.Iso22900.Can.Protocols;

namespace Velbebex.VehicleCommunications.Iso22900.Can;

public sealed class CanLinkManager : IDisposable
{
    /// <summary>
    /// Several acceptance IDs may map to the same link object, which is why subscription and
    /// disposal go through Distinct values.
    /// </summary>
    private IDictionary<AcceptanceId, ComLogicalLink> comLogicalLinks;
    private readonly IIso22900Protocol protocol;
    private Module module;
    private bool disposed;
    /// <summary>
    /// Holds at most one primitive per acceptance ID. A new start overwrites the entry, and only
    /// the two stop methods remove one.
    /// </summary>
    private Dictionary<AcceptanceId, ComPrimitive> activeComPrimitives = new Dictionary<AcceptanceId, ComPrimitive>();
    private EventHandler lostConnection;

    public event EventHandler LostConnection
    {
        add
        {
            // Lock-free add: if another thread swapped the field between the read and the
            // CompareExchange, the loop retries with the fresh value, so concurrent subscriptions
            // are not lost.
            while (true)
            {
                var oldHandler = lostConnection;
                var value2 = (EventHandler)Delegate.Combine(oldHandler, value);
                if (oldHandler == Interlocked.CompareExchange(ref lostConnection, value2, oldHandler))
                {
                    break;
                }
            }
        }
        remove
        {
            // The same retry loop as add, so a concurrent add or remove is not overwritten.
            while (true)
            {
                var oldHandler = lostConnection;
                var value2 = (EventHandler)Delegate.Remove(oldHandler, value);
                if (oldHandler == Interlocked.CompareExchange(ref lostConnection, value2, oldHandler))
                {
                    break;
                }
            }
        }
    }

    private EventHandler<DpduApiEventArgs<ComLogicalLinkEventItem>> linkManagerApiNotification;

    /// <summary>
    /// Uses the same compare-and-swap pattern as LostConnection for link notifications forwarded by
    /// OnApiNotification.
    /// </summary>
    public event EventHandler<DpduApiEventArgs<ComLogicalLinkEventItem>> LinkManagerApiNotification
    {
        add
        {
            while (true)
            {
                var oldHandler = linkManagerApiNotification;
                var value2 = (EventHandler<DpduApiEventArgs<ComLogicalLinkEventItem>>)Delegate.Combine(oldHandler, value);
                if (oldHandler == Interlocked.CompareExchange(ref linkManagerApiNotification, value2, oldHandler))
                {
                    break;
                }
            }
        }
        remove
        {
            while (true)
            {
                var oldHandler = linkManagerApiNotification;
                var value2 = (EventHandler<DpduApiEventArgs<ComLogicalLinkEventItem>>)Delegate.Remove(oldHandler, value);
                if (oldHandler == Interlocked.CompareExchange(ref linkManagerApiNotification, value2, oldHandler))
                {
                    break;
                }
            }
        }
    }

    public CanLinkManager(
        Module module,
        IDictionary<AcceptanceId, ComLogicalLink> comLogicalLinks,
        IIso22900Protocol protocol)
    {
        ArgumentNullException.ThrowIfNull(comLogicalLinks, nameof(comLogicalLinks));
        ArgumentNullException.ThrowIfNull(protocol, nameof(protocol));
        
        this.comLogicalLinks = comLogicalLinks;
        this.protocol = protocol;
        this.module = module;
        // From here the module holds a reference to this manager until Dispose removes the
        // handler.
        this.module.LostConnection += OnLostConnection;

        // Distinct gives a link shared by several IDs only one handler. Without it, each
        // notification would be forwarded once per mapping.
        foreach (var item in comLogicalLinks.Values.Distinct())
        {
            item.UnhandledApiNotification += OnApiNotification;
        }
    }

    public IIso22900Protocol Protocol => protocol;
    
    /// <summary>
    /// Returns false without sending anything when the protocol has no VIN identifier or marks its
    /// response identifier as inapplicable. Otherwise it starts a request with a zero interval and
    /// a count argument of 1, where the polls pass -1.
    /// </summary>
    public bool StartVinRequest()
    {
        if (!Protocol.ParameterIdentifiers.TryGetValue(AcceptanceId.VehicleIdentificationNumber, out var parameterId))
        {
            return false;
        }
    
        if ((int)parameterId.UniqueResponseIdentifier == IParameterIdentifier.ProtocolInapplicable)
        {
            return false;
        }
    
        var expectedResponses = Protocol.GetExpectedResponsesForService(
            parameterId.Service, 
            new[] { parameterId.UniqueResponseIdentifier });
        
        // The indexer throws KeyNotFoundException if the links map lacks the VIN ID, even when the
        // protocol defines it.
        var comPrimitive = comLogicalLinks[AcceptanceId.VehicleIdentificationNumber].StartCommunication(
                parameterId.RequestMessage,
                expectedResponses,
                0,
                1,
                IParameterIdentifier.ProtocolInapplicable,
                0,
                false,
                1);
        // Any earlier VIN primitive is not stopped here; its entry is simply replaced.
        activeComPrimitives[AcceptanceId.VehicleIdentificationNumber] = comPrimitive;
        
        return true;
    }
    
    public bool StartEngineSpeedPoll(TimeSpan scanInterval)
    {
        if (!Protocol.ParameterIdentifiers.TryGetValue(AcceptanceId.EngineRoadSpeed, out var parameterId))
        {
            return false;
        }
    
        if ((int)parameterId.UniqueResponseIdentifier == IParameterIdentifier.ProtocolInapplicable)
        {
            return false;
        }
    
        var expectedResponses = Protocol.GetExpectedResponsesForService(
            parameterId.Service, 
            new[] { parameterId.UniqueResponseIdentifier });
        
        // Stopping first makes a restart replace the running poll instead of leaving an untracked
        // second one on the link.
        StopEngineSpeedPoll();
        // The millisecond cast drops the fraction: an interval of 250.7 ms is sent as 250.
        var comPrimitive = comLogicalLinks[AcceptanceId.EngineRoadSpeed].StartCommunication(
                parameterId.RequestMessage,
                expectedResponses,
                0,
                -1,
                IParameterIdentifier.ProtocolInapplicable,
                (uint)scanInterval.TotalMilliseconds,
                false,
                (uint)AcceptanceId.EngineRoadSpeed);
        activeComPrimitives[AcceptanceId.EngineRoadSpeed] = comPrimitive;
        
        return true;
    }
    
    public bool StartRoadSpeedPoll(TimeSpan scanInterval)
    {
        if (!Protocol.ParameterIdentifiers.TryGetValue(AcceptanceId.VehicleRoadSpeed, out var parameterId))
        {
            return false;
        }
    
        if ((int)parameterId.UniqueResponseIdentifier == IParameterIdentifier.ProtocolInapplicable)
        {
            return false;
        }
    
        var expectedResponses = Protocol.GetExpectedResponsesForService(
            parameterId.Service, 
            new[] { parameterId.UniqueResponseIdentifier });
        
        // Same restart rule as the engine speed poll, applied to the road speed ID.
        StopRoadSpeedPoll();
        var comPrimitive = comLogicalLinks[AcceptanceId.VehicleRoadSpeed].StartCommunication(
                parameterId.RequestMessage,
                expectedResponses,
                0,
                -1,
                IParameterIdentifier.ProtocolInapplicable,
                (uint)scanInterval.TotalMilliseconds,
                false,
                (uint)AcceptanceId.VehicleRoadSpeed);
        activeComPrimitives[AcceptanceId.VehicleRoadSpeed] = comPrimitive;
        
        return true;
    }
    
    public void StopEngineSpeedPoll()
    {
        // The entry is removed only after StopCommunication has been called. If no link exists for
        // the ID, the primitive stays recorded.
        if (activeComPrimitives.TryGetValue(AcceptanceId.EngineRoadSpeed, out var activeComPrimitive))
        {
            if (comLogicalLinks.TryGetValue(AcceptanceId.EngineRoadSpeed, out var link))
            {
                link.StopCommunication(activeComPrimitive);
                activeComPrimitives.Remove(AcceptanceId.EngineRoadSpeed);
            }
        }
    }
    
    public void StopRoadSpeedPoll()
    {
        if (activeComPrimitives.TryGetValue(AcceptanceId.VehicleRoadSpeed, out var activeComPrimitive))
        {
            if (comLogicalLinks.TryGetValue(AcceptanceId.VehicleRoadSpeed, out var link))
            {
                link.StopCommunication(activeComPrimitive);
                activeComPrimitives.Remove(AcceptanceId.VehicleRoadSpeed);
            }
        }
    }
    
    /// <summary>
    /// Iterates every value without Distinct, so a link shared by several IDs has ClearEventQueue
    /// called once per mapping.
    /// </summary>
    public void ClearEventQueue()
    {
        foreach (var link in comLogicalLinks.Values)
        {
            link.ClearEventQueue();
        }
    }
    
    /// <summary>
    /// Passes the link's event arguments through unchanged and replaces only the sender with the
    /// manager.
    /// </summary>
    private void OnApiNotification(object sender, DpduApiEventArgs<ComLogicalLinkEventItem> e)
    {
        linkManagerApiNotification?.Invoke(this, e);
    }

    /// <summary>
    /// The disposed flag makes repeated calls do nothing. With disposing false, the links are
    /// neither unsubscribed nor disposed, and only the fields are cleared.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (!disposed)
        {
            if (disposing)
            {
                foreach (var item in comLogicalLinks.Values.Distinct())
                {
                    item.UnhandledApiNotification -= OnApiNotification;
                    item.Dispose();
                }

                module.LostConnection -= OnLostConnection;
            }

            // Once these fields are cleared, the start and stop methods no longer have maps or a
            // module to work with.
            activeComPrimitives = default;
            comLogicalLinks = default;
            module = default;
            disposed = true;
        }
    }
    
    public void Dispose()
    {
        Dispose(true);
        // Standard dispose pattern: after a full dispose, finalization of this instance is
        // suppressed.
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The module's event is raised again with the manager as sender, so subscribers never see the
    /// module itself.
    /// </summary>
    private void OnLostConnection(object sender, EventArgs e)
    {
        lostConnection?.Invoke(this, e);
    }
}
