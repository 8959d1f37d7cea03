using System;
using System.Diagnostics;

namespace Velbebex.Automotive.ComponentObjectModel
{
    /// <summary>The registered delegate could not be found.</summary>
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class DelegateNotFoundException : Exception
    {
        /// <summary>Initializes a new instance of the <see cref="DelegateNotFoundException" /> class.</summary>
        public DelegateNotFoundException()
        {
        }

        /// <summary>Initializes a new instance of the <see cref="DelegateNotFoundException" /> class.</summary>
        /// <param name="message">Exception message.</param>
        public DelegateNotFoundException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DelegateNotFoundException"/> class.
        /// </summary>
        /// <param name="message">Exception message.</param>
        /// <param name="innerException">Inner exception.</param>
        public DelegateNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>Throws the exception if the delegate is null.</summary>
        /// <param name="delegate">Reference to the dll function.</param>
        /// <param name="delegateName">Name of the delegate.</param>
        public static void ThrowIfNull(Delegate @delegate, string delegateName)
        {
            // The delegate name is used only in the message. The message is written to Trace
            // before the throw, so it shows up in trace output even when a caller catches the
            // exception.
            if (@delegate != null)
            {
            }
            else
            {
                // For example, a null delegate with delegateName "SendMessage" gives: The delegate
                // "SendMessage" could not be found.
                var message = "The delegate \"" + delegateName + "\" could not be found";
                Trace.WriteLine(message);
                throw new DelegateNotFoundException(message);
            }
        }
    }
}
