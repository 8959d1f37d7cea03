/*
 * States named for a VCI state machine, numbered 0 to 9 in declared order, with
 * ConnectingToVehicleCommunicationInterface as the default.
 */
namespace Velbebex.Automotive.OBD;

public enum VciStateMachineState
{
    ConnectingToVehicleCommunicationInterface,
    ConnectingToVehicle,
    QuerySupportedPids,
    AcquireVin,
    Connected,
    VehicleDisconnected,
    VehicleCommunicationInterfaceDisconnected,
    UpdateRoadSpeedUnits,
    DetectingAvailableEcus,
    DetectingAvailablePids
}
