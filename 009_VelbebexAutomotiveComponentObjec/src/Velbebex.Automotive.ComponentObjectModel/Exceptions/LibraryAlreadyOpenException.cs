using System;

namespace Velbebex.Automotive.ComponentObjectModel
{
    /// <summary>Library is already open exception.</summary>
#if NET35
    [Serializable]
#endif
    [System.Runtime.InteropServices.ComVisible(false)]
    public class LibraryAlreadyOpenException : Exception
    {
        /// <summary>Initializes a new instance of the <see cref="LibraryAlreadyOpenException" /> class.</summary>
        public LibraryAlreadyOpenException()
        {
        }

        /// <summary>Initializes a new instance of the <see cref="LibraryAlreadyOpenException" /> class.</summary>
        /// <param name="message">Exception message.</param>
        public LibraryAlreadyOpenException(string message)
            : base(message)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="LibraryAlreadyOpenException" /> class.</summary>
        /// <param name="message">Exception message.</param>
        /// <param name="inner">Inner exception.</param>
        public LibraryAlreadyOpenException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
