using Velbebex.Automotive.Configuration;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.OBD.J2534;
using Velbebex.Automotive.OBD.J2534.Protocols;
using Velbebex.Automotive.VehicleTypeDefinitions.General;

/// <summary>Starts a J2534 protocol on an opened device: the static <c>Connect</c> method of each protocol class.</summary>
internal delegate J2534VciProtocolConnection ProtocolDescriptor(IPassThruApi passThruApi, uint deviceId,
    bool electricVehicleTachInputSelected, AdvancedConfiguration advancedConfiguration,
    J2534MessageSendingThrottle messageSendingThrottle, VciAndProtocol vciAndProtocol, Connection vehicleTypeConnection);
