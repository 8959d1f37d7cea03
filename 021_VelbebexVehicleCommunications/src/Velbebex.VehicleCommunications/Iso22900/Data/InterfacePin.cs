/*
 * A read-only pair holding a pin number and a pin type id.
 */
namespace Velbebex.VehicleCommunications.Iso22900.Data;

public readonly struct InterfacePin
{
    public uint PinNumber { get; }

    public uint PinTypeId { get; }
}
