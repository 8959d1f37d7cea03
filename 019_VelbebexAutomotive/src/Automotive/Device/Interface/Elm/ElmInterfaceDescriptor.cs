using System.Numerics;
using QuavoRix;
using Velbebex.VehicleCommunications;

namespace Velbebex.Automotive.VehicleCommunicationInterface;

public class ElmInterfaceDescriptor : IVehicleCommunicationInterfaceDescriptor
{
    /// <summary>
    /// The port name is split once here; both parts keep their construction values.
    /// </summary>
    public ElmInterfaceDescriptor(string serialPortName)
    {
        SerialPortName = serialPortName;
        DisplayName = $@"ELM327 on serial port '{SerialPortName}'.";
        (string leftmostPart, BigInteger? numericPart) = SerialPortName.SplitFromPositiveIntegerSuffix();
        SerialPortLeftmostPart = leftmostPart;
        SerialPortNumericPart = numericPart;
    }

    public string DisplayName { get; }

    public string SerialPortName { get; }

    /// <summary>
    /// A single fixed entry, shared by every ELM327 descriptor, that ToString also prints.
    /// </summary>
    public IEnumerable<string> SelectableProtocols { get; } =
        new List<string>
        {
            "LOAD TYPE FROM THE SELECTED DEVICE",
        }.AsReadOnly();

    /// <value>
    ///   <see cref="System.IO.Ports.SerialPort.PortName"/> without the numeric part at the right side.
    /// </value>
    public string? SerialPortLeftmostPart { get; }

    /// <value>
    ///   <see cref="System.IO.Ports.SerialPort.PortName"/> numeric part if any.
    /// </value>
    /// <remarks>
    ///   This is a <see cref="BigInteger"/> because <see cref="System.IO.Ports.SerialPort.PortName"/>
    ///   may contain any positive decimal number and does not have a maximum number of digits.
    /// </remarks>
    public BigInteger? SerialPortNumericPart { get; }

    public CustomVehicleInterfaceType CustomVehicleType => CustomVehicleInterfaceType.None;

    public override string ToString()
    {
        return $"[ELM327] {DisplayName}. Available protocols: {string.Join(", ", SelectableProtocols)}.";
    }
}
