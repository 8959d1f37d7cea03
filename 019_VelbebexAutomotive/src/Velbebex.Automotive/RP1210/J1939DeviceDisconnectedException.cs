/*
 * Exception for a J1939 device connection that was lost; the parameterless form uses a fixed
 * message about failing to reconnect.
 */
using System;

namespace Velbebex.Automotive.RP1210
{
    public class J1939DeviceDisconnectedException : Exception
    {
        public J1939DeviceDisconnectedException() : base("Couldn't re-establish connection with the devices")
        {
        }

        public J1939DeviceDisconnectedException(string message) : base(message)
        {
        }

        public J1939DeviceDisconnectedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
