/*
 * Declares the managed signatures of the J2534 pass-thru API functions, each as a stdcall delegate
 * type tagged with the native function name it stands for. The delegate types share no state. The
 * usual order of calls follows the API: open a device, connect a channel on it, set filters and
 * read or write messages on that channel, then disconnect and close. Several delegates carry the
 * same native name (PassThruStartMsgFilter, PassThruIoctl) and differ only in parameter types, so
 * one native function can be called with whichever marshaling fits the arguments.
 */
using System;
using System.Runtime.InteropServices;
using Velbebex.VehicleCommunications.FunctionLibraries;

namespace Velbebex.Automotive.OBD.J2534
{
    public class PassThruDelegates
    {
        /// <summary>
        /// Under J2534 the value written to productID is the device ID that PassThruClose,
        /// PassThruConnect and PassThruReadVersion take.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        [ProcedureName("PassThruOpen")]
        public delegate PassThruError PassThruOpen(string name, out UInt32 productID);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        [ProcedureName("PassThruClose")]
        public delegate PassThruError PassThruClose(UInt32 deviceID);

        /// <summary>
        /// The channel ID written to channelId is what the disconnect, read, write, filter and
        /// ioctl calls take; protocolId, flags and baudRate select the bus settings.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        [ProcedureName("PassThruConnect")]
        public delegate PassThruError PassThruConnect(UInt32 deviceID, UInt32 protocolId, UInt32 flags, UInt32 baudRate, out UInt32 channelId);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        [ProcedureName("PassThruDisconnect")]
        public delegate PassThruError PassThruDisconnect(UInt32 channelID);

        /// <summary>
        /// The array is In and Out so the filled structs are copied back. numMsgs goes in as the
        /// number of slots to fill and comes back as the number actually read, so only that many
        /// entries are valid; timeout is in milliseconds.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        [ProcedureName("PassThruReadMsgs")]
        public delegate PassThruError PassThruReadMsgs(UInt32 channelID, [In, Out] PassThruMessage[] pMsg, ref UInt32 numMsgs, UInt32 timeout);

        /// <summary>
        /// numMsgs goes in as the number of messages to send from txMsg and comes back as the
        /// number actually sent.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        [ProcedureName("PassThruWriteMsgs")]
        public delegate PassThruError PassThruWriteMsgs(UInt32 channelID, [In, Out] PassThruMessage[] txMsg, ref UInt32 numMsgs, UInt32 timeout);

        /// <summary>
        /// The ref parameters pass pointers to the three message structs; the filter ID written to
        /// msgId is what PassThruStopMsgFilter takes.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        [ProcedureName("PassThruStartMsgFilter")]
        public delegate PassThruError PassThruStartMsgFilter(UInt32 channelID,
            FilterType filterTypeType, ref PassThruMessage maskMsg, ref PassThruMessage patternMsg,
            ref PassThruMessage flowControlMsg, out UInt32 msgId);

        /// <summary>
        /// Same native function, but the flow-control argument is a raw pointer, so IntPtr.Zero can
        /// be passed for filters that take no flow-control message; a ref parameter cannot express
        /// a null pointer.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        [ProcedureName("PassThruStartMsgFilter")]
        public delegate PassThruError PassThruStartMsgFilter_2(UInt32 channelID,
            FilterType filterTypeType, ref PassThruMessage maskMsg, ref PassThruMessage patternMsg,
            IntPtr flowControlMsg, out UInt32 msgId);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        [ProcedureName("PassThruStopMsgFilter")]
        public delegate PassThruError PassThruStopMsgFilter(UInt32 channelId, UInt32 filterId);

        /// <summary>
        /// The byte arrays are converted by the named custom marshaler type rather than by default
        /// array marshaling; the output array is In and Out so results reach the caller.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        [ProcedureName("PassThruIoctl")]
        public delegate PassThruError PassThruIoctl(UInt32 channelId,
            IoCtlId ioctlId, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "Velbebex.Automotive.OBD.J2534.SafeArrayMarshaler")] byte[] pInput, [In, Out, MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "Velbebex.Automotive.OBD.J2534.SafeArrayMarshaler")] byte[] pOutput);

        /// <summary>
        /// Raw-pointer form, for ioctls whose arguments the caller marshals itself or that take
        /// null pointers.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        [ProcedureName("PassThruIoctl")]
        public delegate PassThruError PassThruIoctl_intPtr(UInt32 channelId, IoCtlId ioctlId, IntPtr inParam, IntPtr outParam);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        [ProcedureName("PassThruIoctl")]
        public delegate PassThruError PassThruIoctl_msg(UInt32 channelId, IoCtlId ioctlId,
            ref PassThruMessage inmsg, ref PassThruMessage outmsg);

        /// <summary>
        /// SConfig arrays are converted by their own named custom marshaler type.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        [ProcedureName("PassThruIoctl")]
        public delegate PassThruError PassThruIoctl_sconfig(UInt32 channelId, IoCtlId ioctlId, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "Velbebex.Automotive.OBD.J2534.SConfigArrayMarshaler")] SConfig[] pInput, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "Velbebex.Automotive.OBD.J2534.SConfigArrayMarshaler")] SConfig[] pOutput);

        /// <summary>
        /// Form for ioctls that return one 32-bit value through outParam, with the input left as a
        /// raw pointer.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        [ProcedureName("PassThruIoctl")]
        public delegate PassThruError PassThruIoctl_uint(UInt32 channelId, IoCtlId ioctlId, IntPtr inParam, out UInt32 outParam);

        /// <summary>
        /// The caller must supply the StringBuilder with enough capacity, because the native side
        /// writes the text into it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        [ProcedureName("PassThruGetLastError")]
        public delegate PassThruError PassThruGetLastError(System.Text.StringBuilder sb);

        /// <summary>
        /// Three caller-sized buffers receive the firmware, library and API version strings for the
        /// device.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        [ProcedureName("PassThruReadVersion")]
        public delegate PassThruError PassThruReadVersion(UInt32 deviceID,
            System.Text.StringBuilder firmwareVersion, System.Text.StringBuilder dllVersion, System.Text.StringBuilder apiVersion);
    }
}
