/*
 * Wraps a native ISO 22900 D-PDU function library. The constructor resets and constructs the
 * native API and registers one global event callback; Dispose destructs it and closes the library.
 * Calls go through delegates fetched from the library, each tagged with a native procedure name,
 * and every returned DpduErrorCode is passed to PduApiException.ThrowIfError. Native lists
 * returned by pointer are released through ReleaseHandle in finally blocks. Module and cable
 * description files are XML deserialized on first request and cached. CallbackHandler drains
 * native events, queuing error events on the inherited event manager and raising ModuleListChanged
 * when the module list changes.
 */
namespace Velbebex.VehicleCommunications.Iso22900;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;
using FunctionLibraries;
using Files.CableDescriptionFile;
using Files.ModuleDescriptionFile;
using QuavoRix;
using Velbebex.Common;
using Types;

/// <summary>Implementation of the ISO22900 API.</summary>
public sealed class Iso22900Api : EventManager<GlobalEventItem>, IDisposable
{
	/// <summary>
	/// Location of the module description file; when null, GetModuleDescriptionFile returns null
	/// without touching the disk.
	/// </summary>
	private readonly Uri? moduleDescriptionFile;
	private readonly Uri? cableDescriptionFile;
	/// <summary>
	/// Cache filled by the first successful deserialization; it stays null after a failed parse, so
	/// the next call tries again.
	/// </summary>
	private Files.ModuleDescriptionFile.ModuleDescriptionFile? moduleDescriptionFileParsed;
	private Files.CableDescriptionFile.CableDescriptionFile? cableDescriptionFileParsed;
	private bool disposed;
	/// <summary>
	/// Holds each callback delegate handed to native code, keyed by its function pointer, so the
	/// garbage collector cannot reclaim a delegate that native code may still call.
	/// </summary>
	private readonly Dictionary<nint, EventCallback> delegateCache = new();
	private readonly string? name;
	/// <summary>
	/// Fresh per instance; GetModule compares it with ModuleInformation.ApiId to reject modules
	/// obtained from another instance.
	/// </summary>
	private readonly Guid id = Guid.NewGuid();
	/// <summary>
	/// Set true only after both construction and callback registration succeed; Dispose destructs
	/// only when it is true.
	/// </summary>
	private bool isConstructed;

	/// <summary>The resource id given when a link is created from resource data (PDU_ID_UNDEF).</summary>
	internal const uint CreateEventQueue = PduConstants.PduIdUndefined;

	/// <summary>Event fired when the list of modules has changed.</summary>
	public event EventHandler? ModuleListChanged;
	/// <summary>
	/// Source of every native delegate used here; it is closed only by Dispose(true).
	/// </summary>
	private readonly IVciFunctionLibrary functionLibrary;

	/// <summary>Initializes a new instance of the <see cref="Iso22900Api"/> class.</summary>
	/// <param name="functionLibrary">Function library.</param>
	/// <param name="moduleDescriptionFile">Module description file (MDF).</param>
	/// <param name="cableDescriptionFile">Cable description file (CDF).</param>
	/// <param name="name">Name.</param>
	public Iso22900Api(IVciFunctionLibrary functionLibrary, Uri? moduleDescriptionFile, Uri? cableDescriptionFile, string? name)
	{
		// Fields are assigned before Destruct and ConstructApi run, because both fetch delegates
		// through the function library.
		this.name = name;
		this.functionLibrary = functionLibrary;
		this.moduleDescriptionFile = moduleDescriptionFile;
		this.cableDescriptionFile = cableDescriptionFile;
		try
		{
			// Destructs first so that any earlier construction of the native API is reset; a
			// PduApiException here, such as the API not yet being constructed, is swallowed.
			Destruct();
		}
		catch (PduApiException) // Ignore!
		{
		}
		finally
		{
			// Runs from finally, so construction is attempted even if Destruct threw another
			// exception; that exception still propagates afterwards.
			ConstructApi(null);
		}
	}

	/// <summary>Finalizes an instance of the <see cref="Iso22900Api"/> class.</summary>
	~Iso22900Api() => Dispose(false);

	/// <summary>Gets the unique Id.</summary>
	public Guid Id => id;

	/// <summary>Gets the name.</summary>
	public string? Name => name;

	/// <summary>Gets a value indicating whether this instance is constructed.</summary>
	/// <value>
	///   <c>true</c> if this instance is constructed; otherwise, <c>false</c>.</value>
	public bool IsConstructed { get => isConstructed; set => isConstructed = value; }

	/// <summary>Retrieves the function library.</summary>
	/// <returns>Function library.</returns>
	internal IVciFunctionLibrary GetFunctionLibrary() => this.functionLibrary;

	/// <summary>Gets the module description file.</summary>
	/// <returns>Module description file.</returns>
	public Files.ModuleDescriptionFile.ModuleDescriptionFile? GetModuleDescriptionFile()
	{
		// With no file configured there is nothing to parse, and no cached result is kept for this
		// case.
		if (moduleDescriptionFile is null)
			return null;

		if (moduleDescriptionFileParsed is null)
		{
			// Only XmlException and InvalidOperationException are caught, the latter being how
			// XmlSerializer reports malformed content; an error opening the file itself propagates
			// to the caller.
			XmlSerializer x = new XmlSerializer(typeof(Files.ModuleDescriptionFile.ModuleDescriptionFile));
			using XmlReader y = XmlReader.Create(moduleDescriptionFile!.LocalPath);
			try
			{
				// A null or differently typed result leaves the cache empty, so the method returns
				// null.
				if (x.Deserialize(y) is Files.ModuleDescriptionFile.ModuleDescriptionFile a)
					moduleDescriptionFileParsed = a;
			}
			catch (Exception e) when (e is XmlException || e is InvalidOperationException)
			{
				// Parse failures are logged as warnings rather than thrown, so callers see null.
				Tracer.WriteWarning($"Read module description file \"{moduleDescriptionFile!.LocalPath}\" failed.");
				Tracer.WriteExceptionAsWarning(e);
			}
		}

		// Either the newly parsed document, an earlier cached one, or null after a failed parse.
		return moduleDescriptionFileParsed;
	}

	/// <summary>Gets the cable description file.</summary>
	/// <returns>Cable description file, if used. If invalid file, then null.</returns>
	public Files.CableDescriptionFile.CableDescriptionFile? GetCableDescriptionFile()
	{
		// Mirrors GetModuleDescriptionFile: null when unconfigured, otherwise parsed once and
		// cached on success.
		if (cableDescriptionFile is null)
			return null;

		if (cableDescriptionFileParsed is null)
		{
			// XmlSerializer reports content errors as InvalidOperationException, which the catch
			// below handles together with XmlException.
			XmlSerializer x = new(typeof(Files.CableDescriptionFile.CableDescriptionFile));
			using XmlReader y = XmlReader.Create(cableDescriptionFile.LocalPath);
			try
			{
				if (x.Deserialize(y) is Files.CableDescriptionFile.CableDescriptionFile a)
					cableDescriptionFileParsed = a;
			}
			catch (Exception e) when (e is XmlException || e is InvalidOperationException)
			{
				// The warning names the local path so the failing file can be found; the caller
				// receives null.
				Tracer.WriteWarning($"Read cable description file \"{cableDescriptionFile.LocalPath}\" failed.");
				Tracer.WriteExceptionAsWarning(e);
			}
		}

		return cableDescriptionFileParsed;
	}

	/// <summary>Retrieves module information.</summary>
	/// <returns>Module information.</returns>
	public IEnumerable<ModuleInformation> GetModuleInformation()
	{
		// The native call allocates the module id list and hands back a pointer to it, which must
		// be released with PDUDestroyItem.
		var result = GetFunctionLibrary().GetDelegate<GetModuleIds>(true)(out var ptrList);
		try
		{
			// Checked inside try so that the finally releases the pointer even when the call
			// reported an error.
			PduApiException.ThrowIfError(result);
			// Reads one NativeStructArray header from the native pointer; its elements are the
			// module entries.
			var list = ptrList.ToArray<NativeStructArray>(1u).First();
			return list.GetElements().Select(x => new ModuleInformation(x, this));
		}
		finally
		{
			// Frees the native list through PDUDestroyItem; a zero pointer is skipped and release
			// errors are only logged.
			ReleaseHandle(ptrList);
		}
	}

	/// <summary>Gets module information.</summary>
	/// <param name="moduleInfo">Module info.</param>
	/// <returns>Module object.</returns>
	/// <exception cref="ArgumentException">If the module is not from this instance of ISO22900.</exception>
	public Module GetModule(ModuleInformation moduleInfo)
	{
		// A module descriptor from another instance refers to a different native API state, so it
		// is refused outright.
		if (moduleInfo.ApiId != Id)
			throw new ArgumentException("Module is not part of API");
		// Requests a fresh module id list so the module is checked against what the native layer
		// currently reports.
		var result = GetFunctionLibrary().GetDelegate<GetModuleIds>(true)(out var ptrList);
		try
		{
			PduApiException.ThrowIfError(result);
			var list = ptrList.ToArray<NativeStructArray>(1u).First();
			var id = list.GetElements();
			for (var i = 0; i < id.Length; i++)
			{
				var info = id[i];
				// A match is an entry whose sub code equals the requested resource id; the Module
				// is then built from the caller's moduleInfo, not from this entry.
				if (info.GetSubCode() == moduleInfo.GetResourceId())
				{
					// If building the Module throws PduApiException, the loop continues with the
					// remaining entries instead of failing at once.
					try
					{
						return new Module(moduleInfo, this);
					}
					catch (PduApiException) // Ignore!
					{
					}
				}
			}
		}
		finally
		{
			// The native list is released whether the module was found, skipped or an exception
			// left the loop.
			ReleaseHandle(ptrList);
		}

		// Reached when no entry matched or every matching entry failed to build a Module.
		throw new PduApplicationException("Unable to retrieve module.");
	}

	/// <summary>Gets the conflicting resources.</summary>
	/// <param name="resourceId">The resource id already locked.</param>
	/// <param name="modules">Modules wanted.</param>
	/// <returns>Conflicting resources.</returns>
	public IEnumerable<ResourceConflict> GetConflictingResources(uint resourceId, IEnumerable<Module> modules)
	{
		// Each module supplies its own descriptor; the array order follows the modules sequence.
		var modulesId = modules.Select(x => x.BuildModuleDescriptor()).ToArray();
		// Starts at zero so the finally can pass it to ReleaseHandle safely even if the native
		// call is never made.
		var intPtr2 = IntPtr.Zero;
		var resourceStruct = new NativeStructArray();
		resourceStruct.SetElements(modulesId);
		// Copies the descriptor array into unmanaged memory for the native call; it is freed with
		// FreeHGlobal in the finally.
		var intPtr = resourceStruct.ToPtr();
		try
		{
			// The native call takes the already locked resource id and the module list and returns
			// its own allocated conflict list.
			PduApiException.ThrowIfError(GetFunctionLibrary().GetDelegate<GetConflictingResources2>(true)(resourceId, intPtr, out intPtr2));
			// Reads a single NativeItemArray from the returned pointer; each item becomes one
			// ResourceConflict paired with the requested modules.
			var conflict = intPtr2.ToArray<NativeItemArray>(1u).First();
			return conflict.GetItems().Select(x => new ResourceConflict(modules, x));
		}
		finally
		{
			// Three cleanups with separate owners: the native output goes back to PDUDestroyItem,
			// the managed struct array is disposed, and the unmanaged input block is freed here.
			ReleaseHandle(intPtr2);
			resourceStruct.Dispose();
			Marshal.FreeHGlobal(intPtr);
		}
	}

	/// <summary>Gets the object id for a short name.</summary>
	/// <param name="type">Object type.</param>
	/// <param name="shortName">Short name.</param>
	/// <returns>Object ID.</returns>
	public uint GetObjectId(ObjectType type, string shortName)
	{
		// Native lookup from object type and short name; an unknown name surfaces as a
		// PduApiException.
		PduApiException.ThrowIfError(GetFunctionLibrary().GetDelegate<GetObjectId2>(true)(type, shortName, out var objectId));
		return objectId;
	}

	/// <summary>Dispose of all resources.</summary>
	public void Dispose()
	{
		// Finalization is suppressed only after Dispose(true) has run, so the finalizer never
		// repeats the work.
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>Destructs the ISO22900.</summary>
	public void Destruct()
	{
		// Local state is cleared before the native call, so even if PDUDestruct fails this
		// instance counts as not constructed.
		delegateCache.Clear();
		IsConstructed = false;
		PduApiException.ThrowIfError(GetFunctionLibrary().GetDelegate<Destruct2>(true)());
	}

	/// <summary>
	/// The CallerArgumentExpression attribute fills expression with the caller's argument text, for
	/// example ptrList, so the warning names which pointer failed.
	/// </summary>
	internal void ReleaseHandle(IntPtr toDestroy, [CallerArgumentExpression("toDestroy")] string expression = "")
	{
		// Zero means nothing was allocated; passing it to PDUDestroyItem is avoided.
		if (toDestroy != IntPtr.Zero)
		{
			try
			{
				// Errors are logged rather than rethrown, so calling this from a finally block
				// never hides an exception already in flight.
				PduApiException.ThrowIfError(GetFunctionLibrary().GetDelegate<DestroyItem>(true)(toDestroy));
			}
			catch (PduApiException e)
			{
				Tracer.WriteWarning($"Destroying ptr \"{expression}\" failed.");
				Tracer.WriteExceptionAsWarning(e);
			}
		}
	}

	/// <summary>
	/// The disposing flag is false on the finalizer path, where the function library is not closed;
	/// the disposed flag makes repeated calls do nothing.
	/// </summary>
	private void Dispose(bool disposing)
	{
		if (disposed)
			return;
		// Destruct runs on both paths when the API is constructed; any failure is logged and
		// dropped so disposal still completes.
		if (IsConstructed)
		{
			try
			{
				Destruct();
			}
			catch (Exception e)
			{
				Tracer.WriteError("Calling destruct while disposing failed, forgetting it.");
				Tracer.WriteExceptionAsWarning(e);
			}
		}

		// Closing the library only on the disposing path avoids touching another managed object
		// from the finalizer thread.
		if (disposing)
			GetFunctionLibrary().Close();
		disposed = true;
	}

	/// <summary>
	/// Constructs ISO22900. This must be called before you call any ISO22900 functions. You can not call this again until you
	/// call Destruct. If you need to reset your DLL, call Destruct and then call this again.
	/// </summary>
	/// <param name="config">A parameter configuration file that looks like a config file. This parameter is optional.</param>
	private void ConstructApi(string? config)
	{
		// A null config is passed through as is, which the constructor always does; the
		// null-forgiving operator only silences the compiler.
		PduApiException.ThrowIfError(GetFunctionLibrary().GetDelegate<Construct>(true)(config!, IntPtr.Zero));
		var del = new EventCallback(CallbackHandler);
		// The delegate is stored in delegateCache right away so it stays reachable for as long as
		// native code holds the pointer.
		var ptr = Marshal.GetFunctionPointerForDelegate(del);
		delegateCache.Add(ptr, del);
		// Registers the callback with uint.MaxValue for both the module and link handles, the same
		// pair CallbackHandler uses when fetching events.
		PduApiException.ThrowIfError(GetFunctionLibrary().GetDelegate<RegisterEventCallback>(true)(uint.MaxValue, uint.MaxValue, ptr));
		IsConstructed = true;
	}

	/// <summary>
	/// The callback's arguments are not used; each call instead drains every pending event with
	/// uint.MaxValue module and link handles.
	/// </summary>
	private void CallbackHandler(VciLinkType ptrPduApi, uint moduleResourceId, uint clientConnectionId, IntPtr ptrEventGlobalEventItem, IntPtr ptrVoidData)
	{
		IntPtr intPtr;
		DpduErrorCode result;
		do
		{
			// Each pass fetches one event item; the loop ends when the native queue reports
			// EventQueueEmpty.
			result = GetFunctionLibrary().GetDelegate<GetEventItem>(true)(uint.MaxValue, uint.MaxValue, out intPtr);
			try
			{
				// In a do-while, continue jumps to the loop condition, which is false for
				// EventQueueEmpty, so the loop ends after the finally runs.
				if (result == DpduErrorCode.EventQueueEmpty)
					continue;
				PduApiException.ThrowIfError(result);
				// The event header is read from the returned pointer; its Handle field selects how
				// the extra buffer is interpreted.
				var pduEvent = intPtr.ToStruct<DualBufferDescriptor>();
				switch (pduEvent.Handle)
				{
					case PduIoCtlId.EventItemError:
					{
						var error = pduEvent.ExtraBuffer().ToStruct<ErrorData>();
						Tracer.WriteWarning($"Event error (seriousness {error.Seriousness}, errorCode {error.ErrorCodeId}, extraInfo {error.ExtraErrorInfoId}, sourceLevel {error.SourceLevelId})");
						// Error events are both logged and queued on the inherited event manager
						// for consumers.
						QueueEventItem(new GlobalEventItem(error));
						break;
					}
					case PduIoCtlId.EventItemResourceStatus:
					{
						var status = pduEvent.ExtraBuffer().ToStruct<ProtocolReference>();
						// Of the resource status events, only a module list change is acted on;
						// other descriptors are logged at info level.
						if (status.GetDescriptor() != ModuleRequestType.ModuleListModified)
						{
							Tracer.WriteInfo($"EventCallback, unhandled status ({status.GetDescriptor()}, {status.GetIndex()})");
							break;
						}

						Tracer.WriteVerbose("Event resource status changed...");
						// Raised on the native callback thread, so handlers run there.
						ModuleListChanged?.Invoke(this, EventArgs.Empty);
						break;
					}
					default:
						Tracer.WriteInfo($"EventCallback, unhandled event ({pduEvent.Handle})");
						break;
				}
			}
			catch (PduApiException e)
			{
				Tracer.WriteException(e);
				// A failing fetch or decode stops draining for this callback; remaining events
				// wait for the next one.
				break;
			}
			finally
			{
				// Every fetched item, handled or not, is returned to the native layer through
				// PDUDestroyItem.
				ReleaseHandle(intPtr);
			}
		}
		while (result != DpduErrorCode.EventQueueEmpty);
	}

	/// <summary>
	/// Managed shape of the native event callback; ConstructApi turns an instance of it into a
	/// function pointer.
	/// </summary>
	internal delegate void EventCallback(VciLinkType pduApi, uint moduleHandle, uint comLogicalLinkHandle, nint cllTag, nint apiTag);

	/// <summary>
	/// Each delegate below is marked StdCall and carries the native export name in its
	/// ProcedureName attribute; the internal ones can be requested by other types in the assembly.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("PDUModuleConnect")]
	internal delegate DpduErrorCode ModuleConnect(uint moduleHandle);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("PDUModuleDisconnect")]
	internal delegate DpduErrorCode ModuleDisconnect(uint moduleHandle);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("PDUGetVersion")]
	internal delegate DpduErrorCode GetVersion(uint moduleHandle, [MarshalAs(UnmanagedType.Struct)] out VersionInformation versionData);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("PDUGetStatus")]
	internal delegate DpduErrorCode GetStatus(uint moduleHandle, uint comLogicalLinkHandle, uint comPrimitiveHandle, out PduStatus statusCode, out uint timestamp, out uint extraInfo);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("PDUGetLastError")]
	internal delegate DpduErrorCode GetLastError(uint moduleHandle, uint comLogicalLinkHandle, out EventError errorCode, out uint comPrimitiveHandle, out uint timestamp, out uint extraErrorInfo);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("PDUGetTimestamp")]
	internal delegate DpduErrorCode GetTimestamp2(uint moduleHandle, out uint timestamp);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("PDUGetResourceIds")]
	internal delegate DpduErrorCode GetResourceIds(uint moduleHandle, [MarshalAs(UnmanagedType.Struct)] out ConfigurationRecord resourceIdData, ref nint resourceIdList);

	/// <summary>
	/// Variant taking resource data as a raw pointer.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("PDUCreateComLogicalLink")]
	internal delegate DpduErrorCode CreateComLogicalLink(uint moduleHandle, nint resourceData, uint resourceId, nint cllTag, out uint comLogicalLinkHandle, [In] [Out] [MarshalAs(UnmanagedType.Struct)] ref UnmanagedBlob cllCreateFlag);

	/// <summary>
	/// Second binding of the same PDUCreateComLogicalLink export, with the resource data passed by
	/// reference as a ConfigurationRecord instead of as a pointer.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("PDUCreateComLogicalLink")]
	internal delegate DpduErrorCode CreateComLogicalLinkByResource(uint moduleHandle, [In] [MarshalAs(UnmanagedType.Struct)] ref ConfigurationRecord resourceData, uint resourceId, nint cllTag, out uint comLogicalLinkHandle, [In] [Out] [MarshalAs(UnmanagedType.Struct)] ref UnmanagedBlob cllCreateFlag);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("PDUDestroyComLogicalLink")]
	internal delegate DpduErrorCode DestroyComLogicalLink(uint moduleHandle, uint comLogicalLinkHandle);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("PDUGetUniqueRespIdTable")]
	internal delegate DpduErrorCode GetUniqueRespIdTable(uint moduleHandle, uint comLogicalLinkHandle, out nint uniqueRespIdTable);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("PDUSetUniqueRespIdTable")]
	internal delegate DpduErrorCode SetUniqueRespIdTable(uint moduleHandle, uint comLogicalLinkHandle, nint uniqueRespIdTable);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("PDUGetComParam")]
	internal delegate DpduErrorCode GetComParam(uint moduleHandle, uint comLogicalLinkHandle, uint paramId, out nint paramItem);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("PDUSetComParam")]
	internal delegate DpduErrorCode SetComParam(uint moduleHandle, uint comLogicalLinkHandle, nint paramItem);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("PDUConnect")]
	internal delegate DpduErrorCode Connect(uint moduleHandle, uint comLogicalLinkHandle);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("PDUDisconnect")]
	internal delegate DpduErrorCode Disconnect(uint moduleHandle, uint comLogicalLinkHandle);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("PDUGetResourceStatus")]
	internal delegate DpduErrorCode GetResourceStatus([In] [Out] [MarshalAs(UnmanagedType.Struct)] ref NativeSequenceArray resourceStatus);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("PDULockResource")]
	internal delegate DpduErrorCode LockResource(uint moduleHandle, uint comLogicalLinkHandle, uint lockMask);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("PDUUnlockResource")]
	internal delegate DpduErrorCode UnlockResource(uint moduleHandle, uint comLogicalLinkHandle, uint lockMask);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("PDURegisterEventCallback")]
	internal delegate DpduErrorCode RegisterEventCallback(uint moduleHandle, uint comLogicalLinkHandle, nint eventCallback);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("PDUGetEventItem")]
	internal delegate DpduErrorCode GetEventItem(uint moduleHandle, uint comLogicalLinkHandle, out nint eventItem);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("PDUStartComPrimitive")]
	internal delegate DpduErrorCode StartComPrimitive(uint moduleHandle, uint comLogicalLinkHandle, ComPrimitiveType primitiveType, uint dataSize, nint data, nint controlData, nint primitiveTag, out uint comPrimitiveHandle);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("PDUCancelComPrimitive")]
	internal delegate DpduErrorCode CancelComPrimitive(uint moduleHandle, uint comLogicalLinkHandle, uint comPrimitiveHandle);

	/// <summary>
	/// The private delegates below are the ones this class requests itself, for construction,
	/// destruction, freeing items, and module, conflict and object id lookups.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("PDUConstruct")]
	private delegate DpduErrorCode Construct(string optionString, nint apiTag);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("PDUDestruct")]
	private delegate DpduErrorCode Destruct2();

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("PDUDestroyItem")]
	private delegate DpduErrorCode DestroyItem(nint item);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("PDUGetModuleIds")]
	private delegate DpduErrorCode GetModuleIds(out nint moduleIdList);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("PDUGetConflictingResources")]
	private delegate DpduErrorCode GetConflictingResources2(uint resourceId, nint inputModuleList, out nint outputConflictList);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("PDUGetObjectId")]
	private delegate DpduErrorCode GetObjectId2(ObjectType objectType, string shortName, out uint objectId);
}
