using System;

namespace Velbebex.Automotive.ComponentObjectModel
{
    /// <summary>Library is not open exception.</summary>
#if NET35
    [Serializable]
#endif
    [System.Runtime.InteropServices.ComVisible(false)]
    public class LibraryNotOpenException : Exception
    {
        /// <summary>Initializes a new instance of the <see cref="LibraryNotOpenException" /> class.</summary>
        public LibraryNotOpenException()
        {
        }

        /// <summary>Initializes a new instance of the <see cref="LibraryNotOpenException" /> class.</summary>
        /// <param name="message">Exception message.</param>
        public LibraryNotOpenException(string message)
            : base(message)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="LibraryNotOpenException" /> class.</summary>
        /// <param name="message">Exception message.</param>
        /// <param name="inner">Inner exception.</param>
        public LibraryNotOpenException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>Throws the specified exception if the given condition is true.</summary>
        /// <param name="condition">Error condition in which the exception shall be thrown.</param>
        /// <exception cref="LibraryNotOpenException">Library is not open.</exception>
        public static void ThrowIf(bool condition)
        {
            if (condition)
            {
                throw new LibraryNotOpenException("Library is not open.");
            }
        }
    }
}
