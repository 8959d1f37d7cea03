/*
 * Exception type for cylinder-balance errors, with the three usual constructors that pass the
 * message and inner exception on to Exception.
 */
using System;

namespace CylinderBalance
{
    public class CylinderBalanceException : Exception
    {
        public CylinderBalanceException()
            : base() { }

        public CylinderBalanceException(string message)
            : base(message) { }

        public CylinderBalanceException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
