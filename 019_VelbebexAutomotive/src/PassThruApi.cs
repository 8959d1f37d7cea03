/*
 * Wraps a J2534 pass-through library loaded from a file and exposes each of its API functions as a
 * delegate. Load must succeed before any delegate property or GetLastError is used, and calling
 * Load again closes the library that was open before. CheckError sorts API return codes into those
 * that throw and those that are only traced. Dispose closes and releases the library once. The
 * finalizer only marks the instance disposed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using QuavoRix;
using Velbebex.VehicleCommunications.FunctionLibraries;
using Velbebex.Common;

namespace Velbebex.Automotive.OBD.J2534
{
    public sealed class PassThruApi : IPassThruApi, IDisposable
    {
        public const string Mdi = "MDI";
        public const string Otc = "OTC VIM";
        public const string DummyApiName = "Dummy";

        private readonly Dictionary<Type, Delegate> _delegates = new Dictionary<Type, Delegate>();
        private bool _disposed = false;
        /// <summary>
        /// Reused across Load calls and set to null by Dispose(true), so members must not be used
        /// after disposal.
        /// </summary>
        private WindowsVciFunctionLibrary _assemblyFile = new WindowsVciFunctionLibrary();
        private readonly string _name;

        public PassThruApi(string name)
        {
            _name = name;
        }

        ~PassThruApi()
        {
            Dispose(false);
        }

        #region Implementation of IPassThruApi

        public string Name
        {
            get
            {
                return _name;
            }
        }
        
        /// <summary>
        /// Each delegate property calls GetDelegate on every read, against whichever library Load
        /// last opened; nothing is cached here.
        /// </summary>
        public PassThruDelegates.PassThruReadVersion GetVersion 
        { 
            get 
            { 
                return _assemblyFile.GetDelegate<PassThruDelegates.PassThruReadVersion>();
            } 
        }
 
        public PassThruDelegates.PassThruOpen Open 
        {
            get
            {
                return _assemblyFile.GetDelegate<PassThruDelegates.PassThruOpen>();
            }
        }
        
        public PassThruDelegates.PassThruClose Close
        {
            get
            {
                return _assemblyFile.GetDelegate<PassThruDelegates.PassThruClose>();
            }
        }
        
        public PassThruDelegates.PassThruConnect Connect
        {
            get
            {
                return _assemblyFile.GetDelegate<PassThruDelegates.PassThruConnect>();
            }
        }

        public PassThruDelegates.PassThruDisconnect Disconnect
        {
            get
            {
                return _assemblyFile.GetDelegate<PassThruDelegates.PassThruDisconnect>();
            }
        }

        public PassThruDelegates.PassThruStartMsgFilter StartMsgFilter 
        {
            get
            {
                return _assemblyFile.GetDelegate<PassThruDelegates.PassThruStartMsgFilter>();
            }
        }

        public PassThruDelegates.PassThruStartMsgFilter_2 StartMsgFilter2
        {
            get
            {
                return _assemblyFile.GetDelegate<PassThruDelegates.PassThruStartMsgFilter_2>();
            }
        }

        public PassThruDelegates.PassThruStopMsgFilter StopMsgFilter
        {
            get
            {
                return _assemblyFile.GetDelegate<PassThruDelegates.PassThruStopMsgFilter>();
            }
        }
        
        public PassThruDelegates.PassThruWriteMsgs WriteMsgs 
        {
            get
            {
                return _assemblyFile.GetDelegate<PassThruDelegates.PassThruWriteMsgs>();
            }
        }
        
        public PassThruDelegates.PassThruReadMsgs ReadMsgs 
        {
            get
            {
                return _assemblyFile.GetDelegate<PassThruDelegates.PassThruReadMsgs>();
            }
        }

        public PassThruDelegates.PassThruIoctl Ioctl 
        { 
            get 
            {
                return _assemblyFile.GetDelegate<PassThruDelegates.PassThruIoctl>();
            } 
        }
        
        public PassThruDelegates.PassThruIoctl_uint IoctlUint
        {
            get
            {
                return _assemblyFile.GetDelegate<PassThruDelegates.PassThruIoctl_uint>();
            }
        }
        
        public PassThruDelegates.PassThruIoctl_intPtr IoctlIntPtr
        {
            get
            {
                return _assemblyFile.GetDelegate<PassThruDelegates.PassThruIoctl_intPtr>();
            }
        }

        public PassThruDelegates.PassThruIoctl_msg IoctlMsg
        {
            get
            {
                return _assemblyFile.GetDelegate<PassThruDelegates.PassThruIoctl_msg>();
            }
        }
        
        public PassThruDelegates.PassThruIoctl_sconfig IoctlSCfg
        {
            get
            {
                return _assemblyFile.GetDelegate<PassThruDelegates.PassThruIoctl_sconfig>();
            }
        }

        #endregion

        /// <summary>
        /// Reads the error recorded by the last library load through LibraryErrorReader, for use
        /// after Load returns false.
        /// </summary>
        public static uint GetLibraryLoadError()
        {
            return LibraryErrorReader.ReadLastError();
        }
        
        #region Other Public Members

        /// <summary>
        /// Returns false instead of throwing when the library cannot be opened, after tracing the
        /// exception, so callers must check the result. The earlier library is closed before
        /// opening, even if the new one then fails.
        /// </summary>
        public bool Load(string pathToLibrary)
        {
            if (_assemblyFile.AssemblyFile != null)
            {
                _assemblyFile.Close();
            }

            try
            {
                _assemblyFile.Open(new System.IO.FileInfo(pathToLibrary));
            }
            catch(OpenLibraryFailedException exception)
            {
                Tracer.WriteException(exception);
                
                return false;
            }

            return true;
        }

        public string GetLastError()
        {
            // Capacity 80 is the buffer size handed to PassThruGetLastError for its description
            // text.
            StringBuilder description = new StringBuilder(80);

            // On any status other than STATUS_NOERROR the buffer is ignored and an empty string is
            // returned.
            var lastErrorSucceeded = _assemblyFile.GetDelegate<PassThruDelegates.PassThruGetLastError>()(description) == PassThruError.STATUS_NOERROR;

            return lastErrorSucceeded ? description.ToString() : string.Empty;
        }

        public void Dispose()
        {
            Dispose(true);
            // The library is already released, so the finalizer has nothing left to do.
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Non-Public Static Members

        /// <summary>
        /// ERR_BUFFER_OVERFLOW, ERR_PIN_INVALID and every code numerically between
        /// ERR_DEVICE_ALREADY_OPEN and ERR_DEVICE_NOT_OPEN throw PassThruException. That range test
        /// depends on the enum's numeric order. Any other non-success code is only written to the
        /// trace with its description, and the caller carries on.
        /// </summary>
        static internal void CheckError(PassThruError error)
        {
            if (error == PassThruError.ERR_BUFFER_OVERFLOW ||
                (error >= PassThruError.ERR_DEVICE_ALREADY_OPEN && error <= PassThruError.ERR_DEVICE_NOT_OPEN) ||
                error == PassThruError.ERR_PIN_INVALID)
            {
                throw new PassThruException(error);
            }
            else if (error != PassThruError.STATUS_NOERROR)
            {
                System.Diagnostics.Trace.WriteLine("An error occured when calling an API function : " + EnumTools.GetDescription(error));
            }
        }

        #endregion

        #region Non-Public Members

        /// <summary>
        /// The _disposed flag makes this run once. The finalizer path, with disposing set to false,
        /// only sets the flag and leaves the library alone.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;

            if (disposing)
            {
                _assemblyFile.Close();
                _assemblyFile?.Dispose();
                _assemblyFile = null;
            }
        }

        #endregion
    }
}
