/*
 * Decodes a hardware status block into flags and client counts. The internal constructor unpacks
 * the raw bytes once. After that each value sits in its own field behind a public get/set
 * property, so callers can overwrite any decoded value and nothing reads the bytes again.
 */
using System.Collections.Generic;

namespace Velbebex.VehicleCommunications.Rp1210
{
    public class ClientInfo
    {
        /// <summary>The number of bytes RP1210_GetHardwareStatus fills.</summary>
        public const int DataSize = 16;

        private int _NoOfClientsConnectedToJ1939Link;

        private int _NoOfClientsConnectedToThisDevice;

        private bool _Reserved1;

        private bool _CanControllerSupportsBusOffStatus;

        private bool _TrafficHasBeenDetectedOnThisLinkInTheLastSecond;

        private bool _J1939LinkHasBeenActivated;

        private bool _Reserved0;

        private bool _LocatedHardwareIsAnExternalDevice;

        private bool _LocatedHardwareIsAnInternalDevice;

        private bool _HardwareDeviceHasBeenLocated;


        public int NoOfClientsConnectedToJ1939Link { get => _NoOfClientsConnectedToJ1939Link; set => _NoOfClientsConnectedToJ1939Link = value; }

        public int NoOfClientsConnectedToThisDevice { get => _NoOfClientsConnectedToThisDevice; set => _NoOfClientsConnectedToThisDevice = value; }

        public bool Reserved1 { get => _Reserved1; set => _Reserved1 = value; }

        public bool CanControllerSupportsBusOffStatus { get => _CanControllerSupportsBusOffStatus; set => _CanControllerSupportsBusOffStatus = value; }

        public bool TrafficHasBeenDetectedOnThisLinkInTheLastSecond { get => _TrafficHasBeenDetectedOnThisLinkInTheLastSecond; set => _TrafficHasBeenDetectedOnThisLinkInTheLastSecond = value; }

        public bool J1939LinkHasBeenActivated { get => _J1939LinkHasBeenActivated; set => _J1939LinkHasBeenActivated = value; }

        public bool Reserved0 { get => _Reserved0; set => _Reserved0 = value; }

        public bool LocatedHardwareIsAnExternalDevice { get => _LocatedHardwareIsAnExternalDevice; set => _LocatedHardwareIsAnExternalDevice = value; }

        public bool LocatedHardwareIsAnInternalDevice { get => _LocatedHardwareIsAnInternalDevice; set => _LocatedHardwareIsAnInternalDevice = value; }

        public bool HardwareDeviceHasBeenLocated { get => _HardwareDeviceHasBeenLocated; set => _HardwareDeviceHasBeenLocated = value; }

        /// <summary>
        /// Only data[0] to data[3] are read, so data needs at least four entries and the rest of a
        /// DataSize buffer is ignored. A flag is true when its bit is set. For example, data[0] =
        /// 0x05 sets HardwareDeviceHasBeenLocated (bit 0) and LocatedHardwareIsAnExternalDevice
        /// (bit 2), and leaves LocatedHardwareIsAnInternalDevice (bit 1) false.
        /// </summary>
        internal ClientInfo(IReadOnlyList<byte> data)
        {
            // Byte 0 carries the device bits 0 to 3 and byte 2 carries the link bits 0 to 3. No
            // assignment depends on another, so their order here does not matter.
            HardwareDeviceHasBeenLocated = (data[0] & 1) > 0;
            CanControllerSupportsBusOffStatus = (data[2] & 4) > 0;
            Reserved0 = (data[0] & 8) > 0;
            // Each count is a whole byte, so it ranges from 0 to 255. Byte 3 is the J1939 link
            // count and byte 1 is the device count.
            NoOfClientsConnectedToJ1939Link = data[3];
            NoOfClientsConnectedToThisDevice = data[1];
            Reserved1 = (data[2] & 8) > 0;
            TrafficHasBeenDetectedOnThisLinkInTheLastSecond = (data[2] & 2) > 0;
            LocatedHardwareIsAnExternalDevice = (data[0] & 4) > 0;
            LocatedHardwareIsAnInternalDevice = (data[0] & 2) > 0;
            J1939LinkHasBeenActivated = (data[2] & 1) > 0;
        }
    }
}
