using System.IO.Ports;
using Velbebex.Automotive.Properties;
using Velbebex.Collections;
using Velbebex.VehicleCommunications;
using Velbebex.VehicleCommunications.FunctionLibraries;

/// <summary>
/// An <see cref="IVehicleCommunicationInterfaceApiDescriptor"/> object for the ELM interface API
/// which describes ELM interfaces connected to the PC by serial ports.
/// </summary>
internal sealed class ElmInterfaceApiDescriptor : IVehicleCommunicationInterfaceApiDescriptor
{
    public string Name => "ELM";
    public string InterfaceSelectorDisplayName => _interfaceSelectorDisplayName;
    public string ProtocolSelectorDisplayName => _protocolSelectorDisplayName;
    /// <summary>
    /// True whenever any serial port name is reported, whether or not an ELM interface is attached
    /// to it.
    /// </summary>
    public bool ExistsOnSystem => (!SerialPort.GetPortNames().IsEmpty());
    public IVehicleCommunicationInterfaceApi CreateApi(
        IVciFunctionLibrary functionLibrary)
    {
        return new ElmSerialInterfaceApi();
    }

    /// <summary>
    /// Both display names are looked up once, when the descriptor is constructed, so later
    /// localization changes won't reach an existing instance.
    /// </summary>
    private readonly string _interfaceSelectorDisplayName = Resources.GetLocalizedString60();
    private readonly string _protocolSelectorDisplayName = Resources.GetLocalizedString78();
}
