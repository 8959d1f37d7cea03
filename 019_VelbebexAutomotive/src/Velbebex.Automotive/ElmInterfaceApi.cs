using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using Velbebex.Automotive.VehicleCommunicationInterface;
using Velbebex.VehicleCommunications;

/// <summary>
/// A <see cref="IVehicleCommunicationInterfaceApi"/> instance for ELM interfaces connected
/// to the PC by serial ports.
/// </summary>
internal sealed class ElmSerialInterfaceApi : IVehicleCommunicationInterfaceApi
{
    public IEnumerable<IVehicleCommunicationInterfaceDescriptor> VciDescriptors
    {
        get
        {
            // The port list is read on each get, so newly attached ports appear. A port with no
            // numeric part sorts as 0, ahead of numbered ports sharing its prefix.
            string[] serialPortNames = SerialPort.GetPortNames();
            // Return the instances of ElmInterfaceDescriptor sorted by serial port
            return serialPortNames.Select(
                portName => new ElmInterfaceDescriptor(portName)
                ).OrderBy(
                    descriptor => descriptor.SerialPortLeftmostPart
                    ).ThenBy(
                        descriptor => descriptor.SerialPortNumericPart ?? 0
                    );
        }
    }
}
