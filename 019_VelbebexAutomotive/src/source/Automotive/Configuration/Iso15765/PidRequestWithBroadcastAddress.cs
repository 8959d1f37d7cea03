/*
 * Extends PidRequest with a CAN broadcast address. It can be copied from another instance, which
 * clones the address, or converted from the JSON-serializable form, which fills a new CanAddress
 * in place.
 */
using System.Diagnostics.CodeAnalysis;

namespace Velbebex.Automotive.Configuration.Iso15765;

public class PidRequestWithBroadcastAddress : PidRequest
{
    public PidRequestWithBroadcastAddress()
    {
    }

    [SetsRequiredMembers]
    public PidRequestWithBroadcastAddress(PidRequestWithBroadcastAddress source) : base(source)
    {
        // Cloned rather than shared, so changing the copy's address leaves the source untouched.
        BroadcastAddress = source.BroadcastAddress.DeepClone();
    }

    [SetsRequiredMembers]
    public PidRequestWithBroadcastAddress(JsonSerializable.PidRequestWithBroadcastAddress source) : base(source)
    {
        // The empty address is created first because SetPropertiesFromSerializableObject writes
        // into an existing object.
        BroadcastAddress = new CanAddress();
        CanAddress.SetPropertiesFromSerializableObject(source.BroadcastAddress, BroadcastAddress);
    }

    private CanAddress broadcastAddress;

    public required CanAddress BroadcastAddress
    {
        get
        {
            return broadcastAddress;
        }
        set
        {
            broadcastAddress = value;
        }
    }
}
