/*
 * Declares the managed signatures of the SAE J2534 pass-thru entry points, each tagged with the
 * exported name that WindowsVciFunctionLibrary.GetDelegate looks up with GetProcAddress before
 * binding a delegate through Marshal.GetDelegateForFunctionPointer. GetDelegate caches by delegate
 * type, so the several types tagged PassThruIoctl each bind the same export separately but marshal
 * its arguments differently. Callers can then choose byte arrays, raw pointers, messages,
 * configuration arrays or a uint result for each ioctl.
 */
using System.Runtime.InteropServices;

namespace Velbebex.Automotive.ComponentObjectModel.J2534
{
    /// <summary>
    /// Only the nested delegate types are used; GetDelegate reads their ProcedureName attribute,
    /// not anything on this class, which stays hidden from COM.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class PassThruDelegates
    {
        [ProcedureName("PassThruClose")]
        public delegate int Close(uint deviceID);

        [ProcedureName("PassThruConnect")]
        public delegate int Connect(uint deviceID, uint protocolId, uint flags, uint baudRate, out uint channelId);

        [ProcedureName("PassThruDisconnect")]
        public delegate int Disconnect(uint channelID);

        /// <summary>
        /// The native side writes a null-terminated ANSI text into the buffer, so the pointer must
        /// reference writable memory large enough for it.
        /// </summary>
        [ProcedureName("PassThruGetLastError")]
        public unsafe delegate int GetLastError(byte* buffer);

        [ProcedureName("PassThruIoctl")]
        public delegate int Ioctl(uint channelId, uint ioctlId, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "Velbebex.Automotive.ComponentObjectModel.J2534.SafeArrayMarshaler")] byte[] pInput, [Out][In][MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "Velbebex.Automotive.ComponentObjectModel.J2534.SafeArrayMarshaler")] byte[] pOutput);

        [ProcedureName("PassThruIoctl")]
        public delegate int Ioctl_intPtr(uint channelId, uint ioctlId, nint inParam, nint outParam);

        [ProcedureName("PassThruIoctl")]
        public delegate int Ioctl_msg(uint channelId, uint ioctlId, ref PassThruMessage inmsg, ref PassThruMessage outmsg);

        [ProcedureName("PassThruIoctl")]
        public delegate int Ioctl_sconfig(uint channelId, uint ioctlId, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "Velbebex.Automotive.ComponentObjectModel.J2534.SConfigArrayMarshaler")] SConfig[] pInput, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "Velbebex.Automotive.ComponentObjectModel.J2534.SConfigArrayMarshaler")] SConfig[] pOutput);

        /// <summary>
        /// Variant for ioctls whose output is a single 32-bit value written back through a pointer,
        /// while the input stays a raw pointer.
        /// </summary>
        [ProcedureName("PassThruIoctl")]
        public delegate int Ioctl_uint(uint channelId, uint ioctlId, nint inParam, out uint outParam);

        /// <summary>
        /// With no UnmanagedFunctionPointer attribute on the delegate, the name is marshaled as a
        /// null-terminated ANSI string.
        /// </summary>
        [ProcedureName("PassThruOpen")]
        public delegate int Open(string name, out uint productID);

        /// <summary>
        /// The array is marked In and Out so messages written by the native side are copied back;
        /// numMsgs goes in as the number requested and comes back as the number read.
        /// </summary>
        [ProcedureName("PassThruReadMsgs")]
        public delegate int ReadMsgs(uint channelID, [Out][In] PassThruMessage[] pMsg, ref uint numMsgs, uint timeout);

        [ProcedureName("PassThruReadVersion")]
        public unsafe delegate int ReadVersion(uint deviceID, byte* firmwareVersion, byte* dllVersion, byte* apiVersion);

        [ProcedureName("PassThruStartMsgFilter")]
        public delegate int StartMsgFilter(uint channelID, uint filterTypeType, ref PassThruMessage maskMsg, ref PassThruMessage patternMsg, ref PassThruMessage flowControlMsg, out uint msgId);

        /// <summary>
        /// Same export as StartMsgFilter, but the flow-control message is a raw pointer, so a zero
        /// pointer can be passed for filter types that take none.
        /// </summary>
        [ProcedureName("PassThruStartMsgFilter")]
        public delegate int StartMsgFilter_2(uint channelID, uint filterTypeType, ref PassThruMessage maskMsg, ref PassThruMessage patternMsg, nint flowControlMsg, out uint msgId);

        [ProcedureName("PassThruStopMsgFilter")]
        public delegate int StopMsgFilter(uint channelId, uint filterId);

        /// <summary>
        /// numMsgs goes in as the count to send and comes back as the count actually sent.
        /// </summary>
        [ProcedureName("PassThruWriteMsgs")]
        public delegate int WriteMsgs(uint channelID, [Out][In] PassThruMessage[] txMsg, ref uint numMsgs, uint timeout);
    }
}
