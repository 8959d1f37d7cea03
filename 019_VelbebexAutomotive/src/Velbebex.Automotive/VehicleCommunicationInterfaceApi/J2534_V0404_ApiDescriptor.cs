using System;
using System.Collections.Generic;
using Velbebex.Common;
using Velbebex.VehicleCommunications;
using Velbebex.VehicleCommunications.FunctionLibraries;
using Velbebex.Automotive.Properties;
using Microsoft.Win32;

namespace Velbebex.Automotive.VehicleCommunicationInterfaceApi
{
    /// <summary>
    /// An <see cref="IVehicleCommunicationInterfaceApiDescriptor"/> object for the
    /// J2534 API which uses a library DLL that has implemented version 0404 of the
    /// J2534 Specification.
    /// </summary>
    public class J2534ApiDescriptor : IVehicleCommunicationInterfaceApiDescriptor
    {

        /// <summary>
        /// Gets the name that a UI object can display in a menu choice for the API.
        /// </summary>
        public string InterfaceSelectorDisplayName
        {
            get
            {
                return _interfaceSelectorDisplayName;
            }
        }

        /// <summary>
        /// Gets the name that a UI object can display in a menu choice for the protocols supported by the API.
        /// </summary>
        public string ProtocolSelectorDisplayName
        {
            get
            {
                return _protocolSelectorDisplayName;
            }
        }

        /// <summary>
        /// Constructor. Creates an instance of <see cref="J2534ApiDescriptor"/>.
        /// </summary>
        /// <param name="unsupportedJ2534Apis">
        /// A collection of J2534 APIs which are known to be functionally unsupported.
        /// </param>
        public J2534ApiDescriptor(IEnumerable<string> unsupportedJ2534Apis)
        {
            // The localized names are read once here, so they keep the culture that was active at
            // construction.
            _unsupportedJ2534Apis = unsupportedJ2534Apis;
            _interfaceSelectorDisplayName = Properties.Resources.GetLocalizedString60();
            _protocolSelectorDisplayName = Properties.Resources.GetLocalizedString77();
        }

        /// <summary>
        /// Gets the name of the API.
        /// </summary>
        public string Name => "J2534";

        /// <summary>
        /// Gets a value indicating whether the API already exists on this computer system.
        /// </summary>
        public bool ExistsOnSystem
        {
            // The result is cached after the first lookup that reaches the registry. The native
            // view key is checked first; then, on a 64-bit OS, the WOW6432Node copy is checked.
            get
            {
                if (_existsOnSystem.HasValue)
                    return _existsOnSystem.Value;

                RegistryKey localMachine = Registry.LocalMachine;
                if (localMachine is not null)
                {
                    RegistryKey registry32 = localMachine.OpenSubKey(@"Software\PassThruSupport.04.04");
                    if (registry32 is not null)
                    {
                        Tracer.WriteInfo(string.Format("registry32key is {0}", registry32 is not null), "");
                        Tracer.WriteInfo("get j2534 exists", "");
                        _existsOnSystem = true;
                        return true;
                    }
                    else
                    {
                        // if running on a 64-bit platform then also check the 32-bit parts of the registry
                        if (Environment.Is64BitOperatingSystem)
                        {
                            // A 64-bit process opens the 64-bit view of LocalMachine, so entries
                            // written by 32-bit drivers appear only under WOW6432Node.
                            RegistryKey? registry64 = localMachine is not null ? localMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\PassThruSupport.04.04") : null;
                            Tracer.WriteInfo(string.Format("registry64key is {0}", registry64 is not null), "");
                            // if running within a 64-bit process then check if there are any 32-bit APIs in the 32-bit part of the registry
                            if (registry64 is not null)
                            {
                                _existsOnSystem = true;
                                Tracer.WriteInfo("get j2534 exists", "");
                                return true;
                            }
                        }
                    }
                    // A negative answer is cached too, so drivers installed later are not seen by
                    // this instance.
                    _existsOnSystem = false;
                }
                return false;
            }
        }

        /// <summary>
        /// Method to create an instance of <see cref="J2534InterfaceApi"/>.
        /// </summary>
        /// <param name="functionLibrary">
        /// A callback used internally to change the current function library.
        /// </param>
        /// <returns>
        /// The created <see cref="J2534InterfaceApi"/> instance.
        /// </returns>
        public IVehicleCommunicationInterfaceApi CreateApi(IVciFunctionLibrary functionLibrary)
        {
            // Each call creates a new API object that shares the same list of unsupported APIs.
            return new J2534InterfaceApi(_unsupportedJ2534Apis);
        }

        /// <summary>
        /// Null until ExistsOnSystem has completed a registry lookup.
        /// </summary>
        private Nullable<bool> _existsOnSystem;

        private readonly string _interfaceSelectorDisplayName;

        private readonly string _protocolSelectorDisplayName;

        private IEnumerable<string> _unsupportedJ2534Apis;
    }
}
