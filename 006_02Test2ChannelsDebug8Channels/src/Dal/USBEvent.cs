using System;
using System.Management;

namespace Velbebex.Common.Dal
{
    /// <summary>
    /// Watches (through WMI) for USB devices being plugged in or removed.
    /// </summary>
    public sealed class USBEvent : ManagementEventWatcher
    {
        public enum EventType
        {
            Creation,
            Deletion,
        }

        public USBEvent(EventType type)
        {
            try
            {
                Query = new WqlEventQuery(type == EventType.Creation ? "__InstanceCreationEvent" : "__InstanceDeletionEvent",
                                          TimeSpan.FromSeconds(2),
                                          "TargetInstance ISA 'Win32_USBControllerDevice'");
            }
            catch
            {
                GC.SuppressFinalize(this);      // a watcher without WMI (Mono) is not left to its finalizer, which throws
                throw;
            }
        }
    }
}
