using System;
using System.Collections.Generic;
using Velbebex.VehicleCommunications.FunctionLibraries;

namespace Velbebex.VehicleCommunications;

/// <summary>
/// The custom vehicle interface types.
/// </summary>
public enum CustomVehicleInterfaceType
{
    /// <summary>
    /// No custom interface.
    /// </summary>
    None = 0,

    /// <summary>
    /// A J2534 interface.
    /// </summary>
    J2534 = 1,

    /// <summary>
    /// An ISO 22900 interface.
    /// </summary>
    ISO22900 = 2
}

/// <summary>
/// An item whose scan interval can be configured.
/// </summary>
public interface IConfigurableScanInterval
{
    /// <summary>
    /// Gets or sets the scan interval.
    /// </summary>
    TimeSpan ScanInterval { get; set; }
}

/// <summary>
/// A vehicle communication interface that holds a connection.
/// </summary>
public interface IConnectedVehicleCommunicationInterface : IVehicleCommunicationInterface, IDisposable
{
    /// <summary>
    /// Raised when the interface is disconnected.
    /// </summary>
    event EventHandler Disconnected;

    /// <summary>
    /// Disconnects the interface.
    /// </summary>
    void Disconnect();
}

/// <summary>
/// A vehicle communication interface that notifies when the VIN changes.
/// </summary>
public interface INotifyVinChanged : IVehicleCommunicationInterface, IDisposable
{
    /// <summary>
    /// Raised when the VIN changes.
    /// </summary>
    event EventHandler VinChanged;
}

/// <summary>
/// Provides the VCI APIs found on the system.
/// </summary>
public interface IVciApiProvider
{
    /// <summary>
    /// Discovers the APIs.
    /// </summary>
    /// <returns>The descriptors of the APIs.</returns>
    IEnumerable<IVehicleCommunicationInterfaceApiDescriptor> DiscoverApi();
}

/// <summary>
/// A vehicle communication interface.
/// </summary>
public interface IVehicleCommunicationInterface : IDisposable
{
    /// <summary>
    /// Gets the name of the interface.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Gets the vehicle identification number.
    /// </summary>
    string VehicleIdentificationNumber { get; }

    /// <summary>
    /// Acquires the VIN from the vehicle.
    /// </summary>
    /// <param name="enabledVinAcquisitionMethods">The methods that may be used.</param>
    /// <param name="alsoRequestPinIfSupported">Whether to also request the PIN if supported.</param>
    void AcquireVin(VinAcquisitionMethods enabledVinAcquisitionMethods, bool alsoRequestPinIfSupported);

    /// <summary>
    /// Tests the connection to the vehicle.
    /// </summary>
    /// <returns>True if the vehicle is connected.</returns>
    bool TestVehicleConnection();
}

/// <summary>
/// A vehicle communication interface API.
/// </summary>
public interface IVehicleCommunicationInterfaceApi
{
    /// <summary>
    /// Gets the descriptors of the VCIs of this API.
    /// </summary>
    IEnumerable<IVehicleCommunicationInterfaceDescriptor> VciDescriptors { get; }
}

/// <summary>
/// Describes a vehicle communication interface API.
/// </summary>
public interface IVehicleCommunicationInterfaceApiDescriptor
{
    /// <summary>
    /// Gets the name of the API.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Gets a value indicating whether the API exists on the system.
    /// </summary>
    bool ExistsOnSystem { get; }

    /// <summary>
    /// Gets the display name of the interface selector.
    /// </summary>
    string InterfaceSelectorDisplayName { get; }

    /// <summary>
    /// Gets the display name of the protocol selector.
    /// </summary>
    string ProtocolSelectorDisplayName { get; }

    /// <summary>
    /// Creates the API.
    /// </summary>
    /// <param name="functionLibrary">The function library.</param>
    /// <returns>The API.</returns>
    IVehicleCommunicationInterfaceApi CreateApi(IVciFunctionLibrary functionLibrary);
}

/// <summary>
/// Describes a vehicle communication interface.
/// </summary>
public interface IVehicleCommunicationInterfaceDescriptor
{
    /// <summary>
    /// Gets the display name.
    /// </summary>
    string DisplayName { get; }

    /// <summary>
    /// Gets the protocols that can be selected.
    /// </summary>
    IEnumerable<string> SelectableProtocols { get; }

    /// <summary>
    /// Gets the custom vehicle interface type.
    /// </summary>
    CustomVehicleInterfaceType CustomVehicleType { get; }
}

/// <summary>
/// The methods that can be used to acquire the VIN.
/// </summary>
[Flags]
public enum VinAcquisitionMethods
{
    /// <summary>
    /// No method.
    /// </summary>
    None = 0,

    /// <summary>
    /// OBD-II.
    /// </summary>
    Obdii = 1,

    /// <summary>
    /// UDS on CAN.
    /// </summary>
    UdsOnCan = 2,

    /// <summary>
    /// J1939.
    /// </summary>
    J1939 = 4,

    /// <summary>
    /// UDS PIN on CAN.
    /// </summary>
    UdsPinOnCan = 8,

    /// <summary>
    /// KWP2000 PIN on ISO 15765.
    /// </summary>
    Kwp2000PinOnIso15765 = 16,

    /// <summary>
    /// WWH-OBD.
    /// </summary>
    WwhObd = 32,

    /// <summary>
    /// The default methods.
    /// </summary>
    Default = Obdii | UdsOnCan | J1939 | WwhObd,

    /// <summary>
    /// All methods.
    /// </summary>
    All = 63,

    // The same methods under the names the interfaces use, and the methods only some interfaces have.
    ModeNine = Obdii,
    /// <summary>
    /// Aliases reuse the value of an earlier member and add no bit. For example,
    /// UnifiedDiagnosticServices is 2, the same as UdsOnCan. When two names share one value,
    /// Enum.ToString and serializers may print either name, so compare values, not names.
    /// </summary>
    UnifiedDiagnosticServices = UdsOnCan,
    /// <summary>
    /// UdsPinOnCan is 8, and Default is 1 | 2 | 4 | 32 = 39, so Default leaves this PIN method off.
    /// </summary>
    UnifiedDiagnosticServicesPin = UdsPinOnCan,
    /// <summary>
    /// From here on the values lie above All. All is 63, which covers only the bits 1 to 32, so a
    /// mask of All does not enable these methods; All | KWP2000v1 gives 127. Each value must stay a
    /// distinct power of two so that combinations never collide. The next free bit is 1024.
    /// </summary>
    KWP2000v1 = 64,
    CnhiPin = 128,
    CnhiPinKwp2000 = 256,
    /// <summary>
    /// This is the highest bit in use. All defined bits together give 63 + 64 + 128 + 256 + 512 =
    /// 1023, which fits in ten bits.
    /// </summary>
    VehicleCommunicationInterface = 512
}
