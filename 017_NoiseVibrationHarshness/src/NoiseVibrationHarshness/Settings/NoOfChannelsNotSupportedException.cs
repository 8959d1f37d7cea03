/*
 * Exception for an unsupported number of channels. Its three constructors mirror System.Exception
 * and pass the message and inner exception to the base class.
 */
using System;

namespace NoiseVibrationHarshness.Settings
{
    public class NoOfChannelsNotSupportedException : Exception
    {
        public NoOfChannelsNotSupportedException()
        {
        }

        public NoOfChannelsNotSupportedException(string message)  : base(message)
        {
        }

        public NoOfChannelsNotSupportedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
