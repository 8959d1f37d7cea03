using System;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.VehicleCommunicationInterface;
using Velbebex.VehicleCommunications;

namespace Velbebex.Automotive.RP1210
{
    /// <summary>
    /// This static class simply disables searching the RP1210 registry for libraries. You can use
    /// this if you're using a program that might crash because it iterates throughout the registry
    /// checking for RP1210 libraries. If you define RP1210_Support_On_Linux then the library searching
    /// is disabled on Linux by default.
    /// </summary>
    public static class RP1210Tools
    {
        public static bool RP1210SearchingEnabled { get; set; } = true;

        /// <summary>Opens the J1939 link of the selected RP1210 adapter, or returns null when it cannot be opened.</summary>
        public static IVehicleCommunicationInterface ConnectToVehicleCommunicationInterface(VciAndProtocol vciAndProtocol)
        {
            if (vciAndProtocol.VehicleCommunicationInterfaceDescriptor is not Rp1210InterfaceDescriptor descriptor)
            {
                return null;
            }

            try
            {
                return new J1939Interface(descriptor.DriverDllFilename, descriptor.DeviceInformation);
            }
            catch (Exception exception)
            {
                VciCommunicationHandler.TraceException("Opening the RP1210 adapter failed", exception);
                return null;
            }
        }

        static RP1210Tools()
        {
#if RP1210_Support_On_Linux
            RP1210SearchingEnabled = false;
#else
            RP1210SearchingEnabled = true;
#endif
        }
    }
}
