using System;

namespace Velbebex.Automotive.ComponentObjectModel
{
    /// <summary>
    /// Closing library failed.
    /// </summary>
#if NET35
    [Serializable]
#endif
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ClosingLibraryFailedException : Exception
    {
        /// <summary>Initializes a new instance of the <see cref="ClosingLibraryFailedException"/> class.</summary>
        public ClosingLibraryFailedException()
        {
        }

        /// <summary>Initializes a new instance of the <see cref="ClosingLibraryFailedException"/> class.</summary>
        /// <param name="message">Exception message.</param>
        public ClosingLibraryFailedException(string message)
            : base(message)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="ClosingLibraryFailedException"/> class.</summary>
        /// <param name="message">Exception message.</param>
        /// <param name="inner">Inner exception.</param>
        public ClosingLibraryFailedException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
