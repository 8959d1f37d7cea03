/*
 * Wraps a dynamically loaded RP1210 driver behind IRp1210Library. OpenLibrary hands the file to
 * the injected IVciFunctionLibrary. Each API method then fetches a typed delegate for the matching
 * exported function, calls it and returns the driver's status code unchanged. Every public API
 * method first rejects use after Dispose, and those that reach the driver also pass IsOpen to
 * LibraryNotOpenException.ThrowIfNotOpen, so OpenLibrary has to come first. The private delegate
 * types at the end define the native signatures and tag each with its export name, and Dispose or
 * the finalizer closes an open library and drops the function library reference.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Velbebex.VehicleCommunications.FunctionLibraries;

namespace Velbebex.VehicleCommunications.Rp1210;

/// <summary>
/// Provides access to the functions in a RP1210 library.
/// </summary>
public sealed class Rp1210Library : IRp1210Library
{
	/// <summary>
	/// Set in the constructor and set to null by Dispose. Members that dereference it check
	/// _disposed first, and the null-forgiving operators depend on that order.
	/// </summary>
	private IVciFunctionLibrary? _functionLibrary;

	/// <summary>
	/// Set once by Dispose(bool) and never cleared, which makes repeat Dispose calls do nothing.
	/// </summary>
	private bool _disposed;

	/// <summary>
	/// Gets a value indicating whether the library has been opened.
	/// </summary>
	public bool IsOpen => _functionLibrary!.AssemblyFile is null == false;

	/// <summary>
	/// Gets the full path and filename for the library.
	/// </summary>
	/// <returns>A <see cref="T:System.String" /> containing a qualified path and filename for the library, or
	/// <see cref="F:System.String.Empty" /> when the library has not been loaded.</returns>
	public string LibraryFilename => _functionLibrary!.AssemblyFile?.FullName ?? string.Empty;

	/// <summary>
	/// Initializes a new instance of the <see cref="T:Velbebex.VehicleCommunications.Rp1210.Rp1210Library" /> class.
	/// </summary>
	public Rp1210Library(IVciFunctionLibrary functionLibrary)
	{
		// Nothing is loaded here; OpenLibrary has to be called before any RP1210 function.
		_functionLibrary = functionLibrary;
	}

	~Rp1210Library()
	{
		// Runs the same close-and-clear logic when Dispose was never called explicitly.
		Dispose(isDisposing: false);
	}

	/// <summary>
	/// Opens a library for use.
	/// </summary>
	/// <param name="filename">Filename of a RP1210 library.</param>
	public void OpenLibrary(string filename)
	{
		ObjectDisposedException.ThrowIf(_disposed, this);
		// There is no IsOpen check, so a second call passes another file to the function library's
		// Open. A relative path resolves against the current directory when the FileInfo is built.
		_functionLibrary!.Open(new FileInfo(filename));
	}

	/// <summary>
	/// Closes the library.
	/// </summary>
	public void CloseLibrary()
	{
		ObjectDisposedException.ThrowIf(_disposed, this);
		// Closing is skipped when nothing is loaded, so Dispose works on an instance that was
		// never opened.
		if (IsOpen)
		{
			_functionLibrary!.Close();
		}
	}

	/// <inheritdoc />
	public short ClientConnect(short nDeviceId, string fpchProtocol, int lSendBuffer, int lReceiveBuffer, short nIsAppPacketizingIncomingMessages)
	{
		ObjectDisposedException.ThrowIf(_disposed, this);
		LibraryNotOpenException.ThrowIfNotOpen(IsOpen);
		// Passes IntPtr.Zero as the window handle and copies the protocol string into a new
		// StringBuilder for marshaling. The driver's short result is returned as-is.
		return _functionLibrary!.GetDelegate<ClientConnectProc>(true)(IntPtr.Zero, nDeviceId, new StringBuilder(fpchProtocol), lSendBuffer, lReceiveBuffer, nIsAppPacketizingIncomingMessages);
	}

	/// <inheritdoc />
	public short ClientDisconnect(short nClientId)
	{
		ObjectDisposedException.ThrowIf(_disposed, this);
		LibraryNotOpenException.ThrowIfNotOpen(IsOpen);
		return _functionLibrary!.GetDelegate<ClientDisconnectProc>(true)(nClientId);
	}

	/// <inheritdoc />
	public short SendMessage(short nClientId, byte[] fpchClientMessage, short nNotifyStatusOnTx, short nBlockOnSend)
	{
		ObjectDisposedException.ThrowIf(_disposed, this);
		LibraryNotOpenException.ThrowIfNotOpen(IsOpen);
		// The message size is the array length cast to short, so arrays over 32767 bytes wrap. For
		// example, 40000 bytes is sent as -25536.
		return _functionLibrary!.GetDelegate<SendMessageProc>(true)(nClientId, fpchClientMessage, (short)fpchClientMessage.Length, nNotifyStatusOnTx, nBlockOnSend);
	}

	/// <inheritdoc />
	public short ReadMessage(short nClientId, byte[] fpchAPIMessage, short nBufferSize, short nBlockOnSend)
	{
		ObjectDisposedException.ThrowIf(_disposed, this);
		LibraryNotOpenException.ThrowIfNotOpen(IsOpen);
		// Unlike SendMessage, the size comes from the caller's nBufferSize, not the array. It
		// should not exceed fpchAPIMessage.Length, or the driver may write beyond the buffer.
		return _functionLibrary!.GetDelegate<ReadMessageProc>(true)(nClientId, fpchAPIMessage, nBufferSize, nBlockOnSend);
	}

	/// <inheritdoc />
	public short ReadDetailedVersion(short nClientID, StringBuilder fpchAPIVersionInfo, StringBuilder fpchDLLVersionInfo, StringBuilder fpchFWVersionInfo)
	{
		ObjectDisposedException.ThrowIf(_disposed, this);
		LibraryNotOpenException.ThrowIfNotOpen(IsOpen);
		// The driver fills the three StringBuilders, and each one's capacity limits how much text
		// marshaling lets it write.
		return _functionLibrary!.GetDelegate<ReadDetailedVersionProc>(true)(nClientID, fpchAPIVersionInfo, fpchDLLVersionInfo, fpchFWVersionInfo);
	}

	/// <inheritdoc />
	public short GetErrorMsg(short errorCode, StringBuilder fpchMessage)
	{
		ObjectDisposedException.ThrowIf(_disposed, this);
		LibraryNotOpenException.ThrowIfNotOpen(IsOpen);
		return _functionLibrary!.GetDelegate<GetErrorMsgProc>(true)(errorCode, fpchMessage);
	}

	/// <inheritdoc />
	public short GetLastErrorMsg(short errorCode, out int subErrorCode, StringBuilder fpchMessage, short nClientID)
	{
		ObjectDisposedException.ThrowIf(_disposed, this);
		LibraryNotOpenException.ThrowIfNotOpen(IsOpen);
		// The native call writes subErrorCode directly through the out parameter.
		return _functionLibrary!.GetDelegate<GetLastErrorMsgProc>(true)(errorCode, out subErrorCode, fpchMessage, nClientID);
	}

	/// <inheritdoc />
	public short GetHardwareStatus(short nClientID, byte[] fpchClientInfo, short nInfoSize, short nBlockOnRequest)
	{
		ObjectDisposedException.ThrowIf(_disposed, this);
		LibraryNotOpenException.ThrowIfNotOpen(IsOpen);
		return _functionLibrary!.GetDelegate<GetHardwareStatusProc>(true)(nClientID, fpchClientInfo, nInfoSize, nBlockOnRequest);
	}

	/// <inheritdoc />
	public int SendCommand(short nCommandNumber, short nClientId, byte[]? fpchClientCommand, short nMessageSize)
	{
		ObjectDisposedException.ThrowIf(_disposed, this);
		LibraryNotOpenException.ThrowIfNotOpen(IsOpen);
		// Every SendCommand overload ends here, and this is the only one that checks IsOpen. The
		// native short result is widened to int.
		return _functionLibrary!.GetDelegate<SendCommandProc>(true)(nCommandNumber, nClientId, fpchClientCommand, nMessageSize);
	}

	/// <inheritdoc />
	public int SendCommand(short nCommandNumber, short nClientId, byte[]? fpchClientCommand)
	{
		ObjectDisposedException.ThrowIf(_disposed, this);
		// A null command sends size 0. Otherwise the length is cast to short, with the same wrap
		// above 32767 bytes as SendMessage.
		short messageSize = (short)(fpchClientCommand is null ? 0 : fpchClientCommand.Length);
		return SendCommand(nCommandNumber, nClientId, fpchClientCommand, messageSize);
	}

	/// <inheritdoc />
	public int SendCommand(short nCommandNumber, short nClientId)
	{
		ObjectDisposedException.ThrowIf(_disposed, this);
		// Sends no payload: a null buffer with size 0.
		return SendCommand(nCommandNumber, nClientId, null, 0);
	}

	/// <inheritdoc />
	public int SendCommand(Rp1210Command command, short nClientId, byte[]? fpchClientCommand, short nMessageSize)
	{
		ObjectDisposedException.ThrowIf(_disposed, this);
		// Casts the enum to its short command number and forwards it to the numeric overload.
		return SendCommand((short)command, nClientId, fpchClientCommand, nMessageSize);
	}

	/// <inheritdoc />
	public int SendCommand(Rp1210Command command, short nClientId, byte[]? fpchClientCommand)
	{
		ObjectDisposedException.ThrowIf(_disposed, this);
		short messageSize = (short)(fpchClientCommand is null ? 0 : fpchClientCommand.Length);
		return SendCommand((short)command, nClientId, fpchClientCommand, messageSize);
	}

	/// <inheritdoc />
	public int SendCommand(Rp1210Command command, short nClientId)
	{
		ObjectDisposedException.ThrowIf(_disposed, this);
		return SendCommand((short)command, nClientId, null, 0);
	}

	/// <inheritdoc />
	public short Ioctl(short nClientID, int nIoctlID, IntPtr pInput, IntPtr pOutput)
	{
		ObjectDisposedException.ThrowIf(_disposed, this);
		LibraryNotOpenException.ThrowIfNotOpen(IsOpen);
		// pInput and pOutput pass through untouched. The caller owns the memory they point to and
		// its layout for the given nIoctlID.
		return _functionLibrary!.GetDelegate<IoctlProc>(true)(nClientID, nIoctlID, pInput, pOutput);
	}

	/// <inheritdoc />
	public void Dispose()
	{
		Dispose(isDisposing: true);
		// Suppressing finalization after an explicit dispose stops the finalizer from running
		// Dispose(false) later.
		GC.SuppressFinalize(this);
	}

	private void Dispose(bool isDisposing)
	{
		if (!_disposed)
		{
			// CloseLibrary has to run before _disposed is set, because it throws
			// ObjectDisposedException once the flag is true.
			CloseLibrary();
			// Later calls still fail safely, because every method checks _disposed before touching
			// this field.
			_functionLibrary = null;
			_disposed = true;
		}
	}

	/// <summary>
	/// These delegates marshal with StdCall, and ProcedureName gives the export name for each type
	/// that GetDelegate is asked for.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("RP1210_ClientConnect")]
	private delegate short ClientConnectProc(IntPtr windowHandle, short deviceId, StringBuilder protocol, int sendBuffer, int receiveBuffer, short isAppPacketizingIncomingMessages);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("RP1210_ClientDisconnect")]
	private delegate short ClientDisconnectProc(short clientId);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("RP1210_SendMessage")]
	private delegate short SendMessageProc(short clientId, byte[] clientMessage, short messageSize, short notifyStatusOnTx, short blockOnSend);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("RP1210_ReadMessage")]
	private delegate short ReadMessageProc(short clientId, byte[] apiMessage, short bufferSize, short blockOnRead);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("RP1210_ReadDetailedVersion")]
	private delegate short ReadDetailedVersionProc(short clientId, StringBuilder apiVersionInfo, StringBuilder dllVersionInfo, StringBuilder firmwareVersionInfo);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("RP1210_GetErrorMsg")]
	private delegate short GetErrorMsgProc(short errorCode, StringBuilder message);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("RP1210_GetLastErrorMsg")]
	private delegate short GetLastErrorMsgProc(short errorCode, out int subErrorCode, StringBuilder message, short clientId);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("RP1210_GetHardwareStatus")]
	private delegate short GetHardwareStatusProc(short clientId, byte[] clientInfo, short infoSize, short blockOnRequest);

	/// <summary>
	/// The native return is short, while the public SendCommand overloads widen it to int.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("RP1210_SendCommand")]
	private delegate short SendCommandProc(short commandNumber, short clientId, byte[]? clientCommand, short messageSize);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	[ProcedureName("RP1210_Ioctl")]
	private delegate short IoctlProc(short clientId, int ioctlId, IntPtr input, IntPtr output);
}
