/*
 * Wraps a COM-registered RP1210 library behind IRp1210Library. The constructor builds an instance
 * from a fixed CLSID, and each member then forwards its call by late-bound reflection
 * (InvokeMember) on that single instance. Every method first rejects use after disposal, and the
 * client-level calls also ask the COM object whether its library is open, so OpenLibrary must
 * succeed before ClientConnect, SendMessage and the rest. Calls that return buffers or strings
 * pass those arguments by reference through ParameterModifier, then copy the results out of the
 * argument array into the caller's array or StringBuilder. Dispose and the finalizer share one
 * path that releases the COM reference once.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

using Velbebex.VehicleCommunications;
using Velbebex.VehicleCommunications.FunctionLibraries;
using Velbebex.VehicleCommunications.Rp1210;
using Velbebex.VehicleCommunications.Rp1210.Exceptions;

namespace Velbebex.Automotive.RP1210
{
    public sealed class Rp1210LibraryCom : IRp1210Library
    {
        /// <summary>
        /// Property reads (IsOpen, LibraryFilename) use GetProperty; every other member is reached
        /// through the InvokeMethod flags below.
        /// </summary>
        private const BindingFlags PropertyBindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty;
        private const BindingFlags InvokeMethodBindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod;
        /// <summary>
        /// Both fields are set once in the constructor and used by every member for the rest of the
        /// object's life.
        /// </summary>
        private readonly Type _myComObjectType;
        private readonly object _myComObject;
        /// <summary>
        /// Set only inside Dispose(bool). Each method checks it, but the two properties do not.
        /// </summary>
        private bool _disposed;

        public Rp1210LibraryCom()
        {

            var object_instance = Type.GetTypeFromCLSID(new Guid("DFB1DC0E-1C8A-4FC4-92C4-36A42D17F615"));
            // A null type is turned into a COMException, so a constructed instance always holds a
            // type and an object.
            if (object_instance is null)
            {
                throw new COMException("Could not create COM object.");
            }

            _myComObjectType = object_instance;

            // The COM object is created here. A null result becomes a COMException, so later
            // members never see a null _myComObject.
            var create_instance = Activator.CreateInstance(_myComObjectType);
            if (create_instance is null)
            {
                throw new COMException("Could not create instance of COM object.");
            }

            _myComObject = create_instance;
        }

        /// <summary>
        /// Runs only if Dispose was never called. It passes false, which skips the IDisposable path
        /// but still releases the COM reference.
        /// </summary>
        ~Rp1210LibraryCom()
        {
            Dispose(false);
        }

        #region public bool IsOpen
        public bool IsOpen
        {
            get
            {
                // Queries the COM object on every read; nothing is cached, so each IsOpen check
                // below is a full late-bound call.
                var object_instance = _myComObjectType.InvokeMember("IsOpen", PropertyBindingFlags,
                    null, _myComObject, null, System.Globalization.CultureInfo.InvariantCulture);
                // The nullable cast maps a null reply to false instead of throwing.
                return ((bool?)object_instance).GetValueOrDefault();
            }
        }
        #endregion

        #region public string LibraryFilename
        public string LibraryFilename
        {
            get
            {
                var object_instance = _myComObjectType.InvokeMember("LibraryFilename", PropertyBindingFlags,
                    null, _myComObject, null, System.Globalization.CultureInfo.InvariantCulture);
                // A null or non-string reply becomes an empty string, so callers never get null.
                return object_instance as string ?? string.Empty;
            }
        }
        #endregion

        #region public void OpenLibrary(string filename)
        /// <summary>
        /// No IsOpen check here, because this call is what opens the library. The filename is
        /// forwarded unchanged.
        /// </summary>
        public void OpenLibrary(string filename)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            _myComObjectType.InvokeMember("OpenLibrary", InvokeMethodBindingFlags,
                null, _myComObject, new object[] { filename }, System.Globalization.CultureInfo.InvariantCulture);
        }
        #endregion

        #region public void CloseLibrary()
        /// <summary>
        /// Like OpenLibrary, this skips the open check, so closing an already closed library is
        /// left to the COM side.
        /// </summary>
        public void CloseLibrary()
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            _myComObjectType.InvokeMember("CloseLibrary", InvokeMethodBindingFlags,
                null, _myComObject, Array.Empty<object>(), System.Globalization.CultureInfo.InvariantCulture);
        }
        #endregion

        #region public short ClientConnect(short nDeviceId, string fpchProtocol, int lSendBuffer, int lReceiveBuffer, short nIsAppPacketizingIncomingMessages)
        public short ClientConnect(short nDeviceId, string fpchProtocol, int lSendBuffer,
        int lReceiveBuffer, short nIsAppPacketizingIncomingMessages)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            // Throws before any COM call if the library is closed, so ClientConnect always needs a
            // prior successful OpenLibrary.
            LibraryNotOpenException.ThrowIfNotOpen(IsOpen);
            var object_instance = _myComObjectType.InvokeMember("ClientConnect", InvokeMethodBindingFlags, null, _myComObject,
                new object[] { nDeviceId, fpchProtocol, lSendBuffer, lReceiveBuffer, nIsAppPacketizingIncomingMessages },
                System.Globalization.CultureInfo.InvariantCulture);

            // Checked before the cast, because unboxing a null reply into short would fail with a
            // less specific exception.
            NullInvokeMemberResponseException.ThrowIfNull(object_instance);
            return (short)object_instance;
        }
        #endregion

        #region public short ClientDisconnect(short nClientId)
        public short ClientDisconnect(short nClientId)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            LibraryNotOpenException.ThrowIfNotOpen(IsOpen);
            var object_instance = _myComObjectType.InvokeMember("ClientDisconnect", InvokeMethodBindingFlags, null, _myComObject,
                new object[] { nClientId }, System.Globalization.CultureInfo.InvariantCulture);

            NullInvokeMemberResponseException.ThrowIfNull(object_instance);
            return (short)object_instance;
        }
        #endregion

        #region public short SendMessage(short nClientId, byte[] fpchClientMessage, short nNotifyStatusOnTx, short nBlockOnSend)
        public short SendMessage(short nClientId, byte[] fpchClientMessage, short nNotifyStatusOnTx, short nBlockOnSend)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            LibraryNotOpenException.ThrowIfNotOpen(IsOpen);
            var object_instance = _myComObjectType.InvokeMember("SendMessage", InvokeMethodBindingFlags, null, _myComObject,
                new object[] { nClientId, fpchClientMessage, nNotifyStatusOnTx, nBlockOnSend },
                System.Globalization.CultureInfo.InvariantCulture);

            NullInvokeMemberResponseException.ThrowIfNull(object_instance);
            return (short)object_instance;
        }
        #endregion

        #region public short ReadMessage(short nClientId, byte[] fpchAPIMessage, short nBufferSize, short nBlockOnSend)
        public short ReadMessage(short nClientId, byte[] fpchAPIMessage, short nBufferSize, short nBlockOnSend)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            // A fresh buffer of nBufferSize bytes is sent instead of the caller's array, and
            // modifiers[1] marks it by-reference so the COM side can hand back a filled array in
            // that slot. A negative nBufferSize fails here with OverflowException, before the open
            // check.
            var invoke_params = new object[] { nClientId, new byte[nBufferSize], nBufferSize, nBlockOnSend };
            var modifiers = new ParameterModifier(invoke_params.Length);
            modifiers[1] = true;

            LibraryNotOpenException.ThrowIfNotOpen(IsOpen);

            var object_instance = _myComObjectType.InvokeMember("ReadMessage", InvokeMethodBindingFlags, null, _myComObject,
                invoke_params, new[] { modifiers }, System.Globalization.CultureInfo.InvariantCulture, null);
            // Copies exactly nBufferSize bytes out of the returned slot into fpchAPIMessage. Both
            // arrays must hold at least that many bytes: for example, nBufferSize 64 with a
            // 32-byte caller array throws ArgumentException. The copy happens before the reply is
            // checked for null.
            Array.Copy((byte[])invoke_params[1], fpchAPIMessage, nBufferSize);

            NullInvokeMemberResponseException.ThrowIfNull(object_instance);
            return (short)object_instance;
        }
        #endregion

        #region public short ReadDetailedVersion(short nClientID, StringBuilder fpchAPIVersionInfo, StringBuilder fpchDLLVersionInfo, StringBuilder fpchFWVersionInfo)
        public short ReadDetailedVersion(short nClientID, StringBuilder fpchAPIVersionInfo, StringBuilder fpchDLLVersionInfo,
            StringBuilder fpchFWVersionInfo)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            // The three version strings start as null placeholders, all marked by-reference, and
            // are read back from the same slots after the call.
            var invoke_params = new object[] { nClientID, null!, null!, null! };
            var modifiers = new ParameterModifier(invoke_params.Length);
            modifiers[1] = modifiers[2] = modifiers[3] = true;

            LibraryNotOpenException.ThrowIfNotOpen(IsOpen);

            var object_instance = _myComObjectType.InvokeMember("ReadDetailedVersion", InvokeMethodBindingFlags, null, _myComObject,
                invoke_params, new[] { modifiers }, System.Globalization.CultureInfo.InvariantCulture, null);
            // Appending a null string adds nothing, so a version the COM side leaves null leaves
            // that builder unchanged.
            fpchAPIVersionInfo.Append((string)invoke_params[1]);
            fpchDLLVersionInfo.Append((string)invoke_params[2]);
            fpchFWVersionInfo.Append((string)invoke_params[3]);

            NullInvokeMemberResponseException.ThrowIfNull(object_instance);
            return (short)object_instance;
        }
        #endregion

        #region public short GetErrorMsg(short errorCode, StringBuilder fpchMessage)
        public short GetErrorMsg(short errorCode, StringBuilder fpchMessage)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            // Same out-string pattern as ReadDetailedVersion, with the message text returned in
            // slot 1.
            var invoke_params = new object[] { errorCode, null! };
            var modifiers = new ParameterModifier(invoke_params.Length);
            modifiers[1] = true;

            LibraryNotOpenException.ThrowIfNotOpen(IsOpen);

            var object_instance = _myComObjectType.InvokeMember("GetErrorMsg", InvokeMethodBindingFlags, null, _myComObject,
                invoke_params, new[] { modifiers }, System.Globalization.CultureInfo.InvariantCulture, null);
            fpchMessage.Append((string)invoke_params[1]);

            NullInvokeMemberResponseException.ThrowIfNull(object_instance);
            return (short)object_instance;
        }
        #endregion

        #region public short GetLastErrorMsg(short errorCode, out int subErrorCode, StringBuilder fpchMessage, short nClientID)
        public short GetLastErrorMsg(short errorCode, out int subErrorCode, StringBuilder fpchMessage, short nClientID)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            var invoke_params = new object[] { errorCode, null!, null!, nClientID };
            var modifiers = new ParameterModifier(invoke_params.Length);
            // Slots 1 and 2 are outputs. nClientID in slot 3 is passed by value.
            modifiers[1] = modifiers[2] = true;

            LibraryNotOpenException.ThrowIfNotOpen(IsOpen);

            var object_instance = _myComObjectType.InvokeMember("GetLastErrorMsg", InvokeMethodBindingFlags, null, _myComObject,
                invoke_params, new[] { modifiers }, System.Globalization.CultureInfo.InvariantCulture, null);
            // Unboxed as int, so the COM side must put a boxed int in slot 1 for this line to
            // succeed.
            subErrorCode = (int)invoke_params[1];
            fpchMessage.Append((string)invoke_params[2]);

            NullInvokeMemberResponseException.ThrowIfNull(object_instance);
            return (short)object_instance;
        }
        #endregion

        #region public short GetHardwareStatus(short nClientID, byte[] fpchClientInfo, short nInfoSize, short nBlockOnRequest)
        public short GetHardwareStatus(short nClientID, byte[] fpchClientInfo, short nInfoSize, short nBlockOnRequest)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            // Same pattern as ReadMessage: a new nInfoSize-byte buffer goes out by reference and
            // is copied back into fpchClientInfo, which must hold at least nInfoSize bytes.
            var invoke_params = new object[] { nClientID, new byte[nInfoSize], nInfoSize, nBlockOnRequest };
            var modifiers = new ParameterModifier(invoke_params.Length);
            modifiers[1] = true;

            LibraryNotOpenException.ThrowIfNotOpen(IsOpen);

            var object_instance = _myComObjectType.InvokeMember("GetHardwareStatus", InvokeMethodBindingFlags, null, _myComObject,
                invoke_params, new[] { modifiers }, System.Globalization.CultureInfo.InvariantCulture, null);
            Array.Copy((byte[])invoke_params[1], fpchClientInfo, nInfoSize);

            NullInvokeMemberResponseException.ThrowIfNull(object_instance);
            return (short)object_instance;
        }
        #endregion

        #region public int SendCommand(short nCommandNumber, short nClientId, byte[] fpchClientCommand, short nMessageSize)
        /// <summary>
        /// The base overload, which every SendCommand overload below ends in. It returns an int,
        /// not the short used by the other calls.
        /// </summary>
        public int SendCommand(short nCommandNumber, short nClientId, byte[] fpchClientCommand, short nMessageSize)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            LibraryNotOpenException.ThrowIfNotOpen(IsOpen);
            var object_instance = _myComObjectType.InvokeMember("SendCommand", InvokeMethodBindingFlags, null, _myComObject,
                                                  new object[] { nCommandNumber, nClientId, fpchClientCommand, nMessageSize }, System.Globalization.CultureInfo.InvariantCulture);

            NullInvokeMemberResponseException.ThrowIfNull(object_instance);
            return (int)object_instance;
        }
        public int SendCommand(short nCommandNumber, short nClientId, byte[] fpchClientCommand)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            // The length is cast to short without a check, so in the default unchecked context a
            // 40000-byte array becomes -25536; a null array gives 0.
            short i = fpchClientCommand == null ? (short)0 : (short)fpchClientCommand.Length;
            return SendCommand(nCommandNumber, nClientId, fpchClientCommand, i);
        }
        public int SendCommand(short nCommandNumber, short nClientId)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            // A command with no payload sends a null buffer with size 0.
            return SendCommand(nCommandNumber, nClientId, null!, 0);
        }
        public int SendCommand(Rp1210Command command, short nClientId, byte[] fpchClientCommand, short nMessageSize)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            // The enum is cast to its numeric value and routed to the short-based overload.
            return SendCommand((short)command, nClientId, fpchClientCommand, nMessageSize);
        }
        public int SendCommand(Rp1210Command command, short nClientId, byte[] fpchClientCommand)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            // Same null-to-zero length rule as the short-based overload above.
            short i = fpchClientCommand == null ? (short)0 : (short)fpchClientCommand.Length;
            return SendCommand(command, nClientId, fpchClientCommand, i);
        }
        public int SendCommand(Rp1210Command command, short nClientId)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            return SendCommand(command, nClientId, null!, 0);
        }
        #endregion

        /// <summary>
        /// Suppressing finalization after a full dispose keeps the finalizer from running
        /// Dispose(false) a second time.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // Sets the flag before releasing anything, so repeated Dispose calls and a later
            // finalizer run do nothing.
            if (!_disposed)
            {
                _disposed = true;
                if (disposing)
                {
                    // Only on the explicit Dispose path, since the finalizer should not call into
                    // other managed objects.
                    if (_myComObject is IDisposable myCom)
                    {
                        myCom.Dispose();
                    }
                }

                // Runs on both paths but only for a real COM wrapper, dropping this object's
                // reference so the COM server can free the instance.
                if (Marshal.IsComObject(_myComObject))
                {
                    Marshal.ReleaseComObject(_myComObject);
                }
            }
        }
    }
}
