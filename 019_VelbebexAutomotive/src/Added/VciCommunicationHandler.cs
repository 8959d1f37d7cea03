/*
 * Picks the next state of the VCI state machine after a vehicle connection check, and turns queued
 * J1939 messages into events.
 */
using QuavoRix;
using Velbebex.Automotive.RP1210;

namespace Velbebex.Automotive.OBD;

// The other half of VciCommunicationHandler: the connect-to-vehicle step of the state machine and the J1939 reading.
public sealed partial class VciCommunicationHandler
{
    /// <summary>The VCI is open in every state but the ones that (re)open it.</summary>
    public static bool IsVciConnected(VciStateMachineState stateMachineState)
    {
        // Only the two states that open the VCI or have lost it count as not connected.
        return !stateMachineState.In(VciStateMachineState.ConnectingToVehicleCommunicationInterface,
            VciStateMachineState.VehicleCommunicationInterfaceDisconnected);
    }

    // ----------------------------------------------------------------------
    private void ConnectToVehicle()
    {
        // Without an interface there is nothing to test, so the machine goes back to opening one.
        if (vehicleCommunicationInterface == null)
        {
            StateMachineState = VciStateMachineState.ConnectingToVehicleCommunicationInterface;
            return;
        }

        if (!vehicleCommunicationInterface.TestVehicleConnection())
        {
            DisconnectFromVehicle();
            return;
        }

        // The WWH-OBD check comes first, so such a pass-thru interface goes to ECU detection even
        // if it would also match the next test.
        if (vehicleCommunicationInterface is PassThruVehicleInterface passThruVehicleInterface && passThruVehicleInterface.UsesWwhObd())
        {
            StateMachineState = VciStateMachineState.DetectingAvailableEcus;
        }
        else if (vehicleCommunicationInterface is ObdiiVehicleCommunicationInterface)
        {
            StateMachineState = VciStateMachineState.QuerySupportedPids;
        }
        else
        {
            StateMachineState = VciStateMachineState.AcquireVin;
        }
    }

    // ----------------------------------------------------------------------
    private void ReadJ1939Values(J1939Interface j1939Interface)
    {
        // Reads until the interface returns null and raises one event per message. Nothing caps
        // the count, so a steady stream of messages keeps this loop running.
        var message = j1939Interface.ReadJ1939Message();
        while (message != null)
        {
            J1939MessageReceived?.Invoke(this, new J1939MessageUpdateEventArgs(message));
            message = j1939Interface.ReadJ1939Message();
        }
    }
}
