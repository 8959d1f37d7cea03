using System;
using System.Diagnostics;

namespace Velbebex.Automotive.ComponentObjectModel
{
    /// <summary>Function entry point could not be found.</summary>
#if NET35
    [Serializable]
#endif
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ProcedureAddressNotFoundException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProcedureAddressNotFoundException"/> class.
        /// </summary>
        public ProcedureAddressNotFoundException()
        {
        }

        /// <summary>Initializes a new instance of the <see cref="ProcedureAddressNotFoundException" /> class.</summary>
        /// <param name="message">Exception message.</param>
        public ProcedureAddressNotFoundException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcedureAddressNotFoundException"/> class.
        /// </summary>
        /// <param name="message">Exception message.</param>
        /// <param name="innerException">Inner exception.</param>
        public ProcedureAddressNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>Throws the exception if the specified entry point is zero.</summary>
        /// <param name="procedureAddress">Entry point.</param>
        /// <param name="procedureName">Entry point name.</param>
        /// <param name="hModule">HANDLE of the module containing the entry point.</param>
        public static void ThrowIfZeroPointer(IntPtr procedureAddress, string procedureName, IntPtr hModule)
        {
            if (procedureAddress != IntPtr.Zero)
            {
            }
            else
            {
                var message = string.Format("GetProcAddress failed for {0} (hModule = 0x{1:X})", procedureName, hModule);
                Trace.WriteLine(message);
                throw new ProcedureAddressNotFoundException(message);
            }
        }
    }
}
