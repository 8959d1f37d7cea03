using System;
using System.Diagnostics;

namespace Velbebex.Automotive.ComponentObjectModel
{
    /// <summary>Module library has not been loaded.</summary>
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ModuleNotFoundException : Exception
    {
        /// <summary>Initializes a new instance of the <see cref="ModuleNotFoundException" /> class.</summary>
        public ModuleNotFoundException()
        {
        }

        /// <summary>Initializes a new instance of the <see cref="ModuleNotFoundException" /> class.</summary>
        /// <param name="message">Exception message.</param>
        public ModuleNotFoundException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModuleNotFoundException"/> class.
        /// </summary>
        /// <param name="message">Exception message.</param>
        /// <param name="innerException">Inner exception.</param>
        public ModuleNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>Throws the exception if the module pointer is zero.</summary>
        /// <param name="module">Module pointer.</param>
        public static void ThrowIfNullPointer(IntPtr module)
        {
            // A zero handle means no module is loaded, either because none was loaded yet or
            // because it was freed. GetDelegate calls this before every lookup, so a lookup never
            // runs against a zero handle.
            if (module != IntPtr.Zero)
            {
            }
            else
            {
                // The message is traced before throwing so the failure is recorded even if a
                // caller catches the exception.
                var message = "The library module has not been loaded.";
                Trace.WriteLine(message);
                throw new ModuleNotFoundException(message);
            }
        }
    }
}
