/*
 * Wraps an RP1210 vehicle-interface DLL for COM clients. OpenLibrary loads the DLL into a
 * WindowsVciFunctionLibrary, and each API method then resolves the matching native entry point by
 * delegate type, calls it, and converts buffers and ANSI strings for the caller. OpenLibrary,
 * CloseLibrary and every API method first reject use after Dispose, and the API methods also check
 * IsOpen before touching the library. The required order is therefore OpenLibrary, then any calls,
 * then CloseLibrary or Dispose. CloseLibrary lets the same instance be opened again, but Dispose
 * ends it for good.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Velbebex.VehicleCommunications.FunctionLibraries;

namespace Velbebex.Automotive.ComponentObjectModel.RP1210
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDispatch)]
    [System.Runtime.InteropServices.Guid("DFB1DC0E-1C8A-4FC4-92C4-36A42D17F615")]
    public sealed unsafe class Rp1210Library : IDisposable
    {
        /// <summary>
        /// Null whenever no DLL is loaded; IsOpen is derived from it, so assigning this field is
        /// what opens or closes the wrapper.
        /// </summary>
        private WindowsVciFunctionLibrary _functionLibrary;

        /// <summary>
        /// Set once by Dispose(bool) and never cleared.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Holds the path exactly as passed to OpenLibrary, without normalizing it; CloseLibrary
        /// resets it to empty.
        /// </summary>
        public string LibraryFilename { get; private set; } = string.Empty;

        /// <summary>
        /// COM creation needs a public parameterless constructor; nothing is loaded until
        /// OpenLibrary is called.
        /// </summary>
        public Rp1210Library()
        {
        }

        public bool IsOpen => _functionLibrary != null;

        public void OpenLibrary(string filename)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("Rp1210Library");
            }
            // A second OpenLibrary without CloseLibrary throws and leaves the first DLL loaded and
            // in use.
            if (IsOpen)
            {
                throw new LibraryAlreadyOpenException("Rp1210Library is already open.");
            }
            // FileInfo throws on a null or empty path, and the WindowsVciFunctionLibrary
            // constructor throws FileLoadException if LoadLibrary fails. In both cases
            // _functionLibrary stays null and LibraryFilename keeps its old value, because both
            // assignments come after.
            _functionLibrary = new WindowsVciFunctionLibrary(new FileInfo(filename));
            LibraryFilename = filename;
        }

        public void CloseLibrary()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("Rp1210Library");
            }
            // Closing when nothing is open is allowed and only clears the filename. If freeing the
            // DLL throws ClosingLibraryFailedException, the next two lines are skipped and the
            // wrapper still reports IsOpen.
            _functionLibrary?.Dispose();
            _functionLibrary = null;
            LibraryFilename = string.Empty;
        }

        /// <summary>
        /// Releases the DLL and marks the object disposed; a second call does nothing, and unlike
        /// after CloseLibrary the instance cannot be opened again.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Opens a client connection, always passing zero as the first, handle-typed native
        /// argument, and returns the native result unchanged.
        /// </summary>
        public short ClientConnect(short nDeviceId, string fpchProtocol, int lSendBuffer, int lReceiveBuffer, short nIsAppPacketizingIncomingMsgs)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("Rp1210Library");
            }
            // Order matters: the disposed check runs first, then the open check, so
            // _functionLibrary is non-null by the time GetDelegate is called.
            LibraryNotOpenException.ThrowIfNotOpen(IsOpen);
            // GetDelegate finds the export named by the delegate type's ProcedureName attribute,
            // or by the type name if it has none. It caches the delegate per type and throws
            // ProcedureAddressNotFoundException if the DLL lacks the export, and ThrowIfNull adds
            // a second guard against a null result.
            var @delegate = _functionLibrary.GetDelegate<Rp1210Delegates.ClientConnect>();
            DelegateNotFoundException.ThrowIfNull(@delegate, "ClientConnect");
            return @delegate(IntPtr.Zero, nDeviceId, fpchProtocol, lSendBuffer, lReceiveBuffer, nIsAppPacketizingIncomingMsgs);
        }

        public short ClientDisconnect(short nClientId)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("Rp1210Library");
            }
            LibraryNotOpenException.ThrowIfNotOpen(IsOpen);
            var @delegate = _functionLibrary.GetDelegate<Rp1210Delegates.ClientDisconnect>();
            DelegateNotFoundException.ThrowIfNull(@delegate, "ClientDisconnect");
            return @delegate(nClientId);
        }

        /// <summary>
        /// Sends the whole array; its length is cast to short, so only messages of up to 32767
        /// bytes fit the native size argument.
        /// </summary>
        public short SendMessage(short nClientId, byte[] fpchClientMessage, short nNotifyStatusOnTx, short nBlockOnSend)
        {
            // Checked before the disposed test, so a null message throws ArgumentNullException
            // even on a disposed instance.
            if (fpchClientMessage == null)
            {
                throw new ArgumentNullException("fpchClientMessage");
            }
            if (_disposed)
            {
                throw new ObjectDisposedException("Rp1210Library");
            }
            LibraryNotOpenException.ThrowIfNotOpen(IsOpen);
            var @delegate = _functionLibrary.GetDelegate<Rp1210Delegates.SendMessage>();
            DelegateNotFoundException.ThrowIfNull(@delegate, "SendMessage");
            return @delegate(nClientId, fpchClientMessage, (short)fpchClientMessage.Length, nNotifyStatusOnTx, nBlockOnSend);
        }

        /// <summary>
        /// Reads into a new buffer of nBufferSize bytes and hands back the whole array, not trimmed
        /// to the returned result. A negative size makes the allocation throw OverflowException
        /// before any native call.
        /// </summary>
        public short ReadMessage(short nClientId, out byte[] fpchAPIMessage, short nBufferSize, short nBlockOnSend)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("Rp1210Library");
            }
            LibraryNotOpenException.ThrowIfNotOpen(IsOpen);
            var array = new byte[nBufferSize];
            var @delegate = _functionLibrary.GetDelegate<Rp1210Delegates.ReadMessage>();
            DelegateNotFoundException.ThrowIfNull(@delegate, "SendMessage");
            var result = @delegate(nClientId, array, nBufferSize, nBlockOnSend);
            fpchAPIMessage = array;
            return result;
        }

        /// <summary>
        /// Each version string is read from its own 17-byte buffer, which holds 16 ANSI characters
        /// plus the terminator, and is decoded up to the first null even when the native result
        /// reports an error.
        /// </summary>
        public short ReadDetailedVersion(short nClientID, out string fpchAPIVersionInfo, out string fpchDLLVersionInfo, out string fpchFWVersionInfo)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("Rp1210Library");
            }
            LibraryNotOpenException.ThrowIfNotOpen(IsOpen);
            // stackalloc memory is gone once the method returns, so PtrToStringAnsi must copy the
            // texts into managed strings before returning.
            var fpchAPIVersionInfo2 = stackalloc byte[17];
            var fpchDLLVersionInfo2 = stackalloc byte[17];
            var fpchFWVersionInfo2 = stackalloc byte[17];
            var @delegate = _functionLibrary.GetDelegate<Rp1210Delegates.ReadDetailedVersion>();
            DelegateNotFoundException.ThrowIfNull(@delegate, "ReadDetailedVersion");
            var result = @delegate(nClientID, fpchAPIVersionInfo2, fpchDLLVersionInfo2, fpchFWVersionInfo2);
            fpchAPIVersionInfo = Marshal.PtrToStringAnsi((IntPtr)fpchAPIVersionInfo2);
            fpchDLLVersionInfo = Marshal.PtrToStringAnsi((IntPtr)fpchDLLVersionInfo2);
            fpchFWVersionInfo = Marshal.PtrToStringAnsi((IntPtr)fpchFWVersionInfo2);
            return result;
        }

        /// <summary>
        /// Fetches the text for an error code into an 80-byte stack buffer and returns it as a
        /// managed string alongside the native result.
        /// </summary>
        public short GetErrorMsg(short errorCode, out string fpchMessage)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("Rp1210Library");
            }
            LibraryNotOpenException.ThrowIfNotOpen(IsOpen);
            var _fpchMessageValue = stackalloc byte[80];
            var @delegate = _functionLibrary.GetDelegate<Rp1210Delegates.GetErrorMsg>();
            DelegateNotFoundException.ThrowIfNull(@delegate, "GetErrorMsg");
            var result = @delegate(errorCode, _fpchMessageValue);
            fpchMessage = Marshal.PtrToStringAnsi((IntPtr)_fpchMessageValue);
            return result;
        }

        /// <summary>
        /// Like GetErrorMsg, but it also passes the client id and returns the native sub-error
        /// code; both outputs come straight from the native call.
        /// </summary>
        public short GetLastErrorMsg(short errorCode, out int subErrorCode, out string fpchMessage, short nClientID)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("Rp1210Library");
            }
            LibraryNotOpenException.ThrowIfNotOpen(IsOpen);
            var _fpchMessageValue = stackalloc byte[80];
            var @delegate = _functionLibrary.GetDelegate<Rp1210Delegates.GetLastErrorMsg>();
            DelegateNotFoundException.ThrowIfNull(@delegate, "GetLastErrorMsg");
            var result = @delegate(errorCode, out subErrorCode, _fpchMessageValue, nClientID);
            fpchMessage = Marshal.PtrToStringAnsi((IntPtr)_fpchMessageValue);
            return result;
        }

        /// <summary>
        /// Fills a new nInfoSize-byte array with device status; as in ReadMessage, the array keeps
        /// its full size whatever the native call wrote.
        /// </summary>
        public short GetHardwareStatus(short nClientID, out byte[] fpchClientInfo, short nInfoSize, short nBlockOnRequest)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("Rp1210Library");
            }
            LibraryNotOpenException.ThrowIfNotOpen(IsOpen);
            var array = new byte[nInfoSize];
            var @delegate = _functionLibrary.GetDelegate<Rp1210Delegates.GetHardwareStatus>();
            DelegateNotFoundException.ThrowIfNull(@delegate, "GetHardwareStatus");
            var result = @delegate(nClientID, array, nInfoSize, nBlockOnRequest);
            fpchClientInfo = array;
            return result;
        }

        /// <summary>
        /// The only SendCommand overload that calls the DLL, and the other five all funnel into it.
        /// nMessageSize is passed unchanged and is never checked against the array length.
        /// </summary>
        public int SendCommand(short nCommandNumber, short nClientId, byte[] fpchClientCommand, short nMessageSize)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("Rp1210Library");
            }
            LibraryNotOpenException.ThrowIfNotOpen(IsOpen);
            var @delegate = _functionLibrary.GetDelegate<Rp1210Delegates.SendCommand>();
            DelegateNotFoundException.ThrowIfNull(@delegate, "SendCommand");
            return @delegate(nCommandNumber, nClientId, fpchClientCommand, nMessageSize);
        }

        /// <summary>
        /// Derives the size from the array: null gives 0, and a 10-byte command gives 10.
        /// </summary>
        public int SendCommand(short nCommandNumber, short nClientId, byte[] fpchClientCommand)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("Rp1210Library");
            }
            var nMessageSize = fpchClientCommand != null ? (short)fpchClientCommand.Length : (short)0;
            return SendCommand(nCommandNumber, nClientId, fpchClientCommand, nMessageSize);
        }

        public int SendCommand(short nCommandNumber, short nClientId)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("Rp1210Library");
            }
            // The literal 0 and null resolve to the short-typed four-argument overload, which
            // performs the open check.
            return SendCommand(nCommandNumber, nClientId, null, 0);
        }

        /// <summary>
        /// Overload of SendCommand that takes the command number
        /// as a 32-bit value.
        /// </summary>
        public int SendCommand(int command, short nClientId, byte[] fpchClientCommand, short nMessageSize)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("Rp1210Library");
            }
            // A call such as SendCommand(5, id) binds to this overload because 5 is an int. In the
            // default unchecked context the cast keeps only 16 bits, so 65537 (0x10001) becomes 1
            // and 40000 becomes -25536.
            return SendCommand((short)command, nClientId, fpchClientCommand, nMessageSize);
        }

        /// <summary>
        /// Overload of SendCommand that takes the command number
        /// as a 32-bit value.
        /// </summary>
        public int SendCommand(int command, short nClientId, byte[] fpchClientCommand)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("Rp1210Library");
            }
            // Null maps to size 0; both the length and the command number are truncated to 16 bits
            // by their short casts.
            var nMessageSize = fpchClientCommand != null ? (short)fpchClientCommand.Length : (short)0;
            return SendCommand((short)command, nClientId, fpchClientCommand, nMessageSize);
        }

        /// <summary>
        /// Overload of SendCommand that takes the command number
        /// as a 32-bit value.
        /// </summary>
        public int SendCommand(int command, short nClientId)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("Rp1210Library");
            }
            return SendCommand((short)command, nClientId, null, 0);
        }

        /// <summary>
        /// Passes both pointers to the native ioctl untouched; the caller owns that memory and must
        /// size it for the given ioctl id.
        /// </summary>
        public short Ioctl(short nClientID, int nIoctlID, nint pInput, nint pOutput)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("Rp1210Library");
            }
            LibraryNotOpenException.ThrowIfNotOpen(IsOpen);
            var @delegate = _functionLibrary.GetDelegate<Rp1210Delegates.Ioctl>();
            DelegateNotFoundException.ThrowIfNull(@delegate, "Ioctl");
            return @delegate(nClientID, nIoctlID, pInput, pOutput);
        }

        /// <summary>
        /// The body runs only once; the DLL is released only when disposing is true, and with no
        /// finalizer in this class, Dispose() is its only caller.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    _functionLibrary?.Dispose();
                    _functionLibrary = null;
                }
                _disposed = true;
            }
        }
    }
}
