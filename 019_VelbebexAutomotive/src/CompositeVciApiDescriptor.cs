/*
 * Builds one descriptor that stands for the J2534, RP1210 and ELM interface APIs together. The
 * constructor adds a child descriptor for each enabled kind, in J2534, RP1210, ELM order, and
 * fixes the display name from the children found on the system at that moment. ExistsOnSystem asks
 * the children again on every read. CreateApi hands every enabled child, found or not, to
 * CompositeVciApi, which gathers their interface descriptors into one list.
 */
using System.Collections.Generic;
using System.Linq;
using Velbebex.Automotive.Properties;
using Velbebex.Automotive.VehicleCommunicationInterfaceApi;
using Velbebex.Collections.Generic;
using Velbebex.VehicleCommunications;
using Velbebex.VehicleCommunications.FunctionLibraries;

sealed class CompositeApiDescriptor : IVehicleCommunicationInterfaceApiDescriptor
{
    private readonly List<IVehicleCommunicationInterfaceApiDescriptor> _supportedApis = new List<IVehicleCommunicationInterfaceApiDescriptor>();

    private readonly string _interfaceSelectorDisplayName = Resources.GetLocalizedString60();
    private readonly string _protocolSelectorDisplayName = Resources.GetLocalizedString77();
    private readonly string _name;

    public CompositeApiDescriptor(bool isJ2534DetectionEnabled, bool isRp1210DetectionEnabled, bool isElmDetectionEnabled, IEnumerable<string> unsupportedApiNames)
    {
        if (isJ2534DetectionEnabled)
        {
            _supportedApis.Add(new J2534ApiDescriptor(unsupportedApiNames));
        }

        if (isRp1210DetectionEnabled)
        {
            _supportedApis.Add(new Rp1210ApiDescriptor());
        }

        if (isElmDetectionEnabled)
        {
            _supportedApis.Add(new ElmInterfaceApiDescriptor());
        }

        // Computed once, so the name does not change if drivers are installed later; for example,
        // with J2534 and ELM enabled but only ELM present, the name holds just the ELM
        // descriptor's name.
        _name = _supportedApis.Where(i => i.ExistsOnSystem).Select(i => i.Name).Join(", ");
    }

    public string InterfaceSelectorDisplayName => _interfaceSelectorDisplayName;

    public string ProtocolSelectorDisplayName => _protocolSelectorDisplayName;

    public string Name => _name;

    /// <summary>
    /// True if at least one enabled child reports itself present; false when no kind was enabled,
    /// since the list is then empty.
    /// </summary>
    public bool ExistsOnSystem => _supportedApis.Any(i => i.ExistsOnSystem);

    public IVehicleCommunicationInterfaceApi CreateApi(IVciFunctionLibrary functionLibrary)
    {
        return new CompositeVciApi(_supportedApis, functionLibrary);
    }
}
