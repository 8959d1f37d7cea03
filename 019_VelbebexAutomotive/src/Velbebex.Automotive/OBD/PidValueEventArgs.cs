/*
 * Event data that carries the one PID request an event refers to, fixed when the object is
 * created.
 */
using System;
using Velbebex.Automotive.OBD.Commands;

namespace Velbebex.Automotive.OBD
{
    public class PidValueEventArgs : EventArgs
    {
        private readonly IObdiiPidLowerRequest _request;

        public PidValueEventArgs(IObdiiPidLowerRequest request) => _request = request;

        public IObdiiPidLowerRequest Request => _request;
    }
}
