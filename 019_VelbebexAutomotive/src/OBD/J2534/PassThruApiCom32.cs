namespace Velbebex.Automotive.OBD.J2534
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// Implements the PassThru API through a late bound COM object that wraps a PassThru DLL.
    /// </summary>
    public sealed class PassThruApiCom32 : IPassThruApi, IDisposable
    {
        /// <summary>
        /// The constant has the same name as the enum type, so BindingFlags.Instance and
        /// BindingFlags.Public still resolve to the enum members. Together they select invocation
        /// of a public instance method on the COM object.
        /// </summary>
        private const BindingFlags BindingFlags = System.Reflection.BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public;
        private readonly Type _api;
        private readonly object _instance;
        private bool _disposed;
        private readonly string _name;

        /// <summary>
        /// Initializes a new instance of the <see cref="PassThruApiCom32"/> class.
        /// </summary>
        /// <param name="name">
        /// The name.
        /// </param>
        public PassThruApiCom32(string name)
        {
            this._name = name;
            // The COM class is looked up by a fixed CLSID and must be registered on the machine.
            // Nothing is loaded until Activator.CreateInstance runs below.
            var type = Type.GetTypeFromCLSID(new Guid("CCDDF68A-70EF-4130-8CF7-5237CE2D9079"));
            if (type is null)
            {
                throw new COMException("enable creation of the pass-thru serial API 4 object");
            }

            this._api = type;
            var instance = Activator.CreateInstance(this._api);
            if (instance is null)
            {
                throw new COMException("PassThru_Serial API 4 instance could not be loaded");
            }

            this._instance = instance;
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="PassThruApiCom32"/> class.
        /// </summary>
        ~PassThruApiCom32()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name => this._name;

        /// <summary>
        /// Gets pass thru run the PassThruReadVersion Command
        /// </summary>
        public PassThruDelegates.PassThruReadVersion GetVersion => this.GetVersionImpl;

        /// <summary>
        /// Gets the pass thru execute the PassThruOpen function
        /// </summary>
        public PassThruDelegates.PassThruOpen Open => this.OpenImpl;

        /// <summary>
        /// Gets pass thru run the PassThruClose Command
        /// </summary>
        public PassThruDelegates.PassThruClose Close => this.CloseImpl;

        /// <summary>
        /// Gets the pass thru execute the PassThruConnect function
        /// </summary>
        public PassThruDelegates.PassThruConnect Connect => this.ConnectImpl;

        /// <summary>
        /// Gets the pass thru execute the PassThruDisconnect function
        /// </summary>
        public PassThruDelegates.PassThruDisconnect Disconnect => this.DisconnectImpl;

        /// <summary>
        /// Gets the pass thru stat msg filter.
        /// </summary>
        public PassThruDelegates.PassThruStartMsgFilter StartMsgFilter => this.StartMsgFilterImpl;

        /// <summary>
        /// Gets the pass thru stat msg filter 2.
        /// </summary>
        public PassThruDelegates.PassThruStartMsgFilter_2 StartMsgFilter2 => this.StartMsgFilter_2Impl;

        /// <summary>
        /// Gets the pass thru stop msg filter.
        /// </summary>
        public PassThruDelegates.PassThruStopMsgFilter StopMsgFilter => this.StopMsgFilterImpl;

        /// <summary>
        /// Gets the pass thru write msgs.
        /// </summary>
        public PassThruDelegates.PassThruWriteMsgs WriteMsgs => this.WriteMsgsImpl;

        /// <summary>
        /// Gets the pass thru read msgs.
        /// </summary>
        public PassThruDelegates.PassThruReadMsgs ReadMsgs => this.ReadMsgsImpl;

        /// <summary>
        /// Gets the pass thru execute the PassThruIoctl function with a void* input
        /// </summary>
        public PassThruDelegates.PassThruIoctl Ioctl => this.IoctlImpl;

        /// <summary>
        /// Gets the pass thru execute the PassThruIoctl function with a unsigned int* input
        /// </summary>
        public PassThruDelegates.PassThruIoctl_uint IoctlUint => this.IoctlUintImpl;

        /// <summary>
        /// Gets the pass thru execute the PassThruIoctl function with a intptr input
        /// </summary>
        public PassThruDelegates.PassThruIoctl_intPtr IoctlIntPtr => this.IoctlIntPtrImpl;

        /// <summary>
        /// Gets the pass thru execute the PassThruIoctl function with a PASSTHRU_MSG input
        /// </summary>
        public PassThruDelegates.PassThruIoctl_msg IoctlMsg => this.IoctlMsgImpl;

        /// <summary>
        /// Gets the pass thru execute the PassThruIoctl function with a SCONFIG* input
        /// </summary>
        public PassThruDelegates.PassThruIoctl_sconfig IoctlSCfg => this.IoctlSCfgImpl;

        /// <summary>
        /// Gets the last error.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public string GetLastError()
        {
            // Every late-bound call goes through InvokeMember with the method name as a string, so
            // a misspelled name only fails at run time.
            var outVal = this._api.InvokeMember("PassThruGetLastError", BindingFlags, null, this._instance, null, CultureInfo.InvariantCulture);
            if (outVal is null)
            {
                // A null result is reported as the name of ERR_NOT_SUPPORTED rather than as an
                // empty string.
                outVal = PassThruError.ERR_NOT_SUPPORTED.ToString();
            }

            return (string)outVal;
        }

        /// <summary>
        /// Loads this instance.
        /// </summary>
        /// <param name="pathToLibrary">
        /// The path to library.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool Load(string pathToLibrary)
        {
            var outVal = this._api.InvokeMember("PassThruLoadLibrary", BindingFlags, null, this._instance, [pathToLibrary], CultureInfo.InvariantCulture);
            if (outVal is null)
            {
                outVal = PassThruError.ERR_NOT_SUPPORTED;
            }

            return (bool)outVal;
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        // Implementation of the Dispose pattern.
        private void Dispose(bool disposing)
        {
            if (this._disposed)
            {
                return;
            }

            // The flag is set before any release work, so a second Dispose call, or the finalizer
            // after an explicit Dispose, returns at once.
            this._disposed = true;

            if (disposing)
            {
                // The COM object is only treated as IDisposable on the explicit Dispose path. The
                // finalizer must not call into other managed objects, which may already be
                // finalized.
                if (this._instance is IDisposable disposable)
                {
                    disposable.Dispose();
                }
            }

            // The runtime callable wrapper is released on both paths, so the COM reference is
            // dropped even when only the finalizer runs.
            if (Marshal.IsComObject(this._instance))
            {
                Marshal.ReleaseComObject(this._instance);
            }
        }

        // Implementation of the PassThruReadVersion delegate with late extension
        private PassThruError GetVersionImpl(uint did, StringBuilder apiVersion, StringBuilder firmwareVersion, StringBuilder dllVersion)
        {
            // Slot 1 starts as an empty string array and is replaced by the array the COM method
            // writes back.
            var tmp = new object[] { did, Array.Empty<string>() };

            // Marking slot 1 as by-ref makes InvokeMember copy the COM out value back into tmp[1].
            // Without it the slot would keep its initial value.
            var mods = new ParameterModifier(tmp.Length) { [1] = true };
            var outVal = this._api.InvokeMember("PassThruReadVersion", BindingFlags, null, this._instance, tmp, [mods], null, null);
            if (outVal is null)
            {
                outVal = PassThruError.ERR_NOT_SUPPORTED;
            }

            var retVal = (PassThruError)outVal;
            // The returned array must hold at least three strings, in the order API, firmware,
            // DLL. A shorter array throws IndexOutOfRangeException after the call has already run.
            var strs = (string[])tmp[1];
            apiVersion.Append(strs[0]);
            firmwareVersion.Append(strs[1]);
            dllVersion.Append(strs[2]);
            return retVal;
        }

        // Implementation of the PassThruOpen delegate with late extension
        private PassThruError OpenImpl(string name, out uint dwDeviceId)
        {
            var tmp = new object[] { name, null };

            // Slot 1 starts as null and must come back as a boxed uint. If the COM method leaves
            // it unset, unboxing on the line below throws.
            var mods = new ParameterModifier(tmp.Length) { [1] = true };
            var outVal = this._api.InvokeMember("PassThruOpen", BindingFlags, null, this._instance, tmp, [mods], null, null);
            if (outVal is null)
            {
                outVal = PassThruError.ERR_NOT_SUPPORTED;
            }

            var retVal = (PassThruError)outVal;
            // The device id is read from the by-ref slot, not from the return value.
            dwDeviceId = (uint)tmp[1];
            return retVal;
        }

        // Implementation of the PassThruClose delegate with late extension
        private PassThruError CloseImpl(uint deviceId)
        {
            var outVal = this._api.InvokeMember("PassThruClose", BindingFlags, null, this._instance, [deviceId], CultureInfo.InvariantCulture);
            if (outVal is null)
            {
                outVal = PassThruError.ERR_NOT_SUPPORTED;
            }

            return (PassThruError)outVal;
        }

        // Implementation of the PassThruConnect delegate with late extension
        private PassThruError ConnectImpl(uint did, uint protocolId, uint flags, uint baud, out uint channelId)
        {
            var tmp = new object[] { did, protocolId, flags, baud, null };

            // Only the last slot is by-ref. The device id, protocol, flags and baud rate are
            // passed in by value.
            var mods = new ParameterModifier(tmp.Length) { [4] = true };
            var outVal = this._api.InvokeMember("PassThruConnect", BindingFlags, null, this._instance, tmp, [mods], null, null);
            if (outVal is null)
            {
                outVal = PassThruError.ERR_NOT_SUPPORTED;
            }

            var retVal = (PassThruError)outVal;
            channelId = (uint)tmp[4];
            return retVal;
        }

        // Implementation of the PassThruDisconnect delegate with late extension
        private PassThruError DisconnectImpl(uint channelId)
        {
            var outVal = this._api.InvokeMember("PassThruDisconnect", BindingFlags, null, this._instance, [channelId], CultureInfo.InvariantCulture);
            if (outVal is null)
            {
                outVal = PassThruError.ERR_NOT_SUPPORTED;
            }

            return (PassThruError)outVal;
        }

        // Implementation of the PassThruStartMsgFilter delegate with late extension
        [SuppressMessage(
            "StyleCop.CSharp.ReadabilityRules",
            "SA1123:DoNotPlaceRegionsWithinElements",
            Justification = "Reviewed. Suppression is OK here.")]
        private PassThruError StartMsgFilterImpl(uint channelId, FilterType filterType, ref PassThruMessage maskMessage, ref PassThruMessage patternMessage, ref PassThruMessage flowControlMessage, out uint filterId)
        {
#region Late Delegate Implemntation
            // Messages cross the COM boundary as XML strings, not as native PASSTHRU_MSG
            // structures.
            var mask = maskMessage.ToXml();
            var pattern = patternMessage.ToXml();
            var flowControl = flowControlMessage.ToXml();
            var tmp = new object[] { channelId, filterType, mask, pattern, flowControl, null };

            // Slots 2 to 5 are marked by-ref, so the mask, pattern and flow control strings and
            // the filter id slot can all be written by the COM method.
            var mods = new ParameterModifier(tmp.Length) { [2] = true, [3] = true, [4] = true, [5] = true };
            var outVal = this._api.InvokeMember("PassThruStartMsgFilter", BindingFlags, null, this._instance, tmp, [mods], null, null);
            if (outVal is null)
            {
                outVal = PassThruError.ERR_NOT_SUPPORTED;
            }

            var retVal = (PassThruError)outVal;
            // The ref message parameters are rebuilt from the XML strings sent, so the caller
            // receives freshly parsed copies.
            filterId = (uint)tmp[5];
            maskMessage = PassThruMessage.FromXml(mask);
            patternMessage = PassThruMessage.FromXml(pattern);
            flowControlMessage = PassThruMessage.FromXml(flowControl);
            return retVal;
#endregion
        }

        // Implementation of the PassThruStartMsgFilter_2 delegate with late extension
        private PassThruError StartMsgFilter_2Impl(uint channelId, FilterType filterType, ref PassThruMessage maskMessage, ref PassThruMessage patternMessage, nint flowControl, out uint filterId)
        {
            #region Late Delegate Implemntation
            // This overload has no flow control message. Any non-zero pointer is rejected before
            // the COM object is called.
            if (flowControl != IntPtr.Zero)
            {
                throw new ArgumentException("The flow control message parameter must be NULL");
            }

            var mask = maskMessage.ToXml();
            var pattern = patternMessage.ToXml();
            var tmp = new object[] { channelId, filterType, mask, pattern, null };

            var mods = new ParameterModifier(tmp.Length) { [2] = true, [3] = true, [4] = true };
            var outVal = this._api.InvokeMember("PassThruStartMsgFilter_2", BindingFlags, null, this._instance, tmp, [mods], null, null);
            if (outVal is null)
            {
                outVal = PassThruError.ERR_NOT_SUPPORTED;
            }

            var retVal = (PassThruError)outVal;
            filterId = (uint)tmp[4];
            maskMessage = PassThruMessage.FromXml(mask);
            patternMessage = PassThruMessage.FromXml(pattern);
            return retVal;
#endregion
        }

        // Implementation of the PassThruStopMsgFilter delegate with late extension
        private PassThruError StopMsgFilterImpl(uint channelId, uint filterId)
        {
            var outVal = this._api.InvokeMember("PassThruStopMsgFilter", BindingFlags, null, this._instance, [channelId, filterId], CultureInfo.InvariantCulture);
            if (outVal is null)
            {
                outVal = PassThruError.ERR_NOT_SUPPORTED;
            }

            return (PassThruError)outVal;
        }

        // Implementation of the PassThruWriteMsgs delegate with late extension
        private PassThruError WriteMsgsImpl(uint channelId, PassThruMessage[] msg, ref uint numMsgs, uint timeout)
        {
            // Late delegate implementation for the passthru api
            #region Late Delegate Implemntation
            var xmlMsgs = msg.Select(a => a.ToXml()).ToArray();
            // numMsgs is passed in slot 2 as the requested count and read back as the count
            // actually processed.
            var tmp = new object[] { channelId, xmlMsgs, numMsgs, timeout };

            var mods = new ParameterModifier(tmp.Length) { [1] = true, [2] = true };
            var outVal = this._api.InvokeMember("PassThruWriteMsgs", BindingFlags, null, this._instance, tmp, [mods], null, null);
            if (outVal is null)
            {
                outVal = PassThruError.ERR_NOT_SUPPORTED;
            }

            var retVal = (PassThruError)outVal;
            numMsgs = (uint)tmp[2];
            var xmlMsgsRet = (string[])tmp[1];
            // Only the first numMsgs entries of msg are overwritten. For example, with four
            // messages and a returned count of 2, entries 0 and 1 are replaced and 2 and 3 keep
            // their old values. A returned count larger than msg or the returned array makes
            // Array.Copy throw.
            Array.Copy(xmlMsgsRet.Select(PassThruMessage.FromXml).ToArray(), msg, (int)numMsgs);
            return retVal;
            #endregion
        }

        // Implementation of the PassThruReadMsgs delegate with late extension
        private PassThruError ReadMsgsImpl(uint channelId, PassThruMessage[] msg, ref uint numMsgs, uint timeout)
        {
            // Late delegate implementation for the passthru api
            #region Late Delegate Implemntation
            var xmlMsgs = msg.Select(a => a.ToXml()).ToArray();
            var tmp = new object[] { channelId, xmlMsgs, numMsgs, timeout };

            var mods = new ParameterModifier(tmp.Length) { [1] = true, [2] = true };
            var outVal = this._api.InvokeMember("PassThruReadMsgs", BindingFlags, null, this._instance, tmp, [mods], null, null);
            if (outVal is null)
            {
                outVal = PassThruError.ERR_NOT_SUPPORTED;
            }

            var retVal = (PassThruError)outVal;
            numMsgs = (uint)tmp[2];
            var xmlMsgsRet = (string[])tmp[1];
            // Same rule as in WriteMsgsImpl: the returned count bounds the copy and must not
            // exceed either array. Entries past that count keep the values the caller passed in.
            Array.Copy(xmlMsgsRet.Select(PassThruMessage.FromXml).ToArray(), msg, (int)numMsgs);
            return retVal;
#endregion
        }

        // Implementation of the PassThruIoctl delegate with late extension
        private PassThruError IoctlImpl(uint channelId, IoCtlId id, byte[] input, byte[] result)
        {
            // The COM method needs an array in both slots, so null buffers become empty arrays.
            // When result was null, the caller therefore never sees any output.
            result ??= [];

            input ??= [];

            var tmp = new object[] { channelId, id, input, result };

            var mods = new ParameterModifier(tmp.Length) { [3] = true };
            var outVal = this._api.InvokeMember("PassThruIoctl", BindingFlags, null, this._instance, tmp, [mods], null, null);
            if (outVal is null)
            {
                outVal = PassThruError.ERR_NOT_SUPPORTED;
            }

            var retVal = (PassThruError)outVal;

            // Copy the returned buffer into the caller's result buffer.
            var res = (byte[])tmp[3];
            // The whole returned buffer is copied, so the caller's result array must be at least
            // as long as it. Otherwise Array.Copy throws.
            Array.Copy(res, result, res.Length);

            // Return the appropriate status.
            return retVal;
        }

        // Implementation of the PassThruIoctl_uint delegate with late extension
        private PassThruError IoctlUintImpl(uint channelId, IoCtlId id, nint input, out uint result)
        {
            // This overload only returns a value, so a non-zero input pointer is rejected before
            // the call.
            if (input != IntPtr.Zero)
            {
                throw new ArgumentException("Input number must be 0");
            }

            // With three arguments and slot 2 by-ref, the COM PassThruIoctl overload for an
            // unsigned output is the one selected.
            var tmp = new object[] { channelId, id, null };

            var mods = new ParameterModifier(tmp.Length) { [2] = true };
            var outVal = this._api.InvokeMember("PassThruIoctl", BindingFlags, null, this._instance, tmp, [mods], null, null);
            if (outVal is null)
            {
                outVal = PassThruError.ERR_NOT_SUPPORTED;
            }

            var retVal = (PassThruError)outVal;
            result = (uint)tmp[2];
            return retVal;
        }

        // Implementation of the PassThruIoctl_intPtr delegate with late extension
        private PassThruError IoctlIntPtrImpl(uint channelId, IoCtlId id, nint input, nint result)
        {
            // Both pointers must be zero because only the channel id and ioctl id are sent.
            if (input != IntPtr.Zero || result != IntPtr.Zero)
            {
                throw new ArgumentException("Input specifier and Output options must be NULL");
            }

            // Passing only two arguments selects the PassThruIoctl overload that takes no input or
            // output.
            var outVal = this._api.InvokeMember("PassThruIoctl", BindingFlags, null, this._instance, [channelId, id], CultureInfo.InvariantCulture);
            if (outVal is null)
            {
                outVal = PassThruError.ERR_NOT_SUPPORTED;
            }

            return (PassThruError)outVal;
        }

        // Implementation of the PassThruIoctl_msg delegate with late extension
        private PassThruError IoctlMsgImpl(uint channelId, IoCtlId id, ref PassThruMessage input, ref PassThruMessage result)
        {
            // PassThogruMessages are passed by value and, to simplify the native struct layout and code to manage it, we will make
            // all messages returned by value.
            #region Late Delegate Implemntation
            var mask = input.ToXml();
            var gotMsg = result.ToXml();
            var tmp = new object[] { channelId, id, mask, gotMsg };

            var mods = new ParameterModifier(tmp.Length) { [2] = true, [3] = true };
            var outVal = this._api.InvokeMember("PassThruIoctl", BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public, null, this._instance, tmp, [mods], null, null);
            if (outVal is null)
            {
                outVal = PassThruError.ERR_NOT_SUPPORTED;
            }

            var retVal = (PassThruError)outVal;

            // Both messages are read back from the by-ref slots, so the COM method can change the
            // input message as well as the result.
            input = PassThruMessage.FromXml((string)tmp[2]);
            result = PassThruMessage.FromXml((string)tmp[3]);
            return retVal;
#endregion
        }

        // Implementation of the PassThruIoctl_sconfig delegate with late extension
        private PassThruError IoctlSCfgImpl(uint channelId, IoCtlId id, SConfig[] input, SConfig[] result)
        {
            // Configs are sent by value so we cannot write this to permit a PassThru DLL to change them
            #region Late Delegate Implemntation
            var inputs = input.Select(cfg => cfg.ToXml()).ToArray();
            // A null result sends an empty array, and the matching copy below is skipped. The
            // input array, however, must not be null, because Select throws on it.
            var outputs = result != null ? result.Select(cfg => cfg.ToXml()).ToArray() : Array.Empty<string>();
            var tmp = new object[] { channelId, id, inputs, outputs };

            var mods = new ParameterModifier(tmp.Length) { [2] = true, [3] = true };
            var outVal = this._api.InvokeMember("PassThruIoctl", BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public, null, this._instance, tmp, [mods], null, null);
            if (outVal is null)
            {
                outVal = PassThruError.ERR_NOT_SUPPORTED;
            }

            var retVal = (PassThruError)outVal;
            // Every input entry is replaced with a config parsed from the XML strings that were
            // sent.
            Array.Copy(inputs.Select(SConfig.FromXml).ToArray(), input, inputs.Length);

            if (result != null)
            {
                // The result array must be at least as long as the outputs array, otherwise
                // Array.Copy throws.
                Array.Copy(outputs.Select(SConfig.FromXml).ToArray(), result, outputs.Length);
            }

            return retVal;
#endregion
        }
    }
}
