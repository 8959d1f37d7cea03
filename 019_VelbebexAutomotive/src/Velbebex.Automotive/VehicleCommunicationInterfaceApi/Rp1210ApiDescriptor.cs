/*
 * Describes the RP1210 interface API. Both presence checks and API creation use the vendor files
 * that Rp1210DriverInformationLocator finds, and those are looked up only once and shared through
 * a static field.
 */
using Velbebex.Automotive.RP1210;
using Velbebex.Automotive.Properties;
using Velbebex.Collections;
using Velbebex.VehicleCommunications;
using Velbebex.VehicleCommunications.FunctionLibraries;
using Velbebex.VehicleCommunications.Rp1210.DriverLocation;
using Velbebex.VehicleCommunications.Rp1210;

namespace Velbebex.Automotive.VehicleCommunicationInterfaceApi
{
    public class Rp1210ApiDescriptor : IVehicleCommunicationInterfaceApiDescriptor
    {
        private readonly string _interfaceSelectorDisplayName = Properties.Resources.GetLocalizedString60();
        private readonly string _protocolSelectorDisplayName = Properties.Resources.GetLocalizedString77();

        public string Name { get; } = "RP1210";

        public string InterfaceSelectorDisplayName => _interfaceSelectorDisplayName;

        public string ProtocolSelectorDisplayName => _protocolSelectorDisplayName;

        /// <summary>
        /// Reported present when the vendor file lookup found at least one entry.
        /// </summary>
        public bool ExistsOnSystem => !FindVendorFiles().IsEmpty();

        /// <summary>
        /// Static, so every instance shares the first lookup's result; a lookup that finds nothing
        /// is cached too, as an empty array.
        /// </summary>
        private static VendorFiles[]? s_vendorFiles;
        private static VendorFiles[] FindVendorFiles()
        {
            if (s_vendorFiles is null)
            {
                s_vendorFiles = Rp1210DriverInformationLocator.FindVendorFiles();
            }

            return s_vendorFiles;
        }

        public IVehicleCommunicationInterfaceApi CreateApi(IVciFunctionLibrary functionLibrary)
        {
            // The new API reuses the cached vendor files, so it sees the same set that
            // ExistsOnSystem checked.
            return new Rp1210VciApi(FindVendorFiles());
        }
    }
}
