using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Threading.Tasks;
using Velbebex.Interfaces.DalDefinitions;
using Velbebex.Common.Dal;

namespace Velbebex.Devices
{
    /// <summary>
    /// Monitors system USB events (connecting and disconnecting) for supported devices
    /// </summary>
    public class VelbebexEvent : IDisposable
    {
        /// <summary>
        /// WMI property holding the event's target instance
        /// </summary>
        const string _TargetInstance = @"TargetInstance";

        /// <summary>
        /// WMI property holding the dependent device path
        /// </summary>
        const string _Dependent = "Dependent";

        /// <summary>
        /// WMI property holding the device ID
        /// </summary>
        const string _DeviceID = "DeviceID";

        /// <summary>
        /// Vendor ID of the supported devices
        /// </summary>
        const string _VID_0CE9 = "VID_0CE9";

        /// <summary>
        /// Product ID for ADC3000 and ADC3000-MSO series devices
        /// </summary>
        const string _PID_1007 = "PID_1007";

        /// <summary>
        /// Product ID for 2000 series devices
        /// </summary>
        const string _PID_1001 = "PID_1001";

        /// <summary>
        /// Product ID for 2000A series devices
        /// </summary>
        const string _PID_1009 = "PID_1009";

        /// <summary>
        /// Product ID for 3000A series devices
        /// </summary>
        const string _PID_1212 = "PID_1212";

        /// <summary>
        /// Product ID for 3000B series devices
        /// </summary>
        const string _PID_1219 = "PID_1219";

        /// <summary>
        /// Product ID for 4000 series devices
        /// </summary>
        const string _PID_1021 = "PID_1021";

        /// <summary>
        /// List of device types to check for
        /// </summary>
        readonly IEnumerable<DeviceSeries> DEVICE;

        /// <summary>
        /// USBEvent object for monitoring connecting devices
        /// </summary>
        USBEvent createEvent;

        /// <summary>
        /// USBEvent object for monitoring disconnecting devices
        /// </summary>
        USBEvent deleteEvent;

        /// <summary>
        /// Event created when a device is connected
        /// </summary>
        public event EventHandler Connect;

        /// <summary>
        /// Event created when a device is disconnected
        /// </summary>
        public event EventHandler Remove;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="device">Device types to check for</param>
        public VelbebexEvent(IEnumerable<DeviceSeries> device)
        {
            // The sequence is kept as given and read on every USB event.
            DEVICE = device;

            createEvent = new USBEvent(USBEvent.EventType.Creation);
            deleteEvent = new USBEvent(USBEvent.EventType.Deletion);

            // Handlers are attached before Start so no event arrives while unhandled.
            deleteEvent.EventArrived += DeleteEvent_EventArrived;
            createEvent.EventArrived += CreateEvent_EventArrived;

            deleteEvent.Start();
            createEvent.Start();
        }

        /// <summary>
        /// Releases the USB event watchers
        /// </summary>
        public void Dispose()
        {
            // Setting the fields to null makes a second Dispose call do nothing.
            if (createEvent != null)
                createEvent.Dispose();
            createEvent = null;

            if (deleteEvent != null)
                deleteEvent.Dispose();
            deleteEvent = null;
        }

        /// <summary>
        /// Gets device series from device description
        /// </summary>
        /// <param name="description">Device description</param>
        /// <returns>Device series</returns>
        static DeviceSeries GetDevice(string description)
        {
            // The checks run in order and the first product ID found wins. The description must
            // not be null.
            DeviceSeries device = DeviceSeries.UNKNOWN;

            if (description.IndexOf(_PID_1007, StringComparison.OrdinalIgnoreCase) > -1)
                device = DeviceSeries.ADC3K;
            else if (description.IndexOf(_PID_1001, StringComparison.OrdinalIgnoreCase) > 0)
                device = DeviceSeries.PS2K;
            else if (description.IndexOf(_PID_1009, StringComparison.OrdinalIgnoreCase) > 0)
                device = DeviceSeries.PS2KA;
            else if (description.IndexOf(_PID_1212, StringComparison.OrdinalIgnoreCase) > 0)
                device = DeviceSeries.PS3KA;
            else if (description.IndexOf(_PID_1219, StringComparison.OrdinalIgnoreCase) > 0)
                device = DeviceSeries.PS3KB;
            else if (description.IndexOf(_PID_1021, StringComparison.OrdinalIgnoreCase) > 0)
                device = DeviceSeries.PS4K;

            return device;
        }

        /// <summary>
        /// Connected event handler
        /// </summary>
        /// <param name="sender">Object that created the event</param>
        /// <param name="e">USB event arguments</param>
        void CreateEvent_EventArrived(object sender, EventArrivedEventArgs e)
        {
            // The target instance's Dependent property holds a WMI object path, which is opened
            // here as a ManagementObject and disposed when the block ends.
            using (ManagementObject o = new ManagementObject(((ManagementBaseObject)e.NewEvent[_TargetInstance])["Dependent"].ToString()))
            {
                string path = o.Path.Path;

                int position = path.IndexOf(_VID_0CE9, StringComparison.OrdinalIgnoreCase);
                if (position <= 0)
                    return;

                // The device ID is taken as the text between the first pair of single quotes after
                // the vendor ID. For example, if the vendor ID sits at index 30 and the next quote
                // is at 40, start is 41.
                int start = path.IndexOf('\'', position) + 1;
                int end = path.IndexOf('\'', start);

                string description = path.Substring(start, end - start);
                // Only USB device IDs that carry this vendor and a product ID go on, even if the
                // vendor ID appears elsewhere in the path.
                if (description.IndexOf(@"USB\VID_0CE9&PID", StringComparison.OrdinalIgnoreCase) < 0)
                    return;

                // UNKNOWN means no listed product ID matched, so the event is ignored.
                DeviceSeries device = GetDevice(description);
                if (device == DeviceSeries.UNKNOWN)
                    return;

                // Only the series given to the constructor raise events. The sequence is
                // enumerated on every event, so a lazy sequence is re-evaluated each time.
                if (DEVICE.Contains(device))
                {
                    // Connect is raised now and again after 1 and 3 seconds, so subscribers see it
                    // three times per plug-in and must tolerate repeats. The delayed calls run on
                    // thread-pool threads.
                    Task.Delay(1000).ContinueWith(OnHandleEvent);
                    Task.Delay(3000).ContinueWith(OnHandleLateEvent);
                    OnConnect();
                }
            }
        }

        /// <summary>
        /// Disconnected event handler
        /// </summary>
        /// <param name="sender">Object that created the event</param>
        /// <param name="e">USB event arguments</param>
        void DeleteEvent_EventArrived(object sender, EventArrivedEventArgs e)
        {
            // Removal is raised once, immediately, with no delayed repeats.
            using (ManagementObject o = new ManagementObject(((ManagementBaseObject)e.NewEvent["TargetInstance"])["Dependent"].ToString()))
            {
                string path = o.Path.Path;

                int position = path.IndexOf(_VID_0CE9, StringComparison.OrdinalIgnoreCase);
                if (position <= 0)
                    return;

                // Same single-quote extraction as on connect. position is reused to hold the
                // closing quote.
                int hold = path.IndexOf('\'', position) + 1;
                position = path.IndexOf('\'', hold);

                string description = path.Substring(hold, position - hold);
                if (description.IndexOf(@"USB\VID_0CE9&PID", StringComparison.OrdinalIgnoreCase) < 0)
                    return;

                DeviceSeries device = GetDevice(description);
                if (device == DeviceSeries.UNKNOWN)
                    return;

                if (DEVICE.Contains(device))
                    OnRemove();
            }
        }

        /// <summary>
        /// Task event handler (to give time to detect devices)
        /// </summary>
        /// <param name="t">Task calling the event handler</param>
        void OnHandleEvent(Task t)
        {
            OnConnect();
        }

        /// <summary>
        /// Second task event handler (to give more time to detect devices)
        /// </summary>
        /// <param name="t">Task calling the event handler</param>
        void OnHandleLateEvent(Task t)
        {
            OnConnect();
        }

        /// <summary>
        /// Connect event handler
        /// </summary>
        void OnConnect()
        {
            // Copying to a local avoids a null call if the last subscriber detaches between the
            // check and the call.
            EventHandler tmp = Connect;

            if (tmp != null)
                tmp(this, EventArgs.Empty);
        }

        /// <summary>
        /// Remove event handler
        /// </summary>
        void OnRemove()
        {
            // Same local copy as OnConnect, for the same reason.
            EventHandler tmp = Remove;

            if (tmp != null)
                tmp(this, EventArgs.Empty);
        }
    }
}
