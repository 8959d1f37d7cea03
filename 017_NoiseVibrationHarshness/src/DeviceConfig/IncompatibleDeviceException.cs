/*
 * Exception with a fixed message taken from a resource string, which is read into a static field
 * once when the type initializes.
 */
using System;

using NoiseVibrationHarshness.Properties;

namespace NoiseVibrationHarshness.DeviceConfig
{
    public class IncompatibleDeviceException : Exception
    {
        private static readonly string MessageText = Resources.IncompatableDeviceException_Message;

        public IncompatibleDeviceException()
            : base(MessageText)
        {
        }
    }
}
