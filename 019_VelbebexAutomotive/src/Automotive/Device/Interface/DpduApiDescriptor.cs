/*
 * Holds the paths and names needed to build a DpduApi and builds one on demand. CreateApi opens
 * the function library from the local path of the library URI, then passes the description file
 * URIs, the name and the unsupported module type ids to a new DpduApi.
 */
using System;
using Velbebex.VehicleCommunications;
using Velbebex.VehicleCommunications.FunctionLibraries;

namespace Velbebex.Automotive.VehicleCommunicationInterfaceApi
{
    public class DpduApiDescriptor : IVehicleCommunicationInterfaceApiDescriptor
    {
        Uri _library;
        Uri _mdfFile;
        Uri _cdfFile;
        IEnumerable<uint> _unsupportedIso22900ModuleTypeIds;
        readonly string _name;
        readonly string _interfaceSelectorDisplayName;
        readonly string _protocolSelectorDisplayName;

        public DpduApiDescriptor(string name, Uri library, Uri mdfFile, Uri cdfFile, IEnumerable<uint> unsupportedIso22900ModuleTypeIds)
        {
            _library = library;
            _mdfFile = mdfFile;
            _cdfFile = cdfFile;
            _unsupportedIso22900ModuleTypeIds = unsupportedIso22900ModuleTypeIds;
            _name = name;
            // Both selector labels are read from localized resources once, when the descriptor is
            // constructed, so a later culture change does not alter this instance.
            _interfaceSelectorDisplayName = Properties.Resources.GetLocalizedString66();
            _protocolSelectorDisplayName = Properties.Resources.GetLocalizedString78();
        }

        public string Name => _name;

        public string InterfaceSelectorDisplayName => _interfaceSelectorDisplayName;

        public string ProtocolSelectorDisplayName => _protocolSelectorDisplayName;

        /// <summary>
        /// Reports true without checking that the library or description files exist.
        /// </summary>
        public bool ExistsOnSystem => true;

        public IVehicleCommunicationInterfaceApi CreateApi(IVciFunctionLibrary functionLibrary)
        {
            // Open the library
            functionLibrary.Open(new FileInfo(_library.LocalPath));
            return new DpduApi(functionLibrary, _mdfFile, _cdfFile, Name, _unsupportedIso22900ModuleTypeIds);
        }
    }
}
