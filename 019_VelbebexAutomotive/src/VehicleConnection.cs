/*
 * Wraps an opened diagnostic module as a vehicle link that reports the VIN, engine speed and road
 * speed. TestVehicleConnection has to succeed first: it obtains a CAN link manager, either a
 * custom one by id or through the scan sequence of the legacy resource's standard protocol, and
 * subscribes to its notifications. Each read-parameter response then passes through
 * OnLinkManagerNotification, which keeps the trailing bytes of the payload, converts them and
 * routes the value to the VIN property or the speed events. Polling and VIN requests reach the
 * link only while a link manager exists. Disconnect cancels detection, detaches and disposes the
 * link manager and raises Disconnected, and Dispose then also releases the token source and the
 * module.
 */
using System;
using System.Linq;
using System.Threading;
using QuavoRix.EventTypes;
using Velbebex.Automotive.VehicleCommunicationInterfaceApi;
using Velbebex.Common;
using Velbebex.VehicleCommunications;
using Velbebex.VehicleCommunications.Iso22900;
using Velbebex.VehicleCommunications.Iso22900.Can;
using Velbebex.VehicleCommunications.Iso22900.Can.ParameterIdentifiers;
using Velbebex.VehicleCommunications.Iso22900.Can.ScanSequences;
using Velbebex.VehicleCommunications.Iso22900.Files;
using Velbebex.VehicleCommunications.Iso22900.Files.ModuleDescriptionFile;
using Velbebex.VehicleCommunications.Iso22900.Files.VehiclePduDefinitionsFile;
using Protocol = Velbebex.VehicleCommunications.Iso22900.Files.ModuleDescriptionFile.Protocol;
using Resource = Velbebex.VehicleCommunications.Iso22900.Files.ModuleDescriptionFile.Resource;

sealed class VehicleConnection : IConnectedVehicleCommunicationInterface, IVehicleCommunicationInterface, IDisposable, INotifyVinChanged, IConfigurableScanInterval
{
    public string Name { get; }
    /// <summary>
    /// This flag records only the last StartScanning or StopScanning call. It is set even when no
    /// link manager exists, so a true value does not prove that polling is running.
    /// </summary>
    bool isScanning;
    public bool IsScanning() => isScanning;
    void SetScanning(bool scanning)
    {
        this.isScanning = scanning;
    }

    /// <summary>
    /// This token is passed to protocol detection in TestVehicleConnection and cancelled by
    /// Disconnect. It is never recreated, so after a disconnect any later detection receives an
    /// already-cancelled token.
    /// </summary>
    private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

    /// <summary>
    /// Starting empty means the first VIN received differs from the stored value and raises
    /// VinChanged.
    /// </summary>
    string _vin = string.Empty;

    event EventHandler VinChangedEvent;
    public string VehicleIdentificationNumber
    {
        get => this._vin;
        private set
        {
            // The event fires only on a real change, so repeated identical VIN responses raise
            // nothing.
            if (this._vin == value)
            {
                return;
            }

            this._vin = value;
            // Copying the delegate to a local before the null check keeps a concurrent handler
            // removal from turning the invocation into a null call.
            EventHandler changedEvent = this.VinChangedEvent;
            if (!(changedEvent == null))
            {
                changedEvent(this, EventArgs.Empty);
            }
        }
    }

    public event EventHandler VinChanged
    {
        add => this.VinChangedEvent = (EventHandler)Delegate.Combine(this.VinChangedEvent, value);
        remove => this.VinChangedEvent = (EventHandler)Delegate.Remove(this.VinChangedEvent, value);
    }

    private event EventHandler<ValueCapturedEventArgs<double>> EngineSpeedCaptured;

    /// <summary>
    /// Handlers are combined by hand into the private delegate. OnLinkManagerNotification invokes
    /// it with each converted engine-speed value.
    /// </summary>
    public void AddEngineSpeedHandler(EventHandler<ValueCapturedEventArgs<double>> handler) =>
        this.EngineSpeedCaptured = (EventHandler<ValueCapturedEventArgs<double>>)Delegate
            .Combine((Delegate)this.EngineSpeedCaptured, (Delegate)handler);

    public void RemoveEngineSpeedHandler(EventHandler<ValueCapturedEventArgs<double>> handler) =>
        this.EngineSpeedCaptured = (EventHandler<ValueCapturedEventArgs<double>>)Delegate
            .Remove((Delegate)this.EngineSpeedCaptured, (Delegate)handler);

    private event EventHandler<ValueCapturedEventArgs<double>> RoadSpeedCaptured;

    public void AddRoadSpeedHandler(EventHandler<ValueCapturedEventArgs<double>> handler) =>
        this.RoadSpeedCaptured = (EventHandler<ValueCapturedEventArgs<double>>)Delegate.Combine(
            (Delegate)this.RoadSpeedCaptured, (Delegate)handler);

    public void RemoveRoadSpeedHandler(EventHandler<ValueCapturedEventArgs<double>> handler) =>
        this.RoadSpeedCaptured = (EventHandler<ValueCapturedEventArgs<double>>)Delegate.Remove(
            (Delegate)this.RoadSpeedCaptured, (Delegate)handler);

    private event EventHandler DisconnectedEvent;

    public event EventHandler Disconnected
    {
        add => this.DisconnectedEvent = (EventHandler)Delegate.Combine(this.DisconnectedEvent, value);
        remove => this.DisconnectedEvent = (EventHandler)Delegate.Remove(this.DisconnectedEvent, value);
    }

    /// <summary>
    /// Defaults to 50 ms. The first constructor overwrites it and the legacy constructor keeps it.
    /// It is read only in StartScanning, so a change made while polling takes effect at the next
    /// start.
    /// </summary>
    public TimeSpan ScanInterval { get; set; } = TimeSpan.FromMilliseconds(50.0);

    /// <summary>
    /// Neither argument is used. The call only starts a request, the VIN arrives later through
    /// OnLinkManagerNotification and VinChanged, and without a link manager nothing happens.
    /// </summary>
    public void AcquireVin(VinAcquisitionMethods vinAcquisitionMethods, bool clearMessageBuffer)
    {
        CanLinkManager canLinkManager = this.linkManager;
        if (canLinkManager == null)
        {
            return;
        }

        canLinkManager.StartVinRequest();
    }

    public void Dispose()
    {
        // The link manager is disposed and Disconnected is raised first, while the module it was
        // created from is still open. The token source and the module are released after that.
        this.Disconnect();
        CancellationTokenSource cancellationTokenSource = this.cancellationTokenSource;
        if (cancellationTokenSource == null)
        {
        }
        else
        {
            cancellationTokenSource.Dispose();
        }

        Module module = this.module;
        if (module == null)
        {
        }
        else
        {
            module.Dispose();
        }

        this.module = null;
    }


    readonly ModuleDescriptionFile moduleDescriptionFile;
    /// <summary>
    /// Set only by the legacy constructor. TestVehicleConnection uses it to pick the module
    /// resource by its short name.
    /// </summary>
    readonly string legacyResourceShortName;
    /// <summary>
    /// Set only by the first constructor. When it has a value, TestVehicleConnection takes the
    /// custom link manager path instead of protocol detection.
    /// </summary>
    readonly Guid? internalId;

    Module module;
    CanLinkManager? linkManager;

    /// <summary>
    /// This constructor fails unless the global PDU definitions are loaded. It opens the module
    /// immediately, and that module is owned by this object until Dispose.
    /// </summary>
    public VehicleConnection(string humanReadableName, DpduApi openDpduApi, ModuleInformation moduleInformation, Guid customVehicleLinkManagerId, TimeSpan scanInterval)
    {
        //throw if attempting to use this constructor from a context in which the static VehiclePduDefinitionsManager has not been initialized
        if (VehiclePduDefinitionsManager.Current.PduDefinitions is null)
            throw new InvalidOperationException("Data required to open this device is null or empty.");

        this.ScanInterval = scanInterval;

        this.moduleDescriptionFile = openDpduApi.GetDescriptionFile();
        this.module = openDpduApi.OpenModule(moduleInformation);
        this.internalId = customVehicleLinkManagerId;
        this.Name = humanReadableName;
    }

    /// <summary>
    /// The legacy constructor does not check the PDU definitions and leaves ScanInterval at its
    /// default.
    /// </summary>
    public VehicleConnection(string humanReadableName, DpduApi openDpduApi, ModuleInformation moduleInformation, string busShortName)
    {
        this.moduleDescriptionFile = openDpduApi.GetDescriptionFile();
        this.module = openDpduApi.OpenModule(moduleInformation);
        this.legacyResourceShortName = busShortName;
        this.Name = humanReadableName;
    }

    /// <summary>
    /// The engine-speed poll starts before the road-speed poll, and both use the same ScanInterval.
    /// </summary>
    public void StartScanning()
    {
        this.SetScanning(true);
        CanLinkManager canLinkManager = this.linkManager;
        if (canLinkManager == null)
        {
        }
        else
        {
            canLinkManager.StartEngineSpeedPoll(this.ScanInterval);
        }

        CanLinkManager canLinkManager1 = this.linkManager;
        if (canLinkManager1 == null)
        {
        }
        else
        {
            canLinkManager1.StartRoadSpeedPoll(this.ScanInterval);
        }
    }

    public void StopScanning()
    {
        this.SetScanning(false);
        CanLinkManager canLinkManager = this.linkManager;
        if (canLinkManager == null)
        {
        }
        else
        {
            canLinkManager.StopEngineSpeedPoll();
        }

        CanLinkManager canLinkManager1 = this.linkManager;
        if (canLinkManager1 == null)
        {
        }
        else
        {
            canLinkManager1.StopRoadSpeedPoll();
        }
    }

    public void Disconnect()
    {
        // Cancelling first stops any protocol detection that is still using the token.
        this.cancellationTokenSource.Cancel();
        CanLinkManager canLinkManager = this.linkManager;
        if (canLinkManager != null)
        {
            // Both handlers are detached before disposal, so no further notification or
            // LostConnection callbacks reach this object from a link manager it has dropped.
            canLinkManager.LinkManagerApiNotification -= new EventHandler<DpduApiEventArgs<ComLogicalLinkEventItem>>(this.OnLinkManagerNotification);
        }

        CanLinkManager canLinkManager1 = this.linkManager;
        if (canLinkManager1 != null)
        {
            canLinkManager1.LostConnection -= new EventHandler(this.OnLinkLost);
        }

        CanLinkManager canLinkManager2 = this.linkManager;
        if (canLinkManager2 != null)
        {
            canLinkManager2.Dispose();
        }

        this.linkManager = null;
        // Disconnected is raised on every call, even when no link manager was ever set.
        EventHandler disconnectedEvent = this.DisconnectedEvent;
        if (disconnectedEvent != null)
        {
            disconnectedEvent(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// A lost link goes through the normal Disconnect path, which also detaches this handler.
    /// </summary>
    private void OnLinkLost(object? sender, EventArgs e)
        => this.Disconnect();

    private void OnLinkManagerNotification(object? sender, DpduApiEventArgs<ComLogicalLinkEventItem> e)
    {
        // Notifications from any sender that is not a CanLinkManager are ignored. The protocol is
        // taken from the sender so that responses are decoded with that link's identifier table.
        if (!(sender is CanLinkManager canLinkManager1))
        {
            return;
        }

        var protocol = canLinkManager1.Protocol;
        foreach (ComLogicalLinkEventItem current in e.GetEventItems.Invoke())
        {
            // Only read-parameter responses are handled, and other event types in the batch are
            // skipped.
            if (current.EventType == EventItemType.CLLReadParamRespose)
            {
                ResultData? resultData = current.ResultData;
                if (resultData.HasValue)
                {
                    ResultData readParameterResult = resultData.GetValueOrDefault();
                    AcceptanceId acceptanceId = (AcceptanceId)readParameterResult.AcceptanceId;
                    // The raw acceptance id is cast and used as the key into the protocol's
                    // parameter identifier table, which supplies the expected size and the
                    // converter.
                    IParameterIdentifier parameterIdentifier = protocol.ParameterIdentifiers[acceptanceId];
                    ReadOnlyMemory<byte> data = readParameterResult.Data;
                    // A payload shorter than the expected response size is logged with its hex
                    // bytes and skipped.
                    if (data.Length < parameterIdentifier.ResponseSize)
                    {
                        Tracer.WriteWarning($"Response to '{acceptanceId}' is shorter than the expected {parameterIdentifier.ResponseSize} bytes: {Convert.ToHexString(readParameterResult.Data.Span)}.");
                        continue;
                    }

                    ReadOnlySpan<byte> span = data.Span;
                    int responseSize = parameterIdentifier.ResponseSize;
                    // Only the last ResponseSize bytes are kept. For example, with 5 bytes of data
                    // and a ResponseSize of 2, the slice starts at index 3 and keeps bytes 3 and
                    // 4.
                    ReadOnlySpan<byte> readOnlySpan = span.Slice(span.Length - responseSize);
                    Tracer.WriteVerbose($"Extracting the response to '{acceptanceId}' for {parameterIdentifier}: {Convert.ToHexString(readOnlySpan)}.");
                    switch (acceptanceId)
                    {
                        case AcceptanceId.VehicleIdentificationNumber:
                            // Assigning through the property raises VinChanged only when the
                            // decoded text differs from the stored VIN.
                            this.VehicleIdentificationNumber =
                                ((AsciiParameterIdentifier)parameterIdentifier).Converter(readOnlySpan);
                            continue;

                        case AcceptanceId.RoadSpeed:
                            // When no handlers are attached, the value is not converted at all.
                            EventHandler<ValueCapturedEventArgs<double>> rdspdhandler = this.RoadSpeedCaptured;
                            if (rdspdhandler == null)
                            {
                                continue;
                            }

                            rdspdhandler(this,
                                new ValueCapturedEventArgs<double>(((NumericParameterIdentifier)parameterIdentifier).Converter(readOnlySpan)));
                            continue;

                        case AcceptanceId.EngineSpeed:
                            EventHandler<ValueCapturedEventArgs<double>> rupmchandler = this.EngineSpeedCaptured;
                            if (rupmchandler == null)
                            {
                                continue;
                            }

                            rupmchandler(this,
                                new ValueCapturedEventArgs<double>(((NumericParameterIdentifier)parameterIdentifier).Converter(readOnlySpan)));
                            continue;

                        default:
                            // Reached for identifiers that exist in the table but have no branch
                            // here.
                            Tracer.WriteError("Encountered an invalid ISO 22900 Parameter Id.");
                            continue;
                    }
                }

                // Reached only when ResultData is null, because every switch branch continues to
                // the next item.
                Tracer.WriteWarning("The read parameter result had no result data.");
            }
        }
    }

    /// <summary>
    /// Resources are matched by exact short name equality.
    /// </summary>
    bool IsLegacyResource(Resource resource) => resource.ShortName == this.legacyResourceShortName;

    /// <summary>
    /// Returns true only when a link manager was obtained and wired up. Single throws if no
    /// resource, or more than one resource, matches the legacy name. With neither an id nor a
    /// legacy name, it returns false.
    /// </summary>
    public bool TestVehicleConnection()
    {
        if (this.moduleDescriptionFile is null)
            throw new InvalidOperationException("Can't test vehicle connection without a ModuleDescriptionFile.");

        if (!this.internalId.HasValue)
        {
            if (this.legacyResourceShortName is not null)
            {
                Resource resource = this.module.SupportedResources.Single<Resource>(this.IsLegacyResource);
                Tracer.WriteInfo($"Found Module Resource: {resource}.");
                Protocol instance = resource.Protocol.FindReferencedItem<Protocol>(this.moduleDescriptionFile.Protocols);

                StandardProtocolShortName? protocolShortName;
                if (instance == null)
                {
                    // Without a referenced protocol there is no short name, so detection is
                    // skipped and the method returns false.
                    protocolShortName = new StandardProtocolShortName?();
                }
                else
                {
                    protocolShortName = instance.StandardProtocolShortName;
                }

                StandardProtocolShortName? standardProtocolShortName = protocolShortName;
                Tracer.WriteInfo($"Found Module Protocol: {instance}.");
                if (standardProtocolShortName.HasValue)
                {
                    var scanSequence = standardProtocolShortName.Value.GetScanSequence();
                    // Protocol detection runs on the chosen resource with the cancellable token
                    // and may yield null, which also leads to false.
                    this.linkManager = scanSequence.DetermineProtocol(this.module, resource.Id, cancellationTokenSource.Token);
                }
            }
        }
        else
        {
            this.linkManager = CustomVehicle.GetCustomVehicleLinkManager(this.module, this.internalId.Value);
        }

        if (this.linkManager == null)
        {
            return false;
        }

        // Both handlers are attached before the event queue is cleared, and Disconnect removes
        // them again.
        this.linkManager.LostConnection += new EventHandler(this.OnLinkLost);
        this.linkManager.LinkManagerApiNotification += new EventHandler<DpduApiEventArgs<ComLogicalLinkEventItem>>(this.OnLinkManagerNotification);
        this.linkManager.ClearEventQueue();

        return true;
    }
}
