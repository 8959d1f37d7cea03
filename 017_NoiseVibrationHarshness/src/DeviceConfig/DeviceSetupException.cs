/*
 * Exception for device set-up failures, with the usual constructors for no message, a message, or
 * a message plus an inner exception.
 */
using System;

namespace NoiseVibrationHarshness.DeviceConfig
{
    public class DeviceSetupException : Exception
    {
        public DeviceSetupException()
        {
        }

        public DeviceSetupException(string message)
            : base(message)
        {
        }

        public DeviceSetupException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
