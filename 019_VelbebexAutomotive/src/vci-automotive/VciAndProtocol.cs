/*
 * Pairs a communication interface descriptor with a protocol name and an optional API object, and
 * turns that pair into a live interface connection. The connect method picks one of four
 * connection paths by the descriptor's runtime type, passing this instance or its protocol along.
 * Compare treats two pairs as equal when both are null, or when they share one descriptor
 * reference and equal protocol strings. For a module descriptor, Api must hold a DpduApi before
 * connecting, or no connection is made.
 */
using Velbebex.Automotive.Configuration;
using Velbebex.Automotive.RP1210;
using Velbebex.Automotive.VehicleCommunicationInterface;
using Velbebex.Automotive.VehicleCommunicationInterfaceApi;
using Velbebex.Automotive.VehicleTypeDefinitions.General;
using Velbebex.VehicleCommunications;
using System;
using System.Linq;

namespace Velbebex.Automotive.OBD;

public class VciAndProtocol
{
    private IVehicleCommunicationInterfaceDescriptor vehicleCommunicationInterface;
    private string protocol = string.Empty;
    private IVehicleCommunicationInterfaceApi api;

    public VciAndProtocol()
    {
    }

    public VciAndProtocol(IVehicleCommunicationInterfaceDescriptor vehicleCommunicationInterface, string protocol)
    {
        Protocol = protocol;
        VehicleCommunicationInterfaceDescriptor = vehicleCommunicationInterface;
    }

    public IVehicleCommunicationInterfaceDescriptor VehicleCommunicationInterfaceDescriptor
    {
        get => vehicleCommunicationInterface;
        set => vehicleCommunicationInterface = value;
    }

    public string Protocol
    {
        get => protocol;
        set => protocol = value;
    }

    public IVehicleCommunicationInterfaceApi Api
    {
        get => api;
        set => api = value;
    }

    public bool VciListsProtocolAsSelectable
    {
        get
        {
            // Without a descriptor no protocol counts as selectable, so the property yields false
            // instead of throwing.
            if (VehicleCommunicationInterfaceDescriptor != null)
            {
                return VehicleCommunicationInterfaceDescriptor.SelectableProtocols.Contains(Protocol);
            }

            return false;
        }
    }

    public static bool Compare(VciAndProtocol a, VciAndProtocol b)
    {
        if (a == null)
        {
            return b == null;
        }

        // Descriptors are compared by reference, so two distinct descriptor objects with equal
        // contents make the pairs unequal; protocols compare as case-sensitive strings.
        if (b == null || a.VehicleCommunicationInterfaceDescriptor != b.VehicleCommunicationInterfaceDescriptor)
        {
            return false;
        }

        return a.Protocol == b.Protocol;
    }

    public IVehicleCommunicationInterface ConnectToVehicleCommunicationInterface(AdvancedConfiguration advancedConfiguration, Connection vehicleTypeConnection, Guid? pduVehicleId, TimeSpan scanInterval)
    {
        if (VehicleCommunicationInterfaceDescriptor is Rp1210InterfaceDescriptor)
        {
            return RP1210Tools.ConnectToVehicleCommunicationInterface(this);
        }

        if (VehicleCommunicationInterfaceDescriptor is J2534InterfaceDescriptor)
        {
            // Only the exact string "ISO15765" sets the flag, so "iso15765" yields false.
            bool isIso15765 = Protocol == "ISO15765";
            return PassThruVehicleInterface.TryCreate(this, isIso15765, advancedConfiguration, vehicleTypeConnection, scanInterval);
        }

        if (VehicleCommunicationInterfaceDescriptor is ElmInterfaceDescriptor)
        {
            return ELM327.ElmInterface.ConnectToVehicleCommunicationInterface(this);
        }

        // A module descriptor whose Api is not a DpduApi falls through to the null result.
        if (VehicleCommunicationInterfaceDescriptor is ModuleVciDescriptor moduleVciDescriptor && Api is DpduApi dpduApi)
        {
            // Without a vehicle id the interface is built from the protocol; with one, the
            // protocol is not passed and the id and scan interval are used instead.
            if (pduVehicleId == null)
            {
                return moduleVciDescriptor.CreateInterface(dpduApi, Protocol);
            }
            else
            {
                return moduleVciDescriptor.CreateInterfaceWithTimeout(dpduApi, pduVehicleId.Value, scanInterval);
            }
        }

        // Null means no branch matched, which includes a null descriptor.
        return null;
    }
}
