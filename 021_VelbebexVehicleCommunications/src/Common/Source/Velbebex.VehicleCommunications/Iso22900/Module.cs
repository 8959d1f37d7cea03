using System.Runtime.InteropServices;
using QuavoRix;
using Velbebex.Collections.Generic;
using Velbebex.Common;
using Velbebex.VehicleCommunications.Iso22900.Types;

namespace Velbebex.VehicleCommunications.Iso22900;

public sealed class Module : EventManager<ModuleEventItem>, IEquatable<Module>, IDisposable
{
    /// <summary>
    /// Keeps each callback delegate reachable while native code holds its function pointer; without
    /// it the GC could collect the delegate and the pointer would dangle. Keyed by that pointer.
    /// </summary>
    private readonly Dictionary<nint, Iso22900Api.EventCallback> _receiveEventCallbacks = [];
    private readonly List<ComLogicalLink> _comLogicalLinks = [];

    private Iso22900Api _api;
    private bool _isDisposed;
    private ModuleState _state;
    private IEnumerable<Files.ModuleDescriptionFile.Resource>? _supportedResources;
    private IEnumerable<Files.ModuleDescriptionFile.Resource>? _moduleResources;

    internal Module(ModuleInformation info, Iso22900Api api)
    {
        _api = api;
        Information = info;
        // The module connects during construction. A failure throws out of the constructor, and
        // the finalizer then disconnects only what was already set up.
        Connect();
    }

    ~Module()
    {
        Dispose(false);
    }

    public event EventHandler? StateChanged;

    public event EventHandler? LostConnection;

    /// <summary>
    ///     Gets the protocol module's information.
    /// </summary>
    public ModuleInformation Information { get; }

    /// <summary>
    ///     Gets the current state of the protocol module.
    /// </summary>
    public ModuleState State
    {
        get => _state;
        private set
        {
            // StateChanged is raised only on an actual change, and it can be raised from inside
            // ReceiveEventCallback.
            if (_state != value)
            {
                _state = value;
                StateChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public bool IsConnected { get; private set; }

    public IEnumerable<Files.ModuleDescriptionFile.Resource> SupportedResources
    {
        get
        {
            ObjectDisposedException.ThrowIf(_isDisposed, this);

            // Cached after the first read, including the empty result when no description file is
            // available. A file that becomes available later is not picked up.
            if (_supportedResources == null)
            {
                var moduleDescriptionFile = _api.GetModuleDescriptionFile();
                // The Where is lazy, so FindReferencedItem runs again on every enumeration of the
                // cached sequence.
                _supportedResources = moduleDescriptionFile != null
                    ? ModuleResources.Where(resource =>
                    {
                        var protocol = resource.Protocol.FindReferencedItem(moduleDescriptionFile.Protocols);
                        return protocol?.Supported ?? false;
                    })
                    : [];
            }

            return _supportedResources;
        }
    }

    public IEnumerable<Files.ModuleDescriptionFile.Resource> ModuleResources
    {
        get
        {
            ObjectDisposedException.ThrowIf(_isDisposed, this);

            if (_moduleResources == null)
            {
                var moduleDescriptionFile = _api.GetModuleDescriptionFile();
                if (moduleDescriptionFile != null)
                {
                    // Single throws if the description file has no module type, or more than one,
                    // with this module's type id.
                    var moduleType = moduleDescriptionFile.ModuleTypes.Single(x => x.Id == Information.ModuleTypeId);
                    // WhereNotNull drops resource references that do not resolve to a resource.
                    _moduleResources = moduleType.ResourceReferences
                        .Select(x => x.FindReferencedItem(moduleDescriptionFile.Resources))
                        .WhereNotNull();
                }
                else
                {
                    _moduleResources = [];
                }
            }

            return _moduleResources;
        }
    }

    /// <summary>
    ///     Gets the current version information for the software.
    /// </summary>
    /// <returns>A structure that represents the protocol module's version information.</returns>
    /// <exception cref="ObjectDisposedException"><see cref="Module" /> has already been disposed.</exception>
    /// <exception cref="PduApiException">The protocol module returned a non-zero error code.</exception>
    public VersionInformation GetVersion()
    {
        ObjectDisposedException.ThrowIf(_isDisposed, this);

        PduApiException.ThrowIfError(
            _api
                .GetFunctionLibrary()
                .GetDelegate<Iso22900Api.GetVersion>(true)
                .Invoke(Information.GetResourceId(), out var versionInformation));

        return versionInformation;
    }

    /// <summary>
    ///     Gets the current status for the software.
    /// </summary>
    /// <returns>A structure that represents the protocol module's current status.</returns>
    /// <exception cref="ObjectDisposedException"><see cref="Module" /> has already been disposed.</exception>
    /// <exception cref="PduApiException">The protocol module returned a non-zero error code.</exception>
    public ObjectStatus GetStatus()
    {
        ObjectDisposedException.ThrowIf(_isDisposed, this);

        PduApiException.ThrowIfError(
            _api
                .GetFunctionLibrary()
                .GetDelegate<Iso22900Api.GetStatus>(true)
                .Invoke(Information.GetResourceId(), uint.MaxValue, uint.MaxValue, out var objectStatus, out var numStatus,
                    out var statusSize));

        return new ObjectStatus(objectStatus, numStatus, statusSize);
    }

    /// <summary>
    ///     Gets the last error reported by the software.
    /// </summary>
    /// <returns>A structure that provides information about the last error that occurred.</returns>
    /// <exception cref="ObjectDisposedException"><see cref="Module" /> has already been disposed.</exception>
    /// <exception cref="PduApiException">The protocol module returned a non-zero error code.</exception>
    public ErrorInfo GetLastError()
    {
        ObjectDisposedException.ThrowIf(_isDisposed, this);

        PduApiException.ThrowIfError(
            _api
                .GetFunctionLibrary()
                .GetDelegate<Iso22900Api.GetLastError>(true)
                .Invoke(Information.GetResourceId(), uint.MaxValue, out var eventErrorCode, out var eventObjectId, out var vendorErrorCode,
                    out var vendorModuleId));

        return new ErrorInfo(eventErrorCode, vendorErrorCode, vendorModuleId, eventObjectId);
    }

    /// <summary>
    ///     Gets the current API time.
    /// </summary>
    /// <returns>The current API time.</returns>
    /// <exception cref="ObjectDisposedException"><see cref="Module" /> has already been disposed.</exception>
    /// <exception cref="PduApiException">The protocol module returned a non-zero error code.</exception>
    public uint GetTimestamp()
    {
        ObjectDisposedException.ThrowIf(_isDisposed, this);

        PduApiException.ThrowIfError(
            _api
                .GetFunctionLibrary()
                .GetDelegate<Iso22900Api.GetTimestamp2>(true)
                .Invoke(Information.GetResourceId(), out var timestamp));

        return timestamp;
    }

    /// <summary>
    ///     Gets the status of the specified resources.
    /// </summary>
    /// <returns>The statuses of the specified resource.</returns>
    /// <exception cref="ObjectDisposedException"><see cref="Module" /> has already been disposed.</exception>
    /// <exception cref="PduApiException">The protocol module returned a non-zero error code.</exception>
    public IEnumerable<ResourceStatus> GetResourceStatus(IEnumerable<uint> resourceIds)
    {
        ObjectDisposedException.ThrowIf(_isDisposed, this);

        // Each record carries the module handle as seconds and the resource id as nanoseconds. The
        // reply reuses the layout, with the resource id in nanoseconds and the status in capacity.
        var resourceRecords = resourceIds
            .Select(resourceId =>
            {
                TimestampRecord record = default;
                record.SetSeconds(Information.GetResourceId());
                record.SetNanoseconds(resourceId);
                return record;
            })
            .ToArray();

        var objectIds = new NativeSequenceArray();
        objectIds.SetElements(resourceRecords);

        try
        {
            PduApiException.ThrowIfError(
                _api
                    .GetFunctionLibrary()
                    .GetDelegate<Iso22900Api.GetResourceStatus>(true)
                    .Invoke(ref objectIds));

            var resourceStatusArray = objectIds.GetElements();
            return resourceStatusArray.Select(x => new ResourceStatus(x.GetNanoseconds(), (ResourceStatusState)x.GetCapacity()));
        }
        finally
        {
            // Runs whether or not the status call succeeds.
            objectIds.Dispose();
        }
    }

    /// <summary>
    ///     Establishes a communication link with the protocol module.
    /// </summary>
    /// <param name="resourceId">The id of the resource.</param>
    /// <param name="flags">Indicates the connection handling mode required when the COM Logical Link is created.</param>
    /// <returns>The new communication link.</returns>
    /// <exception cref="ObjectDisposedException"><see cref="Module" /> has already been disposed.</exception>
    /// <exception cref="PduApiException">The protocol module returned a non-zero error code.</exception>
    public ComLogicalLink CreateComLogicalLink(uint resourceId, CreateComLogicalLinkFlags flags = default)
    {
        ObjectDisposedException.ThrowIf(_isDisposed, this);

        UnmanagedBlob pinParameters = default;
        pinParameters.SetValue((uint)flags);

        try
        {
            PduApiException.ThrowIfError(
                _api
                    .GetFunctionLibrary()
                    .GetDelegate<Iso22900Api.CreateComLogicalLink>(true)
                    .Invoke(Information.GetResourceId(), IntPtr.Zero, resourceId, IntPtr.Zero, out var comLogicalLinkId, ref pinParameters));

            // The new link removes itself from _comLogicalLinks through Destroyed, so the list
            // holds only links that are still alive.
            var newLink = new ComLogicalLink(comLogicalLinkId, this, _api);

            newLink.Destroyed += OnLinkDestroyed;
            _comLogicalLinks.Add(newLink);

            return newLink;
        }
        finally
        {
            // Disposed on both success and failure; CreateComLogicalLink does not keep the blob
            // after it returns.
            pinParameters.Dispose();
        }
    }

    public ComLogicalLink CreateComLogicalLink(uint protocolId, uint busTypeId,
        IEnumerable<Data.InterfacePin> pinData, CreateComLogicalLinkFlags flags = default)
    {
        ObjectDisposedException.ThrowIf(_isDisposed, this);

        // Materialized once so the array passed to ToPtr and the size recorded below agree. An
        // empty sequence gives a size of 0.
        var pinDataArray = pinData.ToArray();

        UnmanagedBlob pinParameters = default;
        pinParameters.SetValue((uint)flags);

        ConfigurationRecord uniqueRespId = default;
        uniqueRespId.SetFlags(protocolId);
        uniqueRespId.SetVersion(busTypeId);
        uniqueRespId.SetSize((uint)pinDataArray.Length);
        uniqueRespId.SetDataPointer(IntPtrExtensions.ToPtr(pinDataArray, 0));

        try
        {
            PduApiException.ThrowIfError(
                _api
                    .GetFunctionLibrary()
                    .GetDelegate<Iso22900Api.CreateComLogicalLinkByResource>(true)
                    .Invoke(Information.GetResourceId(), ref uniqueRespId, Iso22900Api.CreateEventQueue,
                        IntPtr.Zero, out var comLogicalLinkId, ref pinParameters));

            var newLink = new ComLogicalLink(comLogicalLinkId, this, _api);

            newLink.Destroyed += OnLinkDestroyed;
            _comLogicalLinks.Add(newLink);

            return newLink;
        }
        finally
        {
            pinParameters.Dispose();
            // The unmanaged copy of the pin data is freed here, after the native call has
            // returned.
            Marshal.FreeHGlobal(uniqueRespId.GetDataPointer());
        }
    }

    /// <summary>
    ///     Retrieves the resource id for each resource that can be accessed via the protocol module.
    /// </summary>
    /// <param name="protocolId">
    ///     Indicates the E/E protocol for the resources being requested. Use
    ///     <see cref="ObjectId.ProtocolType" /> to obtain the ID values for the protocol(s) supported by the protocol module.
    /// </param>
    /// <param name="busTypeId">
    ///     Indicates the BusType for the resources being requested. Use
    ///     <see cref="ObjectId.BusType" /> to obtain the ID values for the bus types supported by the protocol module.
    /// </param>
    /// <param name="pinData">Defines the pin settings being requested.</param>
    /// <returns>
    ///     The list of resources (by resource ID) that match the criteria specified in the arguments.
    /// </returns>
    /// <exception cref="ObjectDisposedException"><see cref="Module" /> has already been disposed.</exception>
    /// <exception cref="PduApiException">The protocol module returned a non-zero error code.</exception>
    public IEnumerable<uint> GetResourceIds(uint protocolId, uint busTypeId,
        IEnumerable<Data.InterfacePin> pinData)
    {
        ObjectDisposedException.ThrowIf(_isDisposed, this);

        var pinDataArray = pinData.ToArray();

        IntPtr pTestResult = IntPtr.Zero;
        ConfigurationRecord uniqueRespId = default;
        uniqueRespId.SetFlags(protocolId);
        uniqueRespId.SetVersion(busTypeId);
        uniqueRespId.SetSize((uint)pinDataArray.Length);
        uniqueRespId.SetDataPointer(IntPtrExtensions.ToPtr(pinDataArray, 0));

        try
        {
            PduApiException.ThrowIfError(
                _api
                    .GetFunctionLibrary()
                    .GetDelegate<Iso22900Api.GetResourceIds>(true)
                    .Invoke(Information.GetResourceId(), out uniqueRespId, ref pTestResult));

            // We are expecting a single result. After this call, we are responsible for freeing the result.
            var result = IntPtrExtensions.ToArray<NativeRecordHeader>(pTestResult, 1).First();
            // The ids are copied into a managed array before the finally block releases
            // pTestResult, because the native memory is invalid after that.
            var ids = IntPtrExtensions.ToArray<FrameInfo>(result.Pointer(), result.Count())
                .SelectMany(x => IntPtrExtensions.ToArray<uint>(x.GetPointer(), x.GetLength()))
                .ToArray();

            return ids;
        }
        finally
        {
            // Runs even when the call fails, so pTestResult may still be zero here.
            _api.ReleaseHandle(pTestResult, nameof(Iso22900Api.GetResourceIds));

            Marshal.FreeHGlobal(uniqueRespId.GetDataPointer());
        }
    }

    /// <summary>
    ///     Gets the ID associated with an object prior to initiating communication on the interface with the protocol module.
    /// </summary>
    /// <returns>The obtained ID.</returns>
    /// <exception cref="ObjectDisposedException"><see cref="Module" /> has already been disposed.</exception>
    /// <exception cref="PduApiException">The protocol module returned a non-zero error code.</exception>
    public uint GetObjectId(ObjectType type, string shortName)
    {
        ObjectDisposedException.ThrowIf(_isDisposed, this);

        return _api.GetObjectId(type, shortName);
    }

    /// <summary>
    ///     Closes the communication link with the protocol module.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Equality and the hash code use only the resource id, so two Module instances for the same
    /// resource compare equal.
    /// </summary>
    public bool Equals(Module? other)
    {
        if (other is null)
        {
            return false;
        }

        return Information.GetResourceId() == other.Information.GetResourceId();
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(Information.GetResourceId());
    }

    public override bool Equals(object? obj)
    {
        return Equals(obj as Module);
    }

    internal PduStatusInfo BuildModuleDescriptor()
    {
        PduStatusInfo result = default;

        // The descriptor puts the resource id in the sub code and the module type id in the code.
        result.SetSubCode(Information.GetResourceId());
        result.SetCode(Information.ModuleTypeId);

        return result;
    }

    private void Dispose(bool isDisposing)
    {
        if (_isDisposed)
        {
            return;
        }

        // A module that lost its connection still has a registered callback, so this still
        // unregisters it and disconnects even when IsConnected is false.
        if (IsConnected || _receiveEventCallbacks.Count > 0)
        {
            try
            {
                foreach (var comLogicalLink in _comLogicalLinks)
                {
                    // Unsubscribing first keeps OnLinkDestroyed from removing items from
                    // _comLogicalLinks while it is being enumerated, which would throw.
                    comLogicalLink.Destroyed -= OnLinkDestroyed;
                    comLogicalLink.Dispose();
                }

                Disconnect();
            }
            catch (PduApiException e)
            {
                Tracer.WriteError($"{this}.Dispose() failed -> {e}");
                Tracer.WriteException(e);
            }
        }

        // Cleared even if disposing the links or disconnecting failed.
        _comLogicalLinks.Clear();

        // Let other objects know that this object has been
        // disposed of because it is no longer valid.
        _api = null!;
        _isDisposed = true;
    }

    private void Connect()
    {
        ObjectDisposedException.ThrowIf(_isDisposed, this);

        if (IsConnected)
        {
            return;
        }

        PduApiException.ThrowIfError(
            _api
                .GetFunctionLibrary()
                .GetDelegate<Iso22900Api.ModuleConnect>(true)
                .Invoke(Information.GetResourceId()));

        // Set before the callback is registered, so if registration throws, Dispose still sees a
        // connected module and disconnects it.
        IsConnected = true;

        // The delegate must be added to _receiveEventCallbacks before the pointer is handed to
        // native code, so it is rooted from the first possible invocation.
        var receiveEventCallback = new Iso22900Api.EventCallback(ReceiveEventCallback);

        var receiveEventCallbackAddress = Marshal.GetFunctionPointerForDelegate(receiveEventCallback);

        _receiveEventCallbacks.Add(receiveEventCallbackAddress, receiveEventCallback);

        PduApiException.ThrowIfError(
            _api
                .GetFunctionLibrary()
                .GetDelegate<Iso22900Api.RegisterEventCallback>(true)
                .Invoke(Information.GetResourceId(), uint.MaxValue, receiveEventCallbackAddress));
    }

    private void Disconnect()
    {
        ObjectDisposedException.ThrowIf(_isDisposed, this);

        if (!IsConnected && _receiveEventCallbacks.Count == 0)
        {
            return;
        }

        // Unregisters the callback before the delegates are released, so native code cannot call
        // into a delegate that may be collected.
        PduApiException.ThrowIfError(
            _api
                .GetFunctionLibrary()
                .GetDelegate<Iso22900Api.RegisterEventCallback>(true)
                .Invoke(Information.GetResourceId(), uint.MaxValue, IntPtr.Zero));

        _receiveEventCallbacks.Clear();

        PduApiException.ThrowIfError(
            _api
                .GetFunctionLibrary()
                .GetDelegate<Iso22900Api.ModuleDisconnect>(true)
                .Invoke(Information.GetResourceId()));

        // Only reached when both native calls succeed; if either throws, IsConnected and possibly
        // the callback map keep their old state.
        IsConnected = false;
    }

    private void ReceiveEventCallback(VciLinkType module, uint id, uint bufferId, IntPtr buffer, IntPtr context)
    {
        ObjectDisposedException.ThrowIf(_isDisposed, this);

        var api = _api!;

        DpduErrorCode errorCode;

        // Drains the event queue until the API reports BufferEmpty. Each item is released in the
        // finally block, including the empty result.
        do
        {
            errorCode = api.GetFunctionLibrary().GetDelegate<Iso22900Api.GetEventItem>(true).Invoke(Information.GetResourceId(), uint.MaxValue,
                out var eventItem);

            try
            {
                if (errorCode == DpduErrorCode.BufferEmpty)
                {
                    // Inside a do/while this jumps to the loop condition, which is BufferEmpty, so
                    // the loop ends after the finally block runs.
                    continue;
                }

                // Any other error is logged and stops draining; items still queued stay there
                // until the next callback.
                PduApiException.ThrowIfError(errorCode);

                var eventHeader = IntPtrExtensions.ToStruct<DualBufferDescriptor>(eventItem);

                switch (eventHeader.Handle)
                {
                    case PduIoCtlId.ModuleStatusEvent:

                        var status = (PduStatus)IntPtrExtensions.ToStruct<ushort>(eventHeader.ExtraBuffer());
                        // Only values strictly between Offline and Unknown become a State, and the
                        // cast relies on ModuleState sharing PduStatus's numeric values. Offline
                        // is set only through OnLostConnection.
                        if (status is > PduStatus.Offline and < PduStatus.Unknown)
                        {
                            State = (ModuleState)status;
                            break;
                        }

                        Tracer.WriteInfo($"Vci Status: {status}");

                        break;

                    case PduIoCtlId.EventMessage:

                        var eventMessage = IntPtrExtensions.ToStruct<ProtocolReference>(eventHeader.ExtraBuffer());
                        // A device timeout is treated as a lost connection and is not traced as an
                        // ordinary message.
                        if (eventMessage.GetDescriptor() == ModuleRequestType.DeviceTimedOut)
                        {
                            OnLostConnection();
                            break;
                        }

                        Tracer.WriteInfo($"Event message: {eventMessage.GetDescriptor()}");

                        break;

                    case PduIoCtlId.ErrorData:

                        var errorData = IntPtrExtensions.ToStruct<ErrorData>(eventHeader.ExtraBuffer());

                        Tracer.WriteWarning($"{nameof(ErrorData)}: {errorData.ErrorCodeId}, Extra: {errorData.ExtraErrorInfoId}.");

                        // A power cycle is treated as a lost connection and is not queued. All
                        // other errors become ModuleEventItems for subscribers.
                        if (errorData.ErrorCodeId == EventError.DevicePowerCycled)
                        {
                            OnLostConnection();
                        }
                        else
                        {
                            QueueEventItem(new ModuleEventItem(errorData));
                        }

                        break;

                    default:

                        Tracer.WriteInfo($"Event ID: {eventHeader.Handle}");

                        break;
                }
            }
            catch (PduApiException e)
            {
                Tracer.WriteException(e);
                break;
            }
            finally
            {
                api.ReleaseHandle(eventItem, nameof(Iso22900Api.GetEventItem));
            }
        } while (errorCode != DpduErrorCode.BufferEmpty);
    }

    private void OnLostConnection()
    {
        // Cleared before State changes, so StateChanged and LostConnection handlers already see
        // IsConnected as false.
        IsConnected = false;
        State = ModuleState.Offline;

        LostConnection?.Invoke(this, EventArgs.Empty);
    }

    private void OnLinkDestroyed(object? sender, EventArgs e)
    {
        if (sender is not null)
        {
            // The cast throws if a sender other than a ComLogicalLink raises Destroyed.
            _comLogicalLinks.Remove((ComLogicalLink)sender);
        }
    }
}
