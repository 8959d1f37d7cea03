namespace Velbebex.VehicleCommunications.Iso22900;

using QuavoRix;
using Velbebex.Common;
using Velbebex.VehicleCommunications.Iso22900.Files.ModuleDescriptionFile;
using Velbebex.VehicleCommunications.Iso22900.Types;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

/// <summary>Represents a ComLogicalLink (CLL) resource associated with a module.</summary>
public sealed partial class ComLogicalLink : EventManager<ComLogicalLinkEventItem>, IEquatable<ComLogicalLink>, IDisposable
{
    /// <summary>
    /// Keeps each callback delegate reachable while native code holds its function pointer; without
    /// this reference the GC could collect the delegate.
    /// </summary>
    readonly Dictionary<IntPtr, Iso22900Api.EventCallback> callbacks = new();
    /// <summary>
    /// ComParam definitions from the module description file, keyed by short name, used to turn a
    /// name into an ID.
    /// </summary>
    readonly Dictionary<string, ComParam> communicationParameterCollection = new();
    /// <summary>
    /// ComPrimitives started on this link, keyed by native handle; the event callback removes them
    /// once they stop or complete.
    /// </summary>
    readonly Dictionary<uint,ComPrimitive> comPrimitives = new();
    readonly uint moduleId;
    bool objectHasBeenDisposed;
    Iso22900Api? pduApi;
    EventHandler? pduDestroyed;
    EventHandler? pduStateChanged;
    EventHandler<DpduApiEventArgs<ComLogicalLinkEventItem>>? pduApiNotification;
    bool isDestroyed;
    ComLogicalLinkState c_State = ComLogicalLinkState.Closed;
    readonly uint comLogicalLinkId;

    [SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "Object is disposed.")]
    internal ComLogicalLink(uint id, Module module, Iso22900Api api)
    {
        comLogicalLinkId = id;
        this.pduApi = api;
        this.moduleId = module.Information.GetResourceId();

        // A module disconnect marks this link closed and destroyed.
        module.LostConnection += this.OnModuleLostConnection;

        var pduModuleDescriptionFile = this.pduApi.GetModuleDescriptionFile();
        foreach (var comParameter in pduModuleDescriptionFile?.CommunicationParameters ?? Enumerable.Empty<ComParam>())
        {
            this.communicationParameterCollection.Add(comParameter.ShortName, comParameter);
        }

        var callback = new Iso22900Api.EventCallback(this.OnCallback);
        IntPtr callbackAddress = Marshal.GetFunctionPointerForDelegate(callback);
        // Stored before registration so the delegate stays alive from the moment native code may
        // call it.
        this.callbacks.Add(callbackAddress, callback);
        PduApiException.ThrowIfError(this.pduApi.GetFunctionLibrary().GetDelegate<Iso22900Api.RegisterEventCallback>(true).Invoke(this.moduleId, this.GetLinkId(), callbackAddress));
    }

    /// <summary>
    /// The finalizer path skips Disconnect but still unregisters the callback and destroys the
    /// native link.
    /// </summary>
    ~ComLogicalLink() => this.Dispose(false);

    /// <summary>
    /// Lock-free add and remove: the compare-exchange is retried until no other thread changed the
    /// handler in between.
    /// </summary>
    public event EventHandler? Destroyed
    {
        add
        {
            EventHandler? eventHandler = default;
            var d = this.pduDestroyed;
            while (true)
            {
                eventHandler = d;
                var eventHandler2 = (EventHandler?)Delegate.Combine(eventHandler, value);
                d = Interlocked.CompareExchange(ref this.pduDestroyed, eventHandler2, eventHandler);
                if (d == eventHandler)
                {
                    break;
                }
            }
        }

        remove
        {
            EventHandler? eventHandler = default;
            var d = this.pduDestroyed;
            while (true)
            {
                eventHandler = d;
                var eventHandler2 = (EventHandler?)Delegate.Remove(eventHandler, value);
                d = Interlocked.CompareExchange(ref this.pduDestroyed, eventHandler2, eventHandler);
                if (d == eventHandler)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Same compare-exchange pattern as Destroyed.
    /// </summary>
    public event EventHandler? StateChanged
    {
        add
        {
            EventHandler? eventHandler = default;
            var d = this.pduStateChanged;
            while (true)
            {
                eventHandler = d;
                var eventHandler2 = (EventHandler?)Delegate.Combine(eventHandler, value);
                d = Interlocked.CompareExchange(ref this.pduStateChanged, eventHandler2, eventHandler);
                if (d == eventHandler)
                {
                    break;
                }
            }
        }

        remove
        {
            EventHandler? eventHandler = default;
            var d = this.pduStateChanged;
            while (true)
            {
                eventHandler = d;
                var eventHandler2 = (EventHandler?)Delegate.Remove(eventHandler, value);
                d = Interlocked.CompareExchange(ref this.pduStateChanged, eventHandler2, eventHandler);
                if (d == eventHandler)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Same compare-exchange pattern as Destroyed.
    /// </summary>
    public event EventHandler<DpduApiEventArgs<ComLogicalLinkEventItem>>? ComLogicalLinkApiNotification
    {
        add
        {
            EventHandler<DpduApiEventArgs<ComLogicalLinkEventItem>>? eventHandler = default;
            var d = this.pduApiNotification;
            while (true)
            {
                eventHandler = d;
                var eventHandler2 = (EventHandler<DpduApiEventArgs<ComLogicalLinkEventItem>>?)Delegate.Combine(eventHandler, value);
                d = Interlocked.CompareExchange(ref this.pduApiNotification, eventHandler2, eventHandler);
                if (d == eventHandler)
                {
                    break;
                }
            }
        }

        remove
        {
            EventHandler<DpduApiEventArgs<ComLogicalLinkEventItem>>? eventHandler = default;
            var d = this.pduApiNotification;
            while (true)
            {
                eventHandler = d;
                var eventHandler2 = (EventHandler<DpduApiEventArgs<ComLogicalLinkEventItem>>?)Delegate.Remove(eventHandler, value);
                d = Interlocked.CompareExchange(ref this.pduApiNotification, eventHandler2, eventHandler);
                if (d == eventHandler)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// One-way flag: assigning false is ignored, and every assignment of true raises Destroyed,
    /// even when already destroyed.
    /// </summary>
    public bool IsDestroyed
    {
        get => this.isDestroyed;
        private set
        {
            if (value == false)
            {
                return;
            }

            this.isDestroyed = value;
            this.pduDestroyed?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// StateChanged fires only when the value actually changes.
    /// </summary>
    public ComLogicalLinkState State
    {
        get => this.c_State;
        private set
        {
            if (this.c_State == value)
            {
                return;
            }

            this.c_State = value;
            this.pduStateChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    internal uint GetLinkId() => this.comLogicalLinkId;

    /// <summary>Retrieves the current communication-related status of the diagnostic service provider; including its state and response code.</summary>
    /// <returns> Status information about the service provider state</returns>
    public ObjectStatus GetStatus()
    {
        ComLogicalLinkDestroyedException.ThrowIfDestroyed(this.IsDestroyed);
        // The handle slot takes a ComPrimitive handle in GetComPrimitiveStatus; uint.MaxValue is
        // passed here for the link's own status.
        PduApiException.ThrowIfError(this.pduApi.GetFunctionLibrary().GetDelegate<Iso22900Api.GetStatus>(true).Invoke(this.moduleId, this.GetLinkId(), uint.MaxValue, out var status, out var txQueueFlags, out var rxQueueFlags));
        return new ObjectStatus(status, txQueueFlags, rxQueueFlags);
    }

    /// <summary> Retrieves more error info. 
    /// This method is used to retrieve an unstructured or an extended error code. 
    /// Either a PduGetObjectConfiguration, PduReadMemoryByAddress, PduWriteMemoryByAddress, PduIoControl, PduStartComPrimitive or PduUpdateComParameters service was called before the occurrence of the error.</summary>
    public ErrorInfo GetLastError()
    {
        ComLogicalLinkDestroyedException.ThrowIfDestroyed(this.IsDestroyed);
        PduApiException.ThrowIfError(this.pduApi.GetFunctionLibrary().GetDelegate<Iso22900Api.GetLastError>(true).Invoke(this.moduleId, this.GetLinkId(), out var eventErrorStatus, out var errorCode, out var vendorCode, out var errorTextLength));
        return new ErrorInfo(eventErrorStatus, vendorCode, errorTextLength, errorCode);
    }

    /// <summary>
    /// Reads the current value from the native side, changes it and writes it back. Throws
    /// ArgumentException for a short name not in the module description file.
    /// </summary>
    public void SetComParameter(string shortName, object value)
    {
        var comParam = this.GetComParameterByName(shortName);
        comParam.SetValue(value);
        this.SetComParameter(comParam);
    }

    /// <summary>
    /// Applied in order; a failure stops the loop and leaves the earlier parameters written.
    /// </summary>
    public void SetComParameters(ReadOnlySpan<ComParameter> comParameters)
    {
        foreach (var comParameter in comParameters)
        {
            this.SetComParameter(comParameter.ShortName, comParameter.Value);
        }
    }

    public bool IsOwner(ComPrimitive comPrimitive) => this.comPrimitives.ContainsKey(comPrimitive.GetHandle());

    public void Connect()
    {
        ComLogicalLinkDestroyedException.ThrowIfDestroyed(this.IsDestroyed);
        PduApiException.ThrowIfError(this.pduApi.GetFunctionLibrary().GetDelegate<Iso22900Api.Connect>(true).Invoke(this.moduleId, this.GetLinkId()));
    }

    public void Disconnect()
    {
        ComLogicalLinkDestroyedException.ThrowIfDestroyed(this.IsDestroyed);
        ComPrimitive[] started;
        lock (this.comPrimitives) started = this.comPrimitives.Values.ToArray(); // the event callback thread removes finished ones
        foreach (var comPrimitive in started)
        {
            // StopCommunication would return for these without a native call anyway.
            if (comPrimitive.State is ComPrimitiveState.Stopped or ComPrimitiveState.Completed)
            {
                continue;
            }

            this.StopCommunication(comPrimitive);
        }

        PduApiException.ThrowIfError(this.pduApi.GetFunctionLibrary().GetDelegate<Iso22900Api.Disconnect>(true).Invoke(this.moduleId, this.GetLinkId()));
    }

    /// <summary>This method allows an application to lock any applicable resources, assuring that other applications do not modify those resources.</summary>
    public void LockResource(ResourceLock lockMask)
    {
        ComLogicalLinkDestroyedException.ThrowIfDestroyed(this.IsDestroyed);
        PduApiException.ThrowIfError(this.pduApi.GetFunctionLibrary().GetDelegate<Iso22900Api.LockResource>(true).Invoke(this.moduleId, this.GetLinkId(), (uint)lockMask));
    }

    /// <summary> This requests the the unlock of the resources specified.
    /// When the OwnerLckMask is to be cleared, it is actually checked that the OwnerLckMask is set.
    /// When the SharedLckMask is to be cleared, it is actually checked that the SharedLckMask is set.
    /// When the ExclLckMask is to be cleared, it is actually checked that the ExclLckMask is set.
    /// </summary>
    public void UnlockResource(ResourceLock lockMask)
    {
        ComLogicalLinkDestroyedException.ThrowIfDestroyed(this.IsDestroyed);
        PduApiException.ThrowIfError(this.pduApi.GetFunctionLibrary().GetDelegate<Iso22900Api.UnlockResource>(true).Invoke(this.moduleId, this.GetLinkId(), (uint)lockMask));
    }

    /// <summary> The StartCommunication request includes the creation of a communication primitive. This action implies the
    /// validation of request parameters and the creation of communication primitives as well as the queuing of communication
    /// primitives for execution.
    /// When Diagnostic Services are used, the data flow consists of one request and zero or more response primitives.
    /// However, the use of the request and response is always a client-server relationship. This makes no difference to the
    /// life cycle management. However, both the client and the server will be informed by using PDU-API events, of the
    /// start and termination of each life cycle state.
    /// </summary>
    /// <param name="comPrimitiveData">Array of bytes containing data to be sent.</param>
    /// <param name="expectedResponse"> List of expected response(s).</param>
    /// <param name="txFlags">Flags relating to the transmission of a Communication Primitive.</param>
    /// <param name="sendCycleCount">Defines number of times the ComPrimitive is sent. The minimum value is 0 (for "send-till-stop"). If PduCtFsend is not set in the TxFlags then SendCycleCount shall be ignored.</param>
    /// <param name="receiveCycleCount">Defines the time units within which the timeout of a response is checked. It's expressed in multiples of the PduParamName CP_P3Max in units of 10 ns. A HexCode corresponding to a value of equal to -1 shall be a case where the Client is expected to reply immediately after receipt of response/request.
    /// The min value is -2 (i.e. use default - note that it is allowable for ResendCycleCount to be -1 or -2 even when the CP ResendCtMax is 0). If either or both PduCtFsingleResponse and PduCtFresend are not set in the TxFlags then ResendCycleCount shall be ignored.</param>
    /// <param name="sendFrequency">In conjunction with a sendCycleCount that specifies more than one transmission, this is the time interval, in microseconds, between each transmission. If the PduCtFsend is not set in transmit flags then SendFrequency shall be ignored. Delay rates less than polling rates may cause indeterminate results.</param>
    /// <param name="useTemporaryComParameterUpdate">Only in effect if transmitFlags has PduCtFsetParameter set. Set to true for the communication parameters sent with ComPrimitive parameters to be used only for the execution of this communication primitive.</param>
    /// <param name="acceptanceId">
    /// Optionally, if TxFlags #PduComTransmissionFlags.PduCtFacceptid is set, then the acceptance identifier shall also be provided. 
    /// This identifier shall be used to define how response data shall be matched.
    /// </param>
    /// <returns>
    /// A ComPrimitive containing the identifier generated as a response to this request.
    /// This Id can be matched against the ComPrimitiveState when the CommunicationPrimitiveNotification event occurs.
    /// </returns>
    public ComPrimitive StartCommunication(byte[] comPrimitiveData, IEnumerable<ResponseData> expectedResponse, TransmitFlags txFlags = TransmitFlags.None, int sendCycleCount = 1, int receiveCycleCount = -2, uint sendFrequency = 0, bool useTemporaryComParameterUpdate = false, uint acceptanceId = 0)
    {
        ComLogicalLinkDestroyedException.ThrowIfDestroyed(this.IsDestroyed);
        // Every expected response is marshalled with the same acceptance ID.
        var responses = expectedResponse.Select(x => x.ToNative(acceptanceId)).ToArray();

        // Build native structure from responses
        var response = default(ModuleInfoBuffer);
        // Native request order: send cycle count, receive cycle count, send interval, transmit
        // flags, the temporary-update switch as 0 or 1, then the expected responses.
        response.SetMajorVersion(sendCycleCount);
        response.SetMinorVersion(receiveCycleCount);
        response.SetModuleId(sendFrequency);
        response.SetStructValue((uint)txFlags);
        response.SetFlags(Convert.ToUInt32(useTemporaryComParameterUpdate));
        response.SetEntries(responses);
        var responsePtr = response.ToPtr();

        // Copy packet data to unmanaged heap
        var data = comPrimitiveData.ToPtr(0);
        try
        {
            // Call PDU API to start the request
            PduApiException.ThrowIfError(this.pduApi.GetFunctionLibrary().GetDelegate<Iso22900Api.StartComPrimitive>(true).Invoke(this.moduleId, this.GetLinkId(), ComPrimitiveType.Request, (uint)comPrimitiveData.Length, data, responsePtr, IntPtr.Zero, out var id));

            // Registered under the native ID so that status events in OnCallback can update its
            // state.
            var comPrimitive = new ComPrimitive(id);
            lock (this.comPrimitives) this.comPrimitives.Add(id, comPrimitive);
            return comPrimitive;
        }
        finally
        {
            // Native buffers are freed however the call ends, since native code gets them only for
            // the duration of the call.
            Marshal.FreeHGlobal(data);
            Marshal.FreeHGlobal(responsePtr);
            for (var i = 0; i < responses.Length; ++i)
            {
                responses[i].Dispose();
            }

            response.Dispose();
        }
    }

    /// <summary> This requests the aborting of a Communication Primitive for which the StartCommunication has already been
    /// completed.This is the way in which the recurring or repetitive transmission of a periodic message can be stopped when
    /// TesterPresent is explicitly supported by the Server and the Communication Primitive has been created with a sendCycleCount
    /// that is equal to zero. </summary>
    public void StopCommunication(ComPrimitive comPrimitive)
    {
        ObjectDisposedException.ThrowIf(this.objectHasBeenDisposed, this);

        var state = comPrimitive.State;
        var destroyed = false;

        switch (state)
        {
            case ComPrimitiveState.Stopped:
            case ComPrimitiveState.Completed:
                destroyed = true;
                break;
        }

        if (destroyed)
        {
            return;
        }

        if (!this.comPrimitives.ContainsKey(comPrimitive.GetHandle()))
        {
            throw new PduApplicationException("Unable to stop the ComPrimitive because it is not owned by the ComLogicalLink.");
        }

        PduApiException.ThrowIfError(this.pduApi.GetFunctionLibrary().GetDelegate<Iso22900Api.CancelComPrimitive>(true).Invoke(this.moduleId, this.GetLinkId(), comPrimitive.GetHandle()));
    }

    public ObjectStatus GetComPrimitiveStatus(ComPrimitive comPrimitive)
    {
        ObjectDisposedException.ThrowIf(this.objectHasBeenDisposed, this);

        // Finished primitives are removed by OnCallback, so this also throws for a primitive of
        // this link that has already stopped or completed.
        if (!this.comPrimitives.ContainsKey(comPrimitive.GetHandle()))
        {
            throw new PduApplicationException("ComPrimitive not owned by this object.");
        }

        PduApiException.ThrowIfError(this.pduApi.GetFunctionLibrary().GetDelegate<Iso22900Api.GetStatus>(true).Invoke(this.moduleId, this.GetLinkId(), comPrimitive.GetHandle(), out var status, out var txQueueFlags, out var rxQueueFlags));
        return new ObjectStatus(status, txQueueFlags, rxQueueFlags);
    }

    /// <summary>
    /// The ID of the update ComPrimitive is discarded and never tracked in comPrimitives.
    /// </summary>
    public void UpdateComParameters()
    {
        ComLogicalLinkDestroyedException.ThrowIfDestroyed(this.IsDestroyed);
        // Call PDU API to update ComParameters just synced to instance
        PduApiException.ThrowIfError(this.pduApi.GetFunctionLibrary().GetDelegate<Iso22900Api.StartComPrimitive>(true).Invoke(this.moduleId, this.GetLinkId(), ComPrimitiveType.UpdateCommunicationParameters, 0, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, out var _));
    }

    public void RestoreComParameters()
    {
        ComLogicalLinkDestroyedException.ThrowIfDestroyed(this.IsDestroyed);
        // Call PDU API to restore ComParameters from defaults
        PduApiException.ThrowIfError(this.pduApi.GetFunctionLibrary().GetDelegate<Iso22900Api.StartComPrimitive>(true).Invoke(this.moduleId, this.GetLinkId(), ComPrimitiveType.RestoreCommunicationParameterDefaults, 0, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, out _));
    }

    /// <summary>This service is used to request the ID of a diagnostic object that is uniquely identified by a short name.</summary>
    /// <param name="type">Type of diagnostic object.</param>
    /// <param name="shortName">Short name of the diagnostic object to search for.</param>
    /// <returns>The ID corresponding to the specified short name.</returns>
    public uint GetObjectId(ObjectType type, string shortName)
    {
        ComLogicalLinkDestroyedException.ThrowIfDestroyed(this.IsDestroyed);
        return this.pduApi.GetObjectId(type, shortName);
    }

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Equality and hash use the link ID only.
    /// </summary>
    public bool Equals(ComLogicalLink? other)
    {
        if (other is null)
        {
            return false;
        }

        return this.GetLinkId() == other.GetLinkId();
    }

    #region // Type overrides

    public override bool Equals(object? obj) => this.Equals(obj as ComLogicalLink);

    public override int GetHashCode() => HashCode.Combine(this.GetLinkId());

    #endregion

    #region // Internal interface

    /// <summary>
    /// Reads the unique response ID table: each record's identifier maps to its ComParams. The
    /// native table is released in finally.
    /// </summary>
    internal IDictionary<uint, IEnumerable<PduParameter>> GetComPrimitiveResponseMap()
    {
        ComLogicalLinkDestroyedException.ThrowIfDestroyed(this.IsDestroyed);
        PduApiException.ThrowIfError(this.pduApi.GetFunctionLibrary().GetDelegate<Iso22900Api.GetUniqueRespIdTable>(true).Invoke(this.moduleId, this.GetLinkId(), out var ptr));
        // The returned pointer addresses a single record array.
        var result = ptr.ToArray<NativeRecordArray>(1).First();
        try
        {
            var values = result.GetRecords();
            var dictionary = new Dictionary<uint, IEnumerable<PduParameter>>();
            foreach (var item in values)
            {
                var key = item.GetIdentifier();
                var comParams = item.GetPointer().ToArray<NativeParameterBlock>(item.GetLength());
                dictionary.Add(key, comParams.Select(PduParameter.Create));
            }

            return dictionary;
        }
        finally
        {
            this.pduApi.ReleaseHandle(ptr, "ComParameter");
        }
    }

    internal PduParameter GetComParameterById(uint id)
    {
        ComLogicalLinkDestroyedException.ThrowIfDestroyed(this.IsDestroyed);
        // The status is checked inside try, so the native block is released even when the call
        // reports an error.
        var status = this.pduApi.GetFunctionLibrary().GetDelegate<Iso22900Api.GetComParam>(true).Invoke(this.moduleId, this.GetLinkId(), id, out var ptr);
        try
        {
            PduApiException.ThrowIfError(status);
            return PduParameter.Create(ptr.ToStruct<NativeParameterBlock>());
        }
        finally
        {
            this.pduApi.ReleaseHandle(ptr, "ComParameter");
        }
    }

    /// <summary>
    /// Only names from the module description file resolve; the value is then read through the API
    /// by ID.
    /// </summary>
    internal PduParameter GetComParameterByName(string shortName)
    {
        if (!this.communicationParameterCollection.TryGetValue(shortName, out var param))
        {
            throw new ArgumentException("Communication parameter with shortName not found", nameof(shortName));
        }

        var id = param.Id;
        return this.GetComParameterById(id);
    }

    internal TypedPduParameter<T> GetComParameterTyped<T>(uint id)
    {
        ComLogicalLinkDestroyedException.ThrowIfDestroyed(this.IsDestroyed);
        // Same release rule as GetComParameterById: the native block is released even on error.
        var status = this.pduApi.GetFunctionLibrary().GetDelegate<Iso22900Api.GetComParam>(true).Invoke(this.moduleId, this.GetLinkId(), id, out var ptr);
        try
        {
            PduApiException.ThrowIfError(status);
            return new TypedPduParameter<T>(ptr.ToStruct<NativeParameterBlock>());
        }
        finally
        {
            this.pduApi.ReleaseHandle(ptr, "ComParameter");
        }
    }

    /// <summary>
    /// Uses the first entry of the current response ID table as a template, overwrites the named
    /// ComParams and writes the whole set under id. An empty table makes First throw, and a name
    /// whose ID is not in the template throws KeyNotFoundException.
    /// </summary>
    internal void SetComParameterValues(uint id, ReadOnlySpan<ComParameter> comParameters, CancellationToken cancellationToken = default)
    {
        var firstSet = this.GetComPrimitiveResponseMap().First();
        var updateComParams = firstSet.Value.ToDictionary(parameter => parameter.GetParameterId());

        // Cancellation is honoured only before the write; WriteComParameters itself cannot be
        // cancelled.
        cancellationToken.ThrowIfCancellationRequested();
        for (var i = 0; i < comParameters.Length; i++)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var comParam = comParameters[i];
            var key = this.GetObjectId(ObjectType.Comparam, comParam.ShortName);
            updateComParams[key].SetValue(comParam.Value);
        }

        this.WriteComParameters(id, updateComParams.Values);
    }

    /// <summary>
    /// Writes a response ID table with one record holding id and the given ComParams.
    /// </summary>
    internal void WriteComParameters(uint id, IEnumerable<PduParameter> value)
    {
        ComLogicalLinkDestroyedException.ThrowIfDestroyed(this.IsDestroyed);
        var comParam = value.Select(x => x.ToData()).ToArray();

        var nativePtr = IntPtr.Zero;
        var list = new NativeRecordArray();
        try
        {
            var ptr = comParam.ToPtr(0);
            var record = default(HandleInfo);
            record.SetLength((uint)comParam.Length);
            record.SetIdentifier(id);
            record.SetPointer(ptr);
            // list.Dispose frees the record array; nativePtr is a separate copy of the list
            // struct, freed after it.
            list.SetRecords(new[] { record });

            nativePtr = list.ToPtr();
            PduApiException.ThrowIfError(this.pduApi.GetFunctionLibrary().GetDelegate<Iso22900Api.SetUniqueRespIdTable>(true).Invoke(this.moduleId, this.GetLinkId(), nativePtr));
        }
        finally
        {
            list.Dispose();
            Marshal.FreeHGlobal(nativePtr);
        }
    }

    #endregion

    #region // Implementation

    /// <summary>
    /// Native event callback, run on the event callback thread. Drains the link's event queue until
    /// EndOfSequence and releases every item it fetched.
    /// </summary>
    unsafe void OnCallback(VciLinkType sender, uint moduleId, uint logicalLinkId, IntPtr data1, IntPtr data2)
    {
        var pduApi = this.pduApi; // Dispose, on another thread, clears the field while an event may still be handled: the loop keeps this one
        if (this.IsDestroyed || this.objectHasBeenDisposed || pduApi is null)
        {
            return;
        }

        DpduErrorCode result;
        do
        {
            // An IntPtr of the event data is passed by PDU API.
            result = pduApi.GetFunctionLibrary().GetDelegate<Iso22900Api.GetEventItem>(true).Invoke(this.moduleId, this.GetLinkId(), out var eventItemPtr);
            try
            {
                // Breaking here still runs finally, which releases the returned pointer.
                if (result == DpduErrorCode.EndOfSequence)
                {
                    break;
                }

                // Any other error is logged in the catch below and ends draining for this
                // callback.
                PduApiException.ThrowIfError(result);

                // The event item struct is marshalled and built from memory pointed to by the IntPtr.
                var pduEvent = eventItemPtr.ToStruct<DualBufferDescriptor>();

                // Handle decides what ExtraBuffer points to.
                switch (pduEvent.Handle)
                {
                    case PduIoCtlId.Status:
                        var status = (PduStatus)pduEvent.ExtraBuffer().ToStruct<ushort>();

                        // These casts rely on ComPrimitiveState and ComLogicalLinkState sharing
                        // their values with the matching PduStatus ranges.
                        if (status >= PduStatus.ComPrimitiveIdle && status <= PduStatus.ComPrimitiveWaiting)
                        lock (this.comPrimitives)
                        {
                            // For status events Flags carries the ComPrimitive handle; events for
                            // primitives no longer tracked are ignored.
                            if (this.comPrimitives.TryGetValue(pduEvent.Flags(), out var comPrimitiveInstance))
                            {
                                comPrimitiveInstance.State = (ComPrimitiveState)status;
                                switch (comPrimitiveInstance.State)
                                {
                                    case ComPrimitiveState.Stopped:
                                    case ComPrimitiveState.Completed:
                                        // Dropped once finished, so later ownership checks for
                                        // this primitive fail.
                                        this.comPrimitives.Remove(pduEvent.Flags());
                                        break;
                                }
                            }
                        }
                        else if (status >= PduStatus.ComLogicalLinkOffline && status <= PduStatus.ComLogicalLinkCommunicationStarted)
                        {
                            this.State = (ComLogicalLinkState)status;
                        }
                        else
                        {
                            Tracer.WriteInfo($"Unhandled status: {status}");
                        }

                        break;

                    case PduIoCtlId.Info:
                        var info = pduEvent.ExtraBuffer().ToStruct<ProtocolReference>();
                        switch (info.GetDescriptor())
                        {
                            case ModuleRequestType.ComParameterChanged:
                                Tracer.WriteVerbose($"ComParameter change reported: {info.GetIndex()}");
                                this.QueueEventItem(new ComLogicalLinkEventItem(ComLogicalLinkEventType.ComParameterChanged));
                                break;

                            case ModuleRequestType.SystemConditionChanged:
                                Tracer.WriteVerbose($"System condition change reported: {info.GetIndex()}");
                                this.QueueEventItem(new ComLogicalLinkEventItem(ComLogicalLinkEventType.SystemConditionChanged));
                                break;

                            default:
                                Tracer.WriteInfo($"Unhandled info: {info.GetDescriptor()}, {info.GetIndex()}");
                                break;
                        }

                        break;

                    case PduIoCtlId.Error:
                        var error = pduEvent.ExtraBuffer().ToStruct<ErrorData>();
                        Tracer.WriteWarning($"ErrorData engaged: ErrorCodeId={error.ErrorCodeId}, ExtraErrorInfoId={error.ExtraErrorInfoId}");
                        this.QueueEventItem(new ComLogicalLinkEventItem(error));
                        break;

                    case PduIoCtlId.Result:
                        // The event item is released in finally right after this, so the pointer
                        // is valid only during this constructor call.
                        this.QueueEventItem(new ComLogicalLinkEventItem((PduFrameInfo*)pduEvent.ExtraBuffer()));
                        break;

                    default:
                        Tracer.WriteInfo($"CommChannelEvent: {pduEvent.Handle}");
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
                // Released on every path, including errors.
                pduApi.ReleaseHandle(eventItemPtr, "EventItem");
            }
        } while (result != DpduErrorCode.EndOfSequence);
    }

    /// <summary>
    /// Order matters: disconnect while the link is still usable, mark destroyed (raising
    /// Destroyed), unregister the callback before destroying the native link, then drop the API
    /// reference. Native errors here are logged, not rethrown, and a second call returns at once.
    /// </summary>
    void Dispose(bool dispose)
    {
        if (this.objectHasBeenDisposed)
        {
            return;
        }

        // Only on explicit Dispose, since a finalizer must not call into other managed objects. A
        // link closed by module loss skips Disconnect, which would throw once destroyed.
        if (dispose && this.State != ComLogicalLinkState.Closed)
        {
            this.Disconnect();
        }

        try
        {
            if (!this.IsDestroyed)
            {
                this.IsDestroyed = true;
            }

            // Unregistering first stops new callbacks for a link that is about to be destroyed.
            PduApiException.ThrowIfError(this.pduApi.GetFunctionLibrary().GetDelegate<Iso22900Api.RegisterEventCallback>(true).Invoke(this.moduleId, this.GetLinkId(), IntPtr.Zero));
            PduApiException.ThrowIfError(this.pduApi.GetFunctionLibrary().GetDelegate<Iso22900Api.DestroyComLogicalLink>(true).Invoke(this.moduleId, this.GetLinkId()));
        }
        catch (PduApiException e)
        {
            Tracer.WriteError("Exception thrown during object disposal.");
            Tracer.WriteException(e);
        }

        this.callbacks.Clear();
        this.objectHasBeenDisposed = true;
        // OnCallback copies this field first, so an event already being handled keeps a usable API
        // reference.
        this.pduApi = null;
    }

    [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "<Pending>")]
    void OnModuleLostConnection(object? sender, EventArgs e)
    {
        // State is set before IsDestroyed, so Destroyed handlers already see Closed and a later
        // Dispose skips Disconnect.
        this.State = ComLogicalLinkState.Closed;
        this.IsDestroyed = true;
    }

    #endregion
}
