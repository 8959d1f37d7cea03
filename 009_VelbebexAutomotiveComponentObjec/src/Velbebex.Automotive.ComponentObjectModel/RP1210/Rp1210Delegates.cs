/*
 * Declares delegate types for RP1210 entry points, each tagged with the exported procedure name it
 * stands for and the stdcall convention. Marshal.GetDelegateForFunctionPointer can wrap a
 * library's function pointer in one of these types, and the marshaller then reads the attributes
 * to pick the calling convention and string encoding.
 */
using System;
using System.Runtime.InteropServices;
using Velbebex.VehicleCommunications.FunctionLibraries;

namespace Velbebex.Automotive.ComponentObjectModel.RP1210
{
    /// <summary>The RP1210 functions of a vendor library, in the call shapes of the COM-visible <see cref="Rp1210Library"/>.</summary>
    [ComVisible(false)]
    internal static unsafe class Rp1210Delegates
    {
        /// <summary>
        /// Only this delegate sets CharSet.Ansi, so the protocol string is passed as a single-byte,
        /// null-terminated string.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [ProcedureName("RP1210_ClientConnect")]
        public delegate short ClientConnect(IntPtr windowHandle, short deviceId, string protocol, int sendBuffer, int receiveBuffer, short isAppPacketizingIncomingMessages);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        [ProcedureName("RP1210_ClientDisconnect")]
        public delegate short ClientDisconnect(short clientId);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        [ProcedureName("RP1210_SendMessage")]
        public delegate short SendMessage(short clientId, byte[] clientMessage, short messageSize, short notifyStatusOnTx, short blockOnSend);

        /// <summary>
        /// [Out] makes the marshaller copy the filled buffer back into the managed array after the
        /// call; bufferSize tells the library how much room it has.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        [ProcedureName("RP1210_ReadMessage")]
        public delegate short ReadMessage(short clientId, [Out] byte[] apiMessage, short bufferSize, short blockOnRead);

        /// <summary>
        /// The byte* parameters are what require the unsafe modifier on the class; the caller
        /// provides the three output buffers.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        [ProcedureName("RP1210_ReadDetailedVersion")]
        public delegate short ReadDetailedVersion(short clientId, byte* apiVersionInfo, byte* dllVersionInfo, byte* firmwareVersionInfo);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        [ProcedureName("RP1210_GetErrorMsg")]
        public delegate short GetErrorMsg(short errorCode, byte* message);

        /// <summary>
        /// subErrorCode is an out int, so the marshaller passes the address of a managed int for
        /// the library to fill.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        [ProcedureName("RP1210_GetLastErrorMsg")]
        public delegate short GetLastErrorMsg(short errorCode, out int subErrorCode, byte* message, short clientId);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        [ProcedureName("RP1210_GetHardwareStatus")]
        public delegate short GetHardwareStatus(short clientId, [Out] byte[] clientInfo, short infoSize, short blockOnRequest);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        [ProcedureName("RP1210_SendCommand")]
        public delegate short SendCommand(short commandNumber, short clientId, byte[] clientCommand, short messageSize);

        /// <summary>
        /// Input and output are raw IntPtr values, so their layout is left entirely to the caller.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        [ProcedureName("RP1210_Ioctl")]
        public delegate short Ioctl(short clientId, int ioctlId, IntPtr input, IntPtr output);
    }
}
